/// <summary>
/// Lists the BULLE_TYPE values, ending with NONE and INVALID markers.
/// </summary>
public enum BULLE_TYPE
{
    KILL_BLUE,
    ESCAPE,
    STRING,
    NONE,
    INVALID
}
