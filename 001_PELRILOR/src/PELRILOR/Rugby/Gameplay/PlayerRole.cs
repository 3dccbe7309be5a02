namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// On-field roles, numbered like the shirts (and DB.E_DB_POSITIONS): Team.Players[role - 1]
    /// holds the player who starts in that role. Roles below FirstBackLineRole are the forwards.
    /// </summary>
    public enum PlayerRole
    {
        LooseheadProp = 1,
        Hooker,
        TightheadProp,
        Number4Lock,
        Number5Lock,
        BlindsideFlanker,
        OpensideFlanker,
        NumberEight,
        ScrumHalf,
        FlyHalf,
        LeftWing,
        InsideCentre,
        OutsideCentre,
        RightWing,
        FullBack,

        FirstBackLineRole = ScrumHalf,
    }
}
