namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// The first-letter range the music library is filtered by (A-G, H-M, N-S, T-Z or all).
    /// UNDEFINED marks a filter not loaded yet.
    /// </summary>
    public enum AlphabeticFilter
    {
        UNDEFINED,
        ALL,
        AG,
        HM,
        NS,
        TZ
    }
}
