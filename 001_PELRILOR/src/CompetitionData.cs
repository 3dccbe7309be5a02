using System.Collections.Generic;
using PELRILOR.Rugby;

/// <summary>
/// The settings of the competition being played: a cup mode's fixed rules or the custom cup the
/// player sets up. The settings screen casts its option indices straight to these enums, so the
/// order of RoundRobinType, PlayoffQualifyType and PlayoffTieBreakType follows its lists, and
/// (int)PlayoffQualify is the pool row that still qualifies (WINNERS_ONLY row 0, runners-up row 1).
/// </summary>
public class CompetitionData
{
    public enum FormatType
    {
        LEAGUE,
        PLAYOFFS,
        TOURNAMENT
    }

    /// <summary>
    /// How many times the teams of a pool meet: SINGLE once, DOUBLE home and away.
    /// </summary>
    public enum RoundRobinType
    {
        SINGLE,
        DOUBLE
    }

    public enum TeamCategoryType
    {
        INTERNATIONAL
    }

    public enum PlayoffQualifyType
    {
        WINNERS_ONLY,
        WINNEERS_AND_RUNNERS_UP,
        WINNERS_AND_BEST_SEEDS,
        NONE
    }

    public enum PlayoffTieBreakType
    {
        EXTRA_TIME_PLUS_SUDDEN_DEATH,
        SUDDEN_DEATH
    }

    public string name = string.Empty;
    public string logo = string.Empty;
    public FormatType format = FormatType.TOURNAMENT;

    /// <summary>
    /// The teams drawn into each pool, as the pool selection screen lays them out.
    /// </summary>
    public List<List<TeamUIData>> pools;
    public int numberOfPools = 1;
    public int teamsPerPool;
    public int teamCount;

    public RoundRobinType roundRobinType = RoundRobinType.SINGLE;
    public TeamCategoryType teamCategory = TeamCategoryType.INTERNATIONAL;

    public bool playoffs;
    public int playoffPlaces;
    public int playoffLegs = 1;
    public PlayoffQualifyType playoffQualify = PlayoffQualifyType.NONE;
    public PlayoffTieBreakType playoffTieBreak = PlayoffTieBreakType.EXTRA_TIME_PLUS_SUDDEN_DEATH;
    public bool hasBronzeFinal;

    /// <summary>
    /// The logo colour (0 to 1 a channel) and its index in the logo screen's colour list; the
    /// first colour there is white.
    /// </summary>
    public float ColourRed = 1f;
    public float ColourGreen = 1f;
    public float ColourBlue = 1f;
    public int ColourIndex;
}
