/*
 * Event carrying the ID of the player taking a quick penalty.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class QuickPenaltyTaken : Event
    {
        public int PlayerId { get; set; }
    }
}
