/*
 * Event carrying a practice flag, per-controller settings and the new active system controller
 * index map.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class ControllerAssignmentChanged : Event
	{
        public bool InPractice { get; set; }
        public GameSettings.ControllerSettings[] ControllerStatuses { get; set; }
        public SystemControllerIndex[] NewActiveControllerMap { get; set; }
	}
}
