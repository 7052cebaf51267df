/// <summary>
/// PLAYER_SCOPE values: NONE, ALL, platform-based scopes and a Christmas period.
/// </summary>
public enum PLAYER_SCOPE
{
    NONE,
    ALL,
    IOS_ONLY,
    ANDROID_ONLY,
    NOT_IOS,
    PERIOD_CHRISTMAS
}
