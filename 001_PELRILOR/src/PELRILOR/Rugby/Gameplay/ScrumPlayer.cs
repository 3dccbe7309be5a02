namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// One of the eight slots of a scrum pack. The player is placed in the slot before binding, so
	/// the slot only plays the bind; the scrum moves its bound players as it is pushed.
	/// </summary>
	public class ScrumPlayer : FormationPlayer
	{
		private const float EnterCrossFadeTime = 0.25f;

		public ScrumPlayer(int index, int scrumEnterAnimation, int scrumIdleAnimation, float idleEnterBlendTime)
			: base(index, scrumEnterAnimation, scrumIdleAnimation, idleEnterBlendTime, EnterCrossFadeTime)
		{
		}
	}
}
