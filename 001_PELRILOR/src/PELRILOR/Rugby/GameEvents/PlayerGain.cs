/*
 * Event carrying a player ID and the float distance gained.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class PlayerGain : Event
    {
        public int PlayerID { get; set; }
        public float Distance { get; set; }
    }
}
