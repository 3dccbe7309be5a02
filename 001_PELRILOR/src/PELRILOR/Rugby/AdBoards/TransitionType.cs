namespace PELRILOR.Rugby.AdBoards
{
	/// <summary>
	/// How an AdBoardController changes from one ad to the next. Stored in the game database
	/// (adboardconfig.effect) as the int value, so the order is fixed. AdBoardManager.Effect draws
	/// RANDOM from FADE..CIRCLE and RANDOM_SEQ from FADE_SEQ..CIRCLE_SEQ, so each pair stays
	/// together and in this order.
	/// </summary>
	public enum TransitionType
	{
		STATIC,
		SCROLL_UP,
		SCROLL_DOWN,
		SCROLL_LEFT,
		SCROLL_RIGHT,
		CROSS_FADE,
		RANDOM,
		RANDOM_SEQ,
		UP_RAND,
		DOWN_RAND,
		LEFT_RAND,
		RIGHT_RAND,
		FADE,
		CIRCLE,
		FADE_SEQ,
		CIRCLE_SEQ,
		BONUS_STATIC,
	}
}
