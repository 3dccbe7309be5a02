/*
 * Stores a queued pass: a flag, stick vector, pass direction and type, and off-the-ball info.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class QueuedInfo
	{
		public bool IsPassQueued;

		public Vector3 RightStick;

		public PassCatchLogic.PassDirection PassDirection;

		public PassCatchLogic.PassType PassType;

		public OffTheBallInfo OffTheBallInfo;

		public QueuedInfo()
		{
		}

		/// <summary>
		/// Clears only OffTheBallInfo; the other fields keep their values.
		/// </summary>
		public void ClearReferences()
		{
			OffTheBallInfo = null;
		}
	}
}
