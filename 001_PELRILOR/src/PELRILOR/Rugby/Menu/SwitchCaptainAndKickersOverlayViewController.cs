/*
 * Sets up an overlay view by scaling its own transform to 1.5 times on all three axes during Init.
 */
using System.Collections;
using UnityEngine;


namespace PELRILOR.Rugby.Menu
{
	public class SwitchCaptainAndKickersOverlayViewController : ViewController 
	{
		public GameObject playerSelectButton;

		public override IEnumerator Init()
		{
			this.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			yield break;
		}
	}
}
