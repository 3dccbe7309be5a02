// A plain stand-in for the Unity engine, not the real one: a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledValue = true;

		/// <summary>Switching a MonoBehaviour on or off sends it OnEnable or OnDisable while its GameObject is active.</summary>
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) mb.UpdateEnabledState();
			}
		}
	}
}
