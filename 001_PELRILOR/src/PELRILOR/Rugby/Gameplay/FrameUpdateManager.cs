using UnityEngine;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Gameplay {
	/**
	 * Overview
	 * 
	 * Whenever you want an update function for something, you can use this manager class to call it.
	 * Sorting order dictates the order in which they are updated.
	 * Groups of updates can be paused with enums.
	 **/

	[ExecuteInEditMode]
	public class FrameUpdateManager : MonoBehaviour {
		
		/* ========= For most purposes you only need these methods. =========
		 * Please also add a key entry into an enum called: "FrameUpdateManager.FrameUpdateGroup"
		 * This allows you to pause and resume groups of updates, and can be useful for organization.
		 * 
		 * static void AddUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 * static void RemoveUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 *  
		 * static void AddLateUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 * static void RemoveLateUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 * 
		 * static void AddFixedFrameUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 * static void RemoveFixedFrameUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 * 
		 * static void AddFixedPhysicsUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 * static void RemoveFixedPhysicsUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		 **/

		/* ====== To pause gameplay - also pauses FixedFrameUpdate ======
		 * 
		 * static void PauseGameplay(bool isTemporary)
		 * static void ResumeGameplay()
		 **/

		/* ====== To access the instance of this thing  ======
		 * 
		 * You need one of these per scene.
		 *  
		 * static bool Exists()
		 * static FrameUpdateManager GetInstance()
		 * 
		 */

		/**==================  Note on Sorting ==================
		 *
		 * The entries are sorted from greatest to least updateOrder.
		 * A list is only re-sorted when an entry with a non-zero updateOrder is added.
		**/

		private const int FIXED_FRAMES_PER_SECOND = 30;
		
		private class FrameUpdate {
			public bool isUpdating = true;
			public List<UpdateEntry> entries = new List<UpdateEntry>();
		}
		
		public enum FrameUpdateGroup {
			ALWAYS_UPDATE,		// Always on.
			GAMEPLAY_UPDATE,	// Group for gameplay stuff.
			NUM_GROUPS			// Number of groups
		}

		public class UpdateEntry {
			public int updateOrder;
			public OnFrameUpdate func = null;
			public MonoBehaviour mb = null;
			public bool isMonoBehaviour = false;
		}

		public delegate void OnFrameUpdate(float delta);
		
		/// <summary>
		/// There is one FrameUpdate per group index, so NUM_GROUPS must stay the last enum value.
		/// </summary>
		private FrameUpdate[] updates = new FrameUpdate[(int)FrameUpdateGroup.NUM_GROUPS];
		private FrameUpdate[] lateUpdates = new FrameUpdate[(int)FrameUpdateGroup.NUM_GROUPS];
		private FrameUpdate[] fixedPhysicsUpdates = new FrameUpdate[(int)FrameUpdateGroup.NUM_GROUPS];
		private FrameUpdate[] fixedFrameUpdates = new FrameUpdate[(int)FrameUpdateGroup.NUM_GROUPS];
		private FrameUpdate allUpdates;

		bool isTemporaryPause = false;

		private static FrameUpdateManager instance = null;
		private float currentTime = Time.time;
		private float timeThisFrame = 0;
		private float lastTime = 0;
		
		/// <summary>
		/// The most recent Awake takes over the static instance. Any older manager destroys itself
		/// on its next Update.
		/// </summary>
		void Awake() {
			instance = this;
			
			for( int i = 0; i < (int)FrameUpdateGroup.NUM_GROUPS; i++ ) {
				updates[i] = new FrameUpdate();
				lateUpdates[i] = new FrameUpdate();
				fixedPhysicsUpdates[i] = new FrameUpdate();
				fixedFrameUpdates[i] = new FrameUpdate();
			}
			
			allUpdates = new FrameUpdate();
		}
		
		void Start() {
			
		}

		void OnDestroy(){
			if (instance == this) { instance = null; }
			updates = null;
			lateUpdates = null;
			fixedPhysicsUpdates = null;
			fixedFrameUpdates = null;
			allUpdates = null;
		}
		
		/// <summary>
		/// Destroying immediately makes OnDestroy clear the static instance before the application
		/// quits.
		/// </summary>
		void OnApplicationQuit() {
			DestroyImmediate(gameObject);
		}
		
		public static FrameUpdateManager GetInstance() {
			return instance;
		}

		public static bool Exists() {
			return (instance != null);
		}

		#region Pause gameplay
		// Pause

		public static bool IsGameplayPaused {
			get {
				// With no manager, gameplay is reported as not paused, so PauseGameplay and
				// ResumeGameplay do nothing.
				if (!Exists()) { return false; }
				
				return instance.IsGroupPaused(FrameUpdateGroup.GAMEPLAY_UPDATE);
			}
		}

		public static void PauseGameplay(bool isTemporary)
		{
			if (instance != null)
			{
				// Pausing twice keeps the first isTemporary value and fires only one event.
				if (!IsGameplayPaused)
				{
					instance.SetUpdateGroup(FrameUpdateGroup.GAMEPLAY_UPDATE, false);
					instance.isTemporaryPause = isTemporary;
					GameEventManager.Instance.FireEvent(new Rugby.GameEvents.GamePauseChange { Paused = true, TemporaryPause = isTemporary });
				}
			}
		}

		public static void ResumeGameplay()
		{
			if (instance != null)
			{
				if ( IsGameplayPaused ) {
					instance.SetUpdateGroup(FrameUpdateGroup.GAMEPLAY_UPDATE, true);
					// Paused is left at its default here. The temporary flag from the matching
					// pause call is passed back.
					GameEventManager.Instance.FireEvent(new Rugby.GameEvents.GamePauseChange { TemporaryPause = instance.isTemporaryPause });
				}
			}
		}
		
		#endregion
		
		#region Add Update
		
		public static void AddUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.updates, group);
			instance.AddUpdateEntry(list, mb, func, updateOrder);
		}
		
		public static void AddLateUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.lateUpdates, group);
			instance.AddUpdateEntry(list, mb, func, updateOrder);
		}
		
		public static void AddFixedPhysicsUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.fixedPhysicsUpdates, group);
			instance.AddUpdateEntry(list, mb, func, updateOrder);
		}
		
		public static void AddFixedFrameUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.fixedFrameUpdates, group);
			instance.AddUpdateEntry(list, mb, func, updateOrder);
		}
		
		#endregion
		
		#region Remove Update
		
		public static void RemoveUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }

			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.updates, group);
			instance.RemoveUpdateEntry(list, mb, func, updateOrder);
		}
		
		public static void RemoveLateUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.lateUpdates, group);
			instance.RemoveUpdateEntry(list, mb, func, updateOrder);
		}
		
		public static void RemoveFixedPhysicsUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.fixedPhysicsUpdates, group);
			instance.RemoveUpdateEntry(list, mb, func, updateOrder);
		}
		
		public static void RemoveFixedFrameUpdate(FrameUpdateGroup group, MonoBehaviour mb, OnFrameUpdate func, int updateOrder = 0)
		{
			if (!Exists()) { return; }
			
			List<UpdateEntry> list = instance.GetGroupEntriesList(instance.fixedFrameUpdates, group);
			instance.RemoveUpdateEntry(list, mb, func, updateOrder);
		}
		#endregion
		
		#region Instance accessors
		
		public bool IsGroupPaused(FrameUpdateGroup group) {
			// Only the updates array is read. SetUpdateGroup keeps all four arrays in step.
			return !updates[(int)group].isUpdating;
		}
		
		/// <summary>
		/// Counts the four per-group lists. allUpdates is not included.
		/// </summary>
		public int UpdateObjectCount() {
			int count = 0;
			for( int i = 0; i < (int)FrameUpdateGroup.NUM_GROUPS; i++ ) {
				count += updates[i].entries.Count;
				count += lateUpdates[i].entries.Count;
				count += fixedPhysicsUpdates[i].entries.Count;
				count += fixedFrameUpdates[i].entries.Count;
			}
			return count;
		}
		#endregion
		
		#region Update
		/// <summary>
		/// Free updates run before fixed frame updates within the same Unity Update.
		/// </summary>
		void Update() {
			if (instance != this)
			{
				NGUITools.Destroy(gameObject);
			}
			else
			{
				FreeUpdate();
				FixedFrameUpdate();
			}
		}
		
		void LateUpdate() {
			for (int i = 0; i < lateUpdates.Length; i++) {
				FrameUpdate fu = lateUpdates[i];
				if (!fu.isUpdating) {
					continue;
				}
				UpdateEntryList(fu.entries, Time.deltaTime);
			}
		}
		
		void FixedUpdate() {
			for (int i = 0; i < fixedPhysicsUpdates.Length; i++) {
				FrameUpdate fu = fixedPhysicsUpdates[i];
				if (!fu.isUpdating) {
					continue;
				}
				UpdateEntryList(fu.entries, Time.deltaTime);
			}
		}
		
		void FreeUpdate() {
			for (int i = 0; i < updates.Length; i++) {
				FrameUpdate fu = updates[i];
				if (!fu.isUpdating) {
					continue;
				}
				UpdateEntryList(fu.entries, Time.deltaTime);
			}
		}

		/// <summary>
		/// Gameplay runs at most once per Update, when at least 1/30 s (about 0.0333) has built up.
		/// The build-up then resets to zero and any excess is dropped. At 50 fps, deltas of 0.02
		/// reach 0.04 on the second frame, so entries run every other frame.
		/// </summary>
		void FixedFrameUpdate() {
			
			timeThisFrame += Time.deltaTime;
			
			if( timeThisFrame < 1f/(float)FIXED_FRAMES_PER_SECOND ) { return; }
			
			timeThisFrame = 0f;
			lastTime = currentTime;
			currentTime = Time.time;
			// The delta is the real Time.time gap since the last run, capped at
			// Time.maximumDeltaTime. It is not the fixed 1/30, so callbacks should scale by the
			// value they receive.
			float deltaTime = currentTime - lastTime;
			if( deltaTime > Time.maximumDeltaTime ) { deltaTime = Time.maximumDeltaTime; }
			
			for (int i = 0; i < fixedFrameUpdates.Length; i++) {
				FrameUpdate fu = fixedFrameUpdates[i];
				if (!fu.isUpdating) {
					continue;
				}
				UpdateEntryList(fu.entries, deltaTime);
			}
		}
		
		#endregion
		
		#region Internal Functions

		/// <summary>
		/// A func already in this list is ignored whatever its mb or updateOrder. The first
		/// registration keeps its order.
		/// </summary>
		void AddUpdateEntry(List<UpdateEntry> list, MonoBehaviour mb, OnFrameUpdate func, int updateOrder) {
			int listCount = list.Count;
			for (int i = 0; i < listCount; i++)
			{
				UpdateEntry update = list[i];
				if (update.func == func )
				{
					return;
				}
			}
			
			UpdateEntry newEntry = new UpdateEntry();
			newEntry.updateOrder = updateOrder;
			newEntry.func = func;
			newEntry.mb = mb;
			newEntry.isMonoBehaviour = mb != null;
			
			list.Add(newEntry);

			// Zero-order entries are appended without sorting. List.Sort is unstable, so entries
			// with equal order may change places whenever a later sort runs.
			if( updateOrder != 0 ) {
				list.Sort(Compare);
			}
			
			// allUpdates gets every added entry. Only RemoveUpdateEntry takes entries out of it;
			// the null-mb cleanup in UpdateEntryList does not.
			allUpdates.entries.Add(newEntry);
		}
		
		/// <summary>
		/// Matches on both mb and func, and removes only the first match in each list. updateOrder
		/// plays no part.
		/// </summary>
		void RemoveUpdateEntry(List<UpdateEntry> list, MonoBehaviour mb, OnFrameUpdate func, int updateOrder) {
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].mb == mb && list[i].func == func )
				{
					list.RemoveAt(i);
					break;
				}
			}
			
			// This is for debugging
			for (int i = 0; i < allUpdates.entries.Count; i++)
			{
				if (allUpdates.entries[i].mb == mb && allUpdates.entries[i].func == func )
				{
					allUpdates.entries.RemoveAt(i);
					break;
				}
			}
			
		}
		
		bool UpdatesExist() {
			return UpdateObjectCount() != 0;
		}
		
		List<UpdateEntry> GetGroupEntriesList(FrameUpdate[] dict, FrameUpdateGroup group) {
			return dict[ (int)group ].entries;
		}
		
		void SetUpdateGroup(FrameUpdateGroup groupKeyEnum, bool isUpdating) {
			int groupIndex = (int)groupKeyEnum;
			updates[groupIndex].isUpdating = isUpdating;
			lateUpdates[groupIndex].isUpdating = isUpdating;
			fixedPhysicsUpdates[groupIndex].isUpdating = isUpdating;
			fixedFrameUpdates[groupIndex].isUpdating = isUpdating;
		}
		
		/// <summary>
		/// Each of the four groups flips independently. The return value is the new state of the
		/// updates group.
		/// </summary>
		bool ToggleUpdateGroup(FrameUpdateGroup groupKeyEnum) {
			int groupIndex = (int)groupKeyEnum;
			updates[groupIndex].isUpdating = !updates[groupIndex].isUpdating;
			lateUpdates[groupIndex].isUpdating = !lateUpdates[groupIndex].isUpdating;
			fixedPhysicsUpdates[groupIndex].isUpdating = !fixedPhysicsUpdates[groupIndex].isUpdating;
			fixedFrameUpdates[groupIndex].isUpdating = !fixedFrameUpdates[groupIndex].isUpdating;

			return updates[groupIndex].isUpdating;
		}
		
		/// <summary>
		/// Iterates from the end so RemoveAt does not skip entries. Because lists are sorted
		/// greatest to least, the lowest updateOrder is called first. Among unsorted zero-order
		/// entries, the most recently added runs first.
		/// </summary>
		void UpdateEntryList(List<UpdateEntry> list, float delta) {
			for (int i = list.Count-1; i >= 0; i--) {
				UpdateEntry update = list[i];

				if (update.isMonoBehaviour) {
					// A destroyed MonoBehaviour compares equal to null in Unity, so its entry is
					// dropped here. Entries registered with a null mb are never dropped this way.
					if (update.mb == null) {
						list.RemoveAt(i);
						continue;
					}
					
					// A disabled component or an inactive GameObject is skipped for this pass but
					// stays registered.
					if (!update.mb.enabled || !NGUITools.GetActive(update.mb.gameObject)) {
						continue;
					}
				}

				update.func(delta);
			}
		}
		
		/// <summary>
		/// Sorts descending: a higher updateOrder goes earlier in the list.
		/// </summary>
		static int Compare (UpdateEntry a, UpdateEntry b) {
			if (a.updateOrder < b.updateOrder) {
				return 1;
			} else if (a.updateOrder > b.updateOrder) {
				return -1;
			} else {
				return 0;
			}
		}
		
		#endregion
	}
}
