/*
 * Event carrying a player ID and a float distance for a line break.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class LineBreak : Event
    {
        public int PlayerID { get; set; }
        public float Distance { get; set; }
    }
}
