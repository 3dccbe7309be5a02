/*
 * Event carrying the passing and catching player IDs of an interception.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class Interception : Event
    {
        public int PassingPlayerID { get; set; }

        public int CatcherPlayerID { get; set; }
    }
}
