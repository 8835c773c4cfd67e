/// <summary>
/// Holds string constants naming the rank achievements and the leaderboards. Because each is a
/// const, its value is compiled into any code that reads it, so changing a value requires
/// rebuilding that code too.
/// </summary>
public static class GPGIds
{
    public const string achievement_rank_jedai = "ACHIEVEMENT_RANK_JEDAI_ID";
    public const string achievement_rank_champion = "ACHIEVEMENT_RANK_CHAMPION_ID";
    public const string leaderboard_xp_ranking = "LEADERBOARD_XP_RANKING_ID";
    /// <summary>
    /// Only leagues 4, 5 and 6 have a leaderboard identifier in this class.
    /// </summary>
    public const string leaderboard_league_4 = "LEADERBOARD_LEAGUE_4_ID";
    public const string leaderboard_league_5 = "LEADERBOARD_LEAGUE_5_ID";
    public const string leaderboard_league_6 = "LEADERBOARD_LEAGUE_6_ID";
    public const string achievement_rank_instructor = "ACHIEVEMENT_RANK_INSTRUCTOR_ID";
    public const string achievement_rank_expert = "ACHIEVEMENT_RANK_EXPERT_ID";
    public const string achievement_rank_professional = "ACHIEVEMENT_RANK_PROFESSIONAL_ID";
    public const string achievement_rank_legend = "ACHIEVEMENT_RANK_LEGEND_ID";
    public const string achievement_rank_amateur = "ACHIEVEMENT_RANK_AMATEUR_ID";
    public const string achievement_rank_god = "ACHIEVEMENT_RANK_GOD_ID";
    public const string achievement_rank_sensei = "ACHIEVEMENT_RANK_SENSEI_ID";
    public const string achievement_rank_junior = "ACHIEVEMENT_RANK_JUNIOR_ID";
    public const string achievement_rank_super_star = "ACHIEVEMENT_RANK_SUPER_STAR_ID";
}
