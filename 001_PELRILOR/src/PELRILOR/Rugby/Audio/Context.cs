using System.Collections.Generic;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// A module of speech cues (intro, play-by-play, passive, referee, tries). SpeechContextManager
	/// first has it create its conditions, then takes its cues into the pool.
	/// </summary>
	public abstract class Context
	{
		public abstract void CreateContextConditions(SpeechManager speechManager);

		public abstract List<SpeechContext> GetContexts();
	}
}
