/*
 * Overlay view controller holding references to a player select button and an overlay panel.
 */
namespace PELRILOR.Rugby.Menu {
	
	using PELRILOR.Rugby.Menu;
	using System.Collections.Generic;
	using System.Collections;
	using UnityEngine;
	
	public class CaptainAndKickersOverlayViewController : ViewController {
		
		public GameObject playerSelectButton;
		public GameObject overlayPanel;
		
		/// <summary>
		/// yield break ends the coroutine without waiting a frame.
		/// </summary>
		public override IEnumerator Init()
		{
			yield break;
		}
		
		public void SelectPlayerButtonPressed(InputData data)
		{

		}
	}
}
