/*
 * Event carrying a player ID and the reason the maul ended.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;

    public class MaulEnded : Event
    {
        public int PlayerId { get; set; }
        public Maul.EndMaulReason EndReason { get; set; }
    }
}
