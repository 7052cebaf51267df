/// <summary>
/// Search options NEW, BEST_RATING and RANDOM, plus NONE and COUNT markers.
/// </summary>
public enum SEARCH_PARAM
{
    NEW = 0,
    BEST_RATING,
    RANDOM,
    NONE,
    COUNT
}
