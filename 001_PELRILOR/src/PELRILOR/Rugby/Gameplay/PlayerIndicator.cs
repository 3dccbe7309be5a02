/*
 * Shows a coloured marker above a player, tinted by the controlling user and dimmed when that user
 * is inactive, and turned each frame to face the active camera. It also takes part in replays:
 * frames store world position, rotation, enabled state and material colour. StartPlayBack detaches
 * the marker and caches its parent, local transform, enabled state and colour, and StopPlayBack
 * restores them, so the two calls belong together as a pair.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class PlayerIndicator : MonoBehaviour, IRecordable
	{
		/// <summary>
		/// PLAYER_ONE is 0, so a game controller index casts straight to its user in
		/// GetUserIDForSystemController.
		/// </summary>
		public enum UserIdType
		{
			INVALID = -1,
			PLAYER_ONE,
			PLAYER_TWO,
			PLAYER_THREE,
			PLAYER_FOUR,
			PLAYER_FIVE,
			PLAYER_SIX,
			PLAYER_SEVEN,
			PLAYER_CPU,
			PLAYER_REMOTE,

		};

		/// <summary>
		/// Replay frame that carries colour and enabled state on top of the base frame's position
		/// and rotation.
		/// </summary>
		private class PlayerIndicatorFrame : RecordableFrame
		{
			public Color Color { get; set; }

			public bool Enabled { get; set; }
		}

		const float ACTIVE_ALPHA = 1.0f;
		const float INACTIVE_ALPHA = 0.27f;

		#region NonReplayRecorded
		public GameObject model;
		public GameObject offBall;

		private Transform cachedParentTransform;
		private bool cachedEnabled;
		private Color cachedColor;
		private Vector3 cachedLocalPosition;
		private Quaternion cachedLocalRotation;
		#endregion

		#region ColorSlots
		private static Color colorBlue = new Color(0, 0, 1, 1);
		private static Color colorRed = new Color(1, 0, 0, 1);
		private static Color colorGreen = new Color(0, 1, 0, 1);
		private static Color colorYellow = new Color(1, 1, 0, 1);
		private static Color colorPurple = new Color(.5f, 0, 1, 1);
		private static Color colorTeal = new Color(0, .75f, 1, 1);
		private static Color colorOrange = new Color(1, 0.5f, 0, 1);
		private static Color colorGray = new Color(0.5f, 0.5f, 0.5f, 1);
		#endregion

		public UserIdType UserID { get; set; }
		public bool SolidColor { get; set; }
		
		public void Awake()
		{
			SetEnabled(false);
			SetOffBallEnabled(false);
		}

		void OnDestroy()
		{
			model = null;
			cachedParentTransform = null;
		}

		public static UserIdType GetUserIDForSystemController( SystemControllerIndex sysIndex )
		{
			GameControllerIndex playerIndex = GameManager.GetInstance().GetGameSettings().GetGameIndexForSystemIndex( sysIndex );
			return (UserIdType)playerIndex.GameIndex;
		}

		/// <summary>
		/// Black is returned for INVALID or any unmapped value, and callers treat it as no colour
		/// and keep the current one.
		/// </summary>
		public static Color GetIndicatorColour( UserIdType idType )
		{
			switch (idType)
			{
				case UserIdType.PLAYER_ONE:
					return colorRed;
				case UserIdType.PLAYER_TWO:
					return colorBlue;
				case UserIdType.PLAYER_THREE:
					return colorYellow;
				case UserIdType.PLAYER_FOUR:
					return colorGreen;
				case UserIdType.PLAYER_FIVE:
					return colorPurple;
				case UserIdType.PLAYER_SIX:
					return colorTeal;
				case UserIdType.PLAYER_SEVEN:
					return colorOrange;
				case UserIdType.PLAYER_CPU:
				case UserIdType.PLAYER_REMOTE:
					return colorGray;
				default:
					return Color.black;
			}
		}
		
		/// <summary>
		/// Turns off the component as well as the renderer, so Update stops orienting a hidden
		/// marker.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			model.renderer.enabled = enabled;
			this.enabled = enabled;
		}
		
		public void SetOffBallEnabled(bool enabled)
		{
			offBall.renderer.enabled = enabled;
		}
		
		/// <summary>
		/// Places the marker 2.2 units above the new parent's origin.
		/// </summary>
		public void SetParentTransform(Transform parentTransform)
		{
			this.transform.parent = parentTransform;
			this.transform.localPosition = new Vector3(0, 2.2f, 0);
		}

		public void SetUserId(UserIdType idType, bool isActive)
		{
			UserID = idType;
			
			Color indicatorColor = GetIndicatorColour(idType);
			if (indicatorColor != Color.black)
				SetColor(indicatorColor, isActive);
		}

		/// <summary>
		/// Active users get a solid colour and inactive ones alpha 0.27; SolidColor records which.
		/// </summary>
		private void SetColor(Color color, bool isActive)
		{
			if (isActive)
			{
				SolidColor = true;
				color.a = ACTIVE_ALPHA;
			}
			else
			{
				SolidColor = false;
				color.a = INACTIVE_ALPHA;
			}
			model.renderer.material.SetVector("_Color", color);
		}

		public void Update()
		{
			if (this.enabled && CameraManager.IsValid())
			{
				UnityEngine.Camera gameplayCamera = CameraManager.GetInstance().ActiveCamera;
				
				// Let my up be the camera's up and my forward the camera's right
				Quaternion result;
				// The rotation looks along the camera's right axis and is then tilted so the
				// marker's up matches the camera's up.
				result = Quaternion.FromToRotation(Vector3.up, gameplayCamera.transform.up) * Quaternion.LookRotation(gameplayCamera.transform.right);
				
				this.transform.rotation = result;
			}
		}

		#region
		/// <summary>
		/// Detaching lets replay frames, which hold world values, move the marker freely.
		/// </summary>
		public void StartPlayBack()
		{
			cachedParentTransform = transform.parent;
			cachedLocalPosition = transform.localPosition;
			cachedLocalRotation = transform.localRotation;

			transform.parent = null;

			cachedEnabled = this.enabled;
			cachedColor = (Color)model.renderer.material.GetVector("_Color");
		}

		public void StopPlayBack()
		{
			transform.parent = cachedParentTransform;
			cachedParentTransform = null;

			transform.localPosition = cachedLocalPosition;
			transform.localRotation = cachedLocalRotation;

			SetEnabled(cachedEnabled);
			model.renderer.material.SetVector("_Color", cachedColor);
		}

		public RecordableFrame GetFrameData(float deltaTime)
		{
			PlayerIndicatorFrame newFrame = new PlayerIndicatorFrame();
			newFrame.Position = transform.position;
			newFrame.Rotation = transform.rotation;
			newFrame.DeltaTime = deltaTime;
			newFrame.Enabled = this.enabled;
			newFrame.Color = (Color)model.renderer.material.GetVector("_Color");
			return newFrame;
		}
		
		/// <summary>
		/// Position and rotation are applied for any frame; colour and enabled state only when the
		/// frame is a PlayerIndicatorFrame.
		/// </summary>
		public void ApplyReplayFrame(RecordableFrame replayFrame)
		{
			transform.position = replayFrame.Position;
			transform.rotation = replayFrame.Rotation;

			if (replayFrame is PlayerIndicatorFrame)
			{
				var pif = replayFrame as PlayerIndicatorFrame;
				model.renderer.material.SetVector("_Color", pif.Color);
				SetEnabled(pif.Enabled);
			}
		}
		
		/// <summary>
		/// Position and rotation are blended by t, while colour and enabled state come from frame1
		/// without blending.
		/// </summary>
		public void InterpolateAndApply(float t, RecordableFrame frame1, RecordableFrame frame2)
		{
			transform.position = Vector3.Lerp(frame1.Position, frame2.Position, t);
			transform.rotation = Quaternion.Slerp(frame1.Rotation, frame2.Rotation, t);
			
			if (frame1 is PlayerIndicatorFrame)
			{
				var pif = frame1 as PlayerIndicatorFrame;
				model.renderer.material.SetVector("_Color", pif.Color);
				SetEnabled(pif.Enabled);
			}
		}
		
		public void StartRecording(int maxNumFrames, bool clear)
		{
		}
		
		public void StopRecording()
		{
		}
		
		public void PlaybackUpdate(RecordableFrame replayFrame)
		{

		}
		#endregion
	}

}
