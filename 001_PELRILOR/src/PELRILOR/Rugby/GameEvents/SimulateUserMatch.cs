/*
 * Event carrying the season mode plus home and away team IDs.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class SimulateUserMatch : Event
    {
        public FrontEndDataManager.GameModes SeasonType { get; set; }
        public int HomeTeamID { get; set; }
        public int AwayTeamID { get; set; }
    }
}
