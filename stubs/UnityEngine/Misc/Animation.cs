// Stand-in for Unity's Animation, Animator, AnimationClip and WrapMode, not the real engine: nothing moves; they remember the state asked for.
namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AnimationClip : Object
	{
	}

	public class Animation : Behaviour
	{
		string current;

		public WrapMode wrapMode;

		public bool Play(string animation) { current = animation; return true; }
		public void CrossFade(string animation) { current = animation; }
	}

	public class Animator : Behaviour
	{
		int state;

		public void Play(string stateName) { Play(StringToHash(stateName)); }
		public void Play(int stateNameHash) { state = stateNameHash; }

		// A stable hash of the name (FNV-1a), the same in every run.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
	}
}
