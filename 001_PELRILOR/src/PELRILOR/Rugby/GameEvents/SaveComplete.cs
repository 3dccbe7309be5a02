/*
 * Event reporting which file kind finished saving and the storage result.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class SaveComplete : Event
	{
		public enum FileType { Roster, Profile, SaveGame }
		public FileType Type;
		public StorageManager.SaveCompleteResult Result;
	}
}
