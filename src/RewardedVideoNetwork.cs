/// <summary>
/// Lists the rewarded video ad networks, with NULL as a named member.
/// </summary>
public enum RewardedVideoNetwork
{
    Admob,
    Chartboost,
    ADColony,
    /// <summary>
    /// NULL is an ordinary member with value 3, so a default or unset value of this enum is Admob
    /// (0), not NULL.
    /// </summary>
    NULL
}
