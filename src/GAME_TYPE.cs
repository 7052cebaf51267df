/// <summary>
/// Names GAME_TYPE values; ALL and COUNT follow the two kinds MARIO and BALL.
/// </summary>
public enum GAME_TYPE
{
    MARIO = 0,
    BALL = 1,
    ALL = 2,
    COUNT = 3
}
