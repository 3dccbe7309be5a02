namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// What an Obstruction stands for. Obstruction picks its avoidance radius by this type, and
    /// Pathfinder treats Ruck, Maul, Scrum and DynamicFormation as formations.
    /// </summary>
    public enum ObstructionObjectType
    {
        Generic,
        Player,
        Goalpost,
        Scrum,
        Ruck,
        Maul,
        DynamicFormation
    }
}
