/*
 * Event reporting which file kind finished loading and the storage result.
 */
using System;

namespace PELRILOR.Rugby.GameEvents
{
	public class LoadComplete : Event
	{
		public enum FileType { Roster, Profile, SaveGame }
		public FileType Type;
        public StorageManager.LoadCompleteResult Result;
	}
}
