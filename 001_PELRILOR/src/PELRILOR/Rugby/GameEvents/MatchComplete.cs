/*
 * Event flagging whether the completed match ended by forfeit.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class MatchComplete : Event
    {
        public bool ForeFeit { get; set; }
    }
}
