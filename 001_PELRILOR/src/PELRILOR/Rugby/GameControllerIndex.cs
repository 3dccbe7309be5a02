namespace PELRILOR.Rugby
{
    /// <summary>
    /// A controller slot of the match (0 to GameSettings.MAX_CONTROLLERS - 1), which the game
    /// settings map to a physical pad. A negative index means no slot.
    /// </summary>
    public struct GameControllerIndex
    {
        private readonly int gameIndex;

        public GameControllerIndex(int index)
        {
            gameIndex = index;
        }

        public int GameIndex
        {
            get { return gameIndex; }
        }

        public bool IsValid()
        {
            return gameIndex >= 0;
        }
    }
}
