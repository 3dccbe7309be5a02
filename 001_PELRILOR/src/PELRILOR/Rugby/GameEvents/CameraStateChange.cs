/*
 * Event wrapping a BroadcastController camera state; the parameterless constructor leaves it at
 * NUM_STATES.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class CameraStateChange : Event
    {
        private BroadcastController.CameraState state = BroadcastController.CameraState.NUM_STATES;

		public CameraStateChange() { }
		public CameraStateChange(BroadcastController.CameraState newState)
		{
			state = newState;
		}
    }
}
