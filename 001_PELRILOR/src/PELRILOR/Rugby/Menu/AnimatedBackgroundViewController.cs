namespace PELRILOR.Rugby.Menu {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	/// <summary>
	/// The background of the frontend flow.
	/// </summary>
	public class AnimatedBackgroundViewController : ViewController {
		/// <summary>
		/// Nothing to set up. It yields one frame and then finishes.
		/// </summary>
		public override IEnumerator Init()
		{
			yield return null;
		}
	}
}
