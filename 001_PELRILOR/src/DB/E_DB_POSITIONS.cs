namespace DB
{
    /// <summary>
    /// Position ids as the game database numbers them (table positions): the starting shirt
    /// numbers 1 to 15. Ids 16 to 23 are the replacements and 24 the reserves; those have no
    /// member here.
    /// </summary>
    public enum E_DB_POSITIONS
    {
        E_DB_POSITIONS_LOOSEHEAD_PROP = 1,
        E_DB_POSITIONS_HOOKER,
        E_DB_POSITIONS_TIGHTHEAD_PROP,
        E_DB_POSITIONS_NUMBER_4_LOCK,
        E_DB_POSITIONS_NUMBER_5_LOCK,
        E_DB_POSITIONS_BLINDSIDE_FLANKER,
        E_DB_POSITIONS_OPENSIDE_FLANKER,
        E_DB_POSITIONS_NUMBER_8,
        E_DB_POSITIONS_SCRUM_HALF,
        E_DB_POSITIONS_FLY_HALF,
        E_DB_POSITIONS_LEFT_WING,
        E_DB_POSITIONS_INSIDE_CENTRE,
        E_DB_POSITIONS_OUTSIDE_CENTRE,
        E_DB_POSITIONS_RIGHT_WING,
        E_DB_POSITIONS_FULLBACK,
    }
}
