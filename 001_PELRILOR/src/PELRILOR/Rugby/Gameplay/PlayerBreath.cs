namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Breath puffs at a player's head. SceneRenderManager attaches one to each player while
    /// breath is shown, and the scrum switches it on and off; the particle handling is
    /// PlayerParticle's.
    /// </summary>
    public class PlayerBreath : PlayerParticle
    {
    }
}
