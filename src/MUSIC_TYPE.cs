/// <summary>
/// Music kinds by number: menu and play, with INVALID zero and COUNT.
/// </summary>
public enum MUSIC_TYPE
{
    INVALID = 0 ,
    MUSIC_MENU = 1 ,
    MUSIC_PLAY = 2 ,
    COUNT = 3
}
