namespace InputLib
{
	/// <summary>
	/// The game's default bindings. GameInput creates every implementation it finds and runs Init
	/// when it starts.
	/// </summary>
	public interface IGameInputConfig
	{
		void Init();
	}
}
