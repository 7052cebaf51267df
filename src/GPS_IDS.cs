/// <summary>
/// Groups five compile-time string constants used as achievement identifiers, each named after the
/// condition that earns it, such as finishing season 1.
/// </summary>
public static class GPS_IDS {

    public const string achievement_validate_an_untested_level = "ACHIEVEMENT_ID_PLACEHOLDER_1";
    public const string achievement_play_your_first_level = "ACHIEVEMENT_ID_PLACEHOLDER_2";
    public const string achievement_create_your_own_level = "ACHIEVEMENT_ID_PLACEHOLDER_3";
    public const string achievement_share_your_own_level_with_your_fiends = "ACHIEVEMENT_ID_PLACEHOLDER_4";
    public const string achievement_finish_the_season_1 = "ACHIEVEMENT_ID_PLACEHOLDER_5";
}
