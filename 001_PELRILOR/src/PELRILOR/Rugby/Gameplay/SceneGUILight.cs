/*
 * Registers a Unity light with the scene render manager while it lives, and can switch it off and
 * back on.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class SceneGUILight : MonoBehaviour
	{
		private void Start()
		{
			this.unityLight = base.GetComponent<Light>();
			if (SceneRenderManager.Exists())
			{
				this.referenceId = SceneRenderManager.GetInstance().AddSceneGUILight(this);
			}
		}

		private void OnDestroy()
		{
			if (SceneRenderManager.Exists())
			{
				SceneRenderManager.GetInstance().RemoveSceneGUILight(this.referenceId);
			}
			this.unityLight = null;
		}

		public void TurnOff()
		{
			if (this.unityLight != null && this.unityLight.enabled)
			{
				// lightOff records that this script disabled the light, so TurnOn re-enables only
				// a light it switched off itself, not one disabled elsewhere.
				this.lightOff = true;
				this.unityLight.enabled = false;
			}
		}

		public void TurnOn()
		{
			if (this.unityLight != null && this.lightOff)
			{
				this.lightOff = false;
				this.unityLight.enabled = true;
			}
		}

		private const int InvalidReferenceId = -1;

		private Light unityLight;

		private bool lightOff;

		private int referenceId = -1;
	}
}
