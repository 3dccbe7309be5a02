namespace PELRILOR.Rugby
{
    /// <summary>
    /// Which physical pad plays each controller slot of the match. A new map puts pad i in slot i.
    /// </summary>
    public class ActiveControllerMap
    {
        private readonly SystemControllerIndex[] systemIndices = new SystemControllerIndex[GameSettings.MAX_CONTROLLERS];

        public ActiveControllerMap()
        {
            for (int i = 0; i < systemIndices.Length; ++i)
            {
                systemIndices[i] = new SystemControllerIndex(i);
            }
        }

        /// <summary>
        /// A slot outside the map is ignored.
        /// </summary>
        public void SetSystemController(GameControllerIndex gameIndex, SystemControllerIndex systemIndex)
        {
            if (gameIndex.IsValid() && gameIndex.GameIndex < systemIndices.Length)
            {
                systemIndices[gameIndex.GameIndex] = systemIndex;
            }
        }

        /// <summary>
        /// A slot outside the map has no pad (index -1).
        /// </summary>
        public SystemControllerIndex GetSystemIndexForGameIndex(GameControllerIndex gameIndex)
        {
            if (gameIndex.IsValid() && gameIndex.GameIndex < systemIndices.Length)
            {
                return systemIndices[gameIndex.GameIndex];
            }
            return new SystemControllerIndex(-1);
        }

        /// <summary>
        /// The first slot the pad plays, or slot -1 when it plays none (as for "no pad").
        /// </summary>
        public GameControllerIndex GetGameIndexForSystemIndex(SystemControllerIndex systemIndex)
        {
            for (int i = 0; i < systemIndices.Length && systemIndex.IsValid(); ++i)
            {
                if (systemIndices[i] == systemIndex)
                {
                    return new GameControllerIndex(i);
                }
            }
            return new GameControllerIndex(-1);
        }

        /// <summary>
        /// A copy of the map, slot by slot; changing it leaves the map as it is.
        /// </summary>
        public SystemControllerIndex[] GetArray()
        {
            return (SystemControllerIndex[])systemIndices.Clone();
        }
    }
}
