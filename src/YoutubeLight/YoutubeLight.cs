/*
 * Declares enums for video container kinds, adaptive stream kinds and audio codecs, each including
 * an Unknown or None value.
 */
using UnityEngine;

namespace YoutubeLight
{
    public enum VideoType
    {
        Mobile,
        Flash,
        Mp4,
        WebM,
        Unknown
    }

    public enum AdaptiveType
    {
        None,
        Audio,
        Video
    }

    public enum AudioType
    {
        Aac,
        Mp3,
        Vorbis,
        Unknown
    }
}
