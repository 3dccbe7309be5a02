/*
 * Event carrying a system controller index and its connection state.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class PeripheralStatusChanged : Event
	{
		public SystemControllerIndex PeripheralIndex { get; set; }
		public bool IsConnected { get; set; }
	}
}
