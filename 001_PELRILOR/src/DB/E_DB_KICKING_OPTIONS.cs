namespace DB
{
    /// <summary>
    /// A team's kicking game, stored in the kickingoption column of the teams table.
    /// </summary>
    public enum E_DB_KICKING_OPTIONS
    {
        E_DB_KICKING_OPTIONS_SAFE = 0,
        E_DB_KICKING_OPTIONS_ADVENTUROUS,
    }
}
