/*
 * Event naming which camera transition begins; WeatherParticles maps the three goal-kick values to
 * its first setup and every other value to its second.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class CameraTransition : Event
	{
		public enum TransitionType
		{
			TransitionToDropout,	// 0
			TransitionToKickoff,	// 1
			TransitionToLineout,	// 2
			TransitionToScrum,		// 3
			TransitionToConversionSetup, // 4
			TransitionToGoalKick,		// 5
			TransitionToBallKickedAtGoal, //6
			TransitionToPenaltyPunt,	// 7
			TransitionToPreGame,		// 8
			TransitionToEndOfHalf,		// 9
			TransitionToGameOver,		// 10
            FreezeCamera,               // 11
		};

		public TransitionType Type { get; set; }
	}
}
