/*
 * Steam particle effect that turns its particles on at start.
 */
namespace PELRILOR.Rugby.Gameplay
{
    public class PlayerSteam : PlayerParticle
    {
        protected override void Start()
        {
            base.Start();
            EnableParticles();
        }
    }
}
