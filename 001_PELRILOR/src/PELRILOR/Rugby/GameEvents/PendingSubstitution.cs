/*
 * Event carrying whether the pending substitution has now completed.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class PendingSubstitution : Event
    {
        public bool SubstitutionComplete { get; set; }
    }
}
