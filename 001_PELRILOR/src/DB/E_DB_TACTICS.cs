namespace DB
{
    /// <summary>
    /// A team's playing style, stored in the tactics column of the teams table.
    /// </summary>
    public enum E_DB_TACTICS
    {
        E_DB_TACTICS_BALANCED = 0,
        E_DB_TACTICS_FORWARD,
        E_DB_TACTICS_BACK,
    }
}
