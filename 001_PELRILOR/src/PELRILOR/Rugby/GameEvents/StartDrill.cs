using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// The practice menu chose a drill to start.
    /// </summary>
    public class StartDrill : Event
    {
        public PracticeReferee.DrillType NewDrillType { get; set; }
    }
}
