/*
 * Holds one replaceable Player reference that SetPlayer sets and Reset, ReleaseResources or
 * finalization clear to null; subclasses can override these.
 */
namespace PELRILOR.Rugby.Gameplay
{
    public class PlayerWrapper
    {
        public Player   Player;

        public PlayerWrapper()
        {
            Player = null;
        }

        ~PlayerWrapper()
        {
            Player = null;
        }

        public virtual void SetPlayer( Player player )
        {
            Player = player;
        }

        public virtual void Reset()
        {
            Player = null;
        }

        public virtual void ReleaseResources()
        {
            Player = null;
        }
    }
}
