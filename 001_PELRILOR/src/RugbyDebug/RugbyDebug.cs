namespace RugbyDebug
{
	/// <summary>
	/// The game's debug log: messages go to the engine's log.
	/// </summary>
	public static class RugbyDebug
	{
		public static void Log(string message)
		{
			UnityEngine.Debug.Log(message);
		}
	}
}
