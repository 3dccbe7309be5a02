namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The phase a player or pass belongs to: open play or one of the set pieces.
    /// </summary>
    public enum FormationType
    {
        None,
        OpenPlay,
        Ruck,
        Maul,
        Scrum,
        Lineout,
    }
}
