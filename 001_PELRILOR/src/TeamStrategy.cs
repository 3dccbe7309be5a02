using PELRILOR.Rugby;

/// <summary>
/// Holds a team's physical value, tactic choices and rank as plain public fields.
/// </summary>
public class TeamStrategy
{
    public int Physical;
    public DB.E_DB_TACTICS TeamTactic; // Intensity
    public DB.E_DB_KICKING_OPTIONS KickingTactic; // KickingOption
    public int Rank;

    public TeamStrategy()
    {

    }
}
