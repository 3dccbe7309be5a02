/*
 * Event carrying the season mode, whether a human-controlled team won, and a controller index.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class SeasonComplete : Event
    {
        public FrontEndDataManager.GameModes SeasonType { get; set; }
        public bool HumanControlledWinner { get; set; }
        public SystemControllerIndex ControllerID { get; set; }
    }
}
