using UnityEngine;
using System;

namespace PELRILOR.Rugby.AdBoards
{
	/// <summary>
	/// Should attach to an AdBoard GameObject. Takes care of the rendering of the adboards on the gameobject.
	/// This class can perform transitions, loop through all the adboards, or display a particular adboard
	/// </summary>
	public class AdBoardController : MonoBehaviour
	{
		#region Properties
		/// <summary>
		/// IDLE counts down the hold time, TRANSITION advances an effect, and STATIC stops both.
		/// </summary>
		private EffectState State = EffectState.IDLE;
		private TransitionType CurrentTransition;

		private Texture[] adQueue;
		/// <summary>
		/// Selects the texture slot for the incoming ad: 0 is _MainTex and 1 is _SecondTex. A blend
		/// or scroll value equal to it shows that slot fully.
		/// </summary>
		private int textureBuffer;
		private int currentAdIndex = 0;
		private float transitionNormalizedProgress = 0;
		/// <summary>
		/// Starts at 0, so the first enabled update starts a transition unless SetAdByIndex ran
		/// first.
		/// </summary>
		private float timeUntilNextTransition;

		/// <summary>
		/// Default shader source
		/// </summary>
		[SerializeField]
		private Shader defaultShader;
		/// <summary>
		/// Static shader source.
		/// </summary>
		[SerializeField]
		private Shader staticShader;
		/// <summary>
		/// Current shader that is effecting this controller
		/// </summary>
		private Shader currentShader;

		/// <summary>
		/// The material that will be controlled by this controller.
		/// </summary>
		[SerializeField]
		private Material material;

		private static string[] textureNames = new string[] { "_MainTex", "_SecondTex" };
		private static string directionX = "_DirectionX";
		private static string directionY = "_DirectionY";
		private static string blend = "_Blend";
		private static string scroll = "_Scroll";
		private static string backLight = "_Backlight";
		private static string illumination = "_Illumination";
		private static string diffuse = "_Diffuse";
		#endregion

		#region Accessors
		/// <summary>
		/// The material instance that will be managed by this controller. If the material is unset, 
		/// find the one from this gameObject's Renderer if renderer is not null
		/// </summary>
		/// <value>The material.</value>
		public Material Material
		{
			get { return this.material; }
			set
			{
				if (this.material != value)
				{
					this.material = value;
					if (this.material != null)
					{
						if (this.defaultShader == null)
						{
							// Shader.Find returns null when the named shader is not included in
							// the build.
							this.defaultShader = Shader.Find(defaultShaderName);
						}

						if (this.staticShader == null)
						{
							this.staticShader = Shader.Find(staticShaderName);
						}

						if (this.currentShader == null)
						{
							this.currentShader = this.defaultShader;
							this.material.shader = this.currentShader;
						}

						// These lighting values are reapplied each time a different material is
						// assigned.
						this.material.SetFloat(backLight, 0.0f);
						this.material.SetFloat(illumination, 1.0f);
						this.material.SetColor(diffuse, new Color(0.0f,0.0f,0.0f));
					}
				}
			}
		}

		public bool IsIdle
		{
			get { return this.State == EffectState.IDLE || this.State == EffectState.STATIC; }
		}

		public bool IsEnabled
		{ 
			get; set;
		}

		/// <summary>
		///  Determines whether this instance has any ads in queue
		/// </summary>
		/// <returns><c>true</c> if this instance has ads; otherwise, <c>false</c>.</returns>
		public bool HasAds()
		{
			if (this.adQueue == null || this.adQueue.Length == 0) return false;
			return true;
		}
		#endregion

		#region Custom Inspector related members
		/// <summary>
		/// Custom inspector default shader name.
		/// </summary>
		[SerializeField]
		private string defaultShaderName = "Custom/AdBoard";
		/// <summary>
		/// Custom inspector static shader name.
		/// </summary>
		[SerializeField]
		private string staticShaderName = "Custom/AdBoardStatic";
		/// <summary>
		/// Custom inspector hold time between transitions.
		/// </summary>
		[SerializeField]
		public float holdTime = 10f;
		/// <summary>
		/// Custom inspector transition duration.
		/// </summary>
		[SerializeField]
		public float transitionDuration = 1f; 
		#endregion

		/// <summary>
		/// Updates the advertiser transition, this will be called by AdBoardManager
		/// </summary>
		/// <param name="delta">Delta.</param>
		public void UpdateEffect(float delta)
		{
			// IsEnabled defaults to false, so nothing animates until it is set.
			if (!this.IsEnabled) return;
			if (this.State != EffectState.STATIC) 
			{
				switch (this.State) 
				{
					case EffectState.IDLE:
						this.timeUntilNextTransition -= delta;
						if (this.timeUntilNextTransition <= 0) 
						{
							StartNewTransition ();
						}
						break;
					case EffectState.TRANSITION:
						UpdateCurrentTransition (delta);
						break;
				}
			}
		}

		/// <summary>
		/// Loads the queue of textures for AdBoard controller to change to in a specific order
		/// </summary>
		/// <param name="ads">A list of texture2D's for advertisers.</param>
		public void LoadAds(Texture[] ads)
		{
			// The caller's array is kept and its order defines sequential order. Clamp stops
			// scrolled edges from sampling the opposite side of the texture.
			this.adQueue = ads;
			for (int i = 0; i < this.adQueue.Length; i++)
			{
				Texture tex = this.adQueue[i];
				if (tex != null)
				{
					tex.wrapMode = TextureWrapMode.Clamp;
				}
			}
		}

		/// <summary>
		/// Sets the advertisement to a specific index from the queue
		/// </summary>
		/// <param name="idx">Index of texture2D from the queue.</param>
		public void SetAdByIndex(int idx)
		{
			// A static board stays static; otherwise the hold timer restarts from this ad.
			if (this.State != EffectState.STATIC) 
			{
				this.State = EffectState.IDLE;
				this.timeUntilNextTransition = holdTime;
			}
			// Wraps the index, e.g. 7 with 5 ads gives 2. idx must be non-negative and the queue
			// non-empty, or this throws.
			currentAdIndex = idx % adQueue.Length;
			nextAdIndex = currentAdIndex;

			if (this.material != null)
			{
				// Shows the ad in slot 0 with no blend or scroll offset.
				this.textureBuffer = 0;
				this.material.SetTexture (textureNames[this.textureBuffer], this.adQueue[this.currentAdIndex]);
				this.material.SetFloat (directionX, 0.0f);
				this.material.SetFloat (directionY, 0.0f);
				this.material.SetFloat (scroll, 0.0f);
				this.material.SetFloat (blend, (float)this.textureBuffer);
			}
		}	

		/// <summary>
		/// Shows the first texture of the queue with the static shader
		/// </summary>
		public void StaticSingleTexture()
		{
			if (this.material == null)
			{
				return;
			}
			if (this.currentShader != staticShader)
			{
				this.currentShader = this.staticShader;
				this.material.shader = this.currentShader;
			}
			
			this.textureBuffer = 0;
			
			// Requires at least one ad in the queue.
			this.material.SetTexture(textureNames[this.textureBuffer], this.adQueue[0]);
			
			this.State = EffectState.STATIC;
		}

		/// <summary>
		/// Unity Callback Awake. Search for the material if it's not set
		/// </summary>
		private void Awake()
		{
			// Assigning through the property runs its shader and lighting setup.
			// renderer.materials returns per-renderer instances, so changes affect only this
			// board.
			if (this.Material == null && this.renderer != null)
			{
				Material[] mats = this.renderer.materials;
				if (mats != null && mats.Length > 0)
				{
					foreach (Material mat in mats)
					{
						// Instanced materials keep the original name plus a suffix, so a substring
						// match is used.
						if (mat && mat.name.IndexOf("ad01") > -1)
						{
							this.Material = mat;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unity callback OnDestroy. Release all resources by nullify all of them
		/// </summary>
		private void OnDestroy()
		{
			this.material = null;
			this.defaultShader = null;
			this.staticShader = null;
			this.currentShader = null;
			this.adQueue = null;
		}

		#region Helper Methods
		private int lastIndex = -1;
		private int nextAdIndex = -1;
		private int scrollDirection = 1;

		private int GetNextAdIndex(bool random)
		{
			if (!this.HasAds()) return 0;
			if (random)
			{
				// Adds 1 to Length-1 (Range's int max is exclusive), so with two or more ads the
				// next always differs. E.g. 4 ads, current 2, offset 3 gives 1. With one ad the
				// index stays 0.
				this.currentAdIndex = (this.currentAdIndex + UnityEngine.Random.Range(1, adQueue.Length)) % adQueue.Length;
				return currentAdIndex;
			}
			else
			{
				if (this.scrollDirection == -1)
				{
					// Stepping back from 0 wraps to the last ad.
					if (--this.currentAdIndex < 0)
					{
						this.currentAdIndex = adQueue.Length - 1;
					}
				}
				else
				{
					// Stepping forward wraps, e.g. index 4 of 5 ads goes to 0.
					this.currentAdIndex = ++this.currentAdIndex % adQueue.Length;
				}
				return currentAdIndex;
			}
			
		}
		#endregion
		#region Transition Effect Types

		private enum TransitionDirectionHorizontal
		{
			NONE,
			SCROLL_LEFT,
			SCROLL_RIGHT,
			RANDOM,
		}
		
		private enum TransitionDirectionVertical
		{
			NONE,
			SCROLL_UP,
			SCROLL_DOWN,
			RANDOM,
		}
		#region Enumerate States
		internal enum EffectState
		{
			IDLE, // Waiting for time to transition
			TRANSITION, // One transition is happening (excludeing static transition - no transition state involved)
			STATIC, // Not transition state 
		}

		private void UpdateCurrentTransition(float delta)
		{
			if (CurrentTransition == TransitionType.CROSS_FADE)
			{
				UpdateCrossFadeTransition (delta);
			}
			else
			{
				UpdateScrollTransition (delta);
			}
		}

		private void StartNewTransition()
		{
			if (!IsIdle)
			return;
			
			// The timer is reset again in OnFinishTransition, so the hold counts from the end of
			// the effect.
			timeUntilNextTransition = holdTime;
			transitionNormalizedProgress = 0;
			State = EffectState.TRANSITION;
			// The effect is read from AdBoardManager at each start, so a change takes effect from
			// the next cycle.
			CurrentTransition = AdBoardManager.Instance.Effect;

			if (CurrentTransition == TransitionType.STATIC)
			{
				// A static change finishes inside this call, so State is IDLE again on return.
				StartStaticTransition (false);
			}
			else if (CurrentTransition == TransitionType.SCROLL_UP)
			{
				StartScrollTransition (TransitionDirectionHorizontal.NONE, TransitionDirectionVertical.SCROLL_UP, false);
			}
			else if (CurrentTransition == TransitionType.SCROLL_DOWN)
			{
				StartScrollTransition (TransitionDirectionHorizontal.NONE, TransitionDirectionVertical.SCROLL_DOWN, false);
			}
			else if (CurrentTransition == TransitionType.SCROLL_LEFT)
			{
				StartScrollTransition (TransitionDirectionHorizontal.SCROLL_LEFT, TransitionDirectionVertical.NONE, false);
			}
			else if (CurrentTransition == TransitionType.SCROLL_RIGHT)
			{
				StartScrollTransition (TransitionDirectionHorizontal.SCROLL_RIGHT, TransitionDirectionVertical.NONE, false);
			}
			else if (CurrentTransition == TransitionType.CROSS_FADE)
			{
				StartCrossFadeTransition (false);
			}
			else if (CurrentTransition == TransitionType.RANDOM)
			{
				StartScrollTransition (TransitionDirectionHorizontal.RANDOM, TransitionDirectionVertical.RANDOM, false);
			}
			else if (CurrentTransition == TransitionType.RANDOM_SEQ)
			{
				StartScrollTransition (TransitionDirectionHorizontal.RANDOM, TransitionDirectionVertical.RANDOM, true);
			}
			else if (CurrentTransition == TransitionType.UP_RAND)
			{
				StartScrollTransition (TransitionDirectionHorizontal.NONE, TransitionDirectionVertical.SCROLL_UP, true);
			}
			else if (CurrentTransition == TransitionType.DOWN_RAND)
			{
				StartScrollTransition (TransitionDirectionHorizontal.NONE, TransitionDirectionVertical.SCROLL_DOWN, true);
			}
			else if (CurrentTransition == TransitionType.LEFT_RAND)
			{
				StartScrollTransition (TransitionDirectionHorizontal.SCROLL_LEFT, TransitionDirectionVertical.NONE, true);
			}
			else if (CurrentTransition == TransitionType.RIGHT_RAND)
			{
				StartScrollTransition (TransitionDirectionHorizontal.SCROLL_RIGHT, TransitionDirectionVertical.NONE, true);
			}
		}

		private void OnFinishTransition()
		{
			// textureBuffer keeps the slot now shown, so the next transition fills the other one.
			// The target ad becomes current, so the next sequential or random step starts from it.
			currentAdIndex = nextAdIndex;
			State = EffectState.IDLE;
			timeUntilNextTransition = holdTime;
		}

		private void StartStaticTransition(bool randomNext)
		{
			if( this.material == null)
			{
				return;
			}
			if (currentShader != defaultShader)
			{
				currentShader = defaultShader;
				this.material.shader = currentShader;
			}
			
			nextAdIndex = GetNextAdIndex(randomNext);
			// Flips 0 and 1 so the incoming ad goes into the other slot.
			textureBuffer ^= 1;
			
			this.material.SetTexture(textureNames[textureBuffer], adQueue[nextAdIndex]);
			this.material.SetFloat(directionX, 0);
			this.material.SetFloat(directionY, 0);
			this.material.SetFloat(scroll, 0);
			// Blend jumps straight to the new slot, which textureBuffer keeps marking as shown.
			this.material.SetFloat(blend, textureBuffer);
			
			OnFinishTransition();
		}
		#endregion

		#region Variations of Effects
		#region Crossfade effect
		private void StartCrossFadeTransition(bool randomNextAd)
		{
			if( this.material == null)
			{
				return;
			}
			if (currentShader != defaultShader)
			{
				currentShader = defaultShader;
				this.material.shader = currentShader;
			}
			
			nextAdIndex = GetNextAdIndex(randomNextAd);
			textureBuffer ^= 1;
			
			this.material.SetTexture(textureNames[textureBuffer], adQueue[nextAdIndex]);
			this.material.SetFloat(directionX, 0);
			this.material.SetFloat(directionY, 0);
		}
		
		private void UpdateCrossFadeTransition(float deltaTime)
		{
			if(transitionDuration > 0)
			{
				// Progress adds up frame deltas, e.g. a 1 s duration at 0.02 s per update ends
				// after 50 updates. A zero or negative duration ends on the next update.
				transitionNormalizedProgress += deltaTime / transitionDuration;
			}
			else
			{
				transitionNormalizedProgress = 1;
			}
			if (transitionNormalizedProgress < 1.0f) 
			{
				// Moves from the old slot to the new one, e.g. textureBuffer 1 at progress 0.25
				// gives 0.25.
				float blendFactor = Mathf.Lerp (1 - textureBuffer, textureBuffer, transitionNormalizedProgress);
				this.material.SetFloat(blend, blendFactor);
			} 
			else 
			{
				// Snaps to the exact end value, since progress can overshoot 1.
				this.material.SetFloat(blend, textureBuffer);
				OnFinishTransition();
			}
		}
		#endregion

		#region Scroll effect
		
		
		private void StartScrollTransition(TransitionDirectionHorizontal horizontal, TransitionDirectionVertical vertical, bool randomNextAd)
		{
			float dx = 0.0f;
			float dy = 0.0f;

			if (this.material == null)
			{
				return;
			}
			if (currentShader != defaultShader)
			{
				currentShader = defaultShader;
				this.material.shader = currentShader;
			}
			
			//handle direction
			if (horizontal == TransitionDirectionHorizontal.RANDOM && vertical == TransitionDirectionVertical.RANDOM)
			{
				// Only one axis is picked, so a random scroll is never diagonal.
				if (UnityEngine.Random.value < 0.5f)
				{
					vertical = TransitionDirectionVertical.NONE;
				}
				else
				{
					horizontal = TransitionDirectionHorizontal.NONE;
				}
			}
			dx = ScrollSpeed (horizontal);
			dy = ScrollSpeed (vertical);
			// With the calls above, vertical is never RANDOM here. So only SCROLL_LEFT steps
			// forward through the queue and every other direction steps back; random picks ignore
			// this.
			if (vertical != TransitionDirectionVertical.RANDOM && horizontal != TransitionDirectionHorizontal.SCROLL_LEFT)
			{
				scrollDirection = -1;
			}
			else
			{
				scrollDirection = 1;
			}
			// The outgoing slot is refilled with the previous target, which is the shown ad after
			// a finished transition. It is -1 before the first one, so that slot keeps what it
			// holds.
			lastIndex = nextAdIndex;
			nextAdIndex = GetNextAdIndex(randomNextAd);
			textureBuffer ^= 1;
			
			if (lastIndex >= 0)
			{
				this.material.SetTexture(textureNames[textureBuffer ^ 1], adQueue[lastIndex]);
			}
			
			if (nextAdIndex >= 0)
			{
				this.material.SetTexture(textureNames[textureBuffer], adQueue[nextAdIndex]);
			}
			
			this.material.SetFloat(blend, 0);
			this.material.SetFloat(scroll, 0);
			this.material.SetFloat(directionX, dx);
			this.material.SetFloat(directionY, dy);
		}
		
		private void UpdateScrollTransition(float deltaTime)
		{
			if (transitionDuration > 0) 
			{
				transitionNormalizedProgress += deltaTime / transitionDuration;
			} 
			else 
			{
				transitionNormalizedProgress = 1;
			}

			if (transitionNormalizedProgress < 1.0f) 
			{
				// Runs 0 to 1 when the incoming ad is in slot 1, and 1 to 0 when it is in slot 0.
				float scrollValue = Mathf.Lerp(1 - textureBuffer, textureBuffer, transitionNormalizedProgress);
				this.material.SetFloat(scroll, scrollValue);
			} 
			else 
			{
				this.material.SetFloat(scroll, textureBuffer);
				OnFinishTransition();
			}
		}
		
		
		private int RandomSignOne()
		{
			// Random.value lies in [0,1]; exactly 0.5 gives -1.
			return UnityEngine.Random.value > 0.5f ? 1 : -1;
		}
		
		private float ScrollSpeed(TransitionDirectionHorizontal dir)
		{
			switch (dir)
			{
			case TransitionDirectionHorizontal.NONE:
				return 0;
			case TransitionDirectionHorizontal.SCROLL_LEFT:
				// Left and up map to +1, right and down to -1; these become _DirectionX and
				// _DirectionY.
				return 1;
			case TransitionDirectionHorizontal.SCROLL_RIGHT:
				return -1;
			case TransitionDirectionHorizontal.RANDOM:
				return RandomSignOne();
			default:
				return 0;
			}
			
		}
		
		private float ScrollSpeed(TransitionDirectionVertical dir)
		{
			switch (dir)
			{
			case TransitionDirectionVertical.NONE:
				return 0;
				
			case TransitionDirectionVertical.SCROLL_UP:
				return 1;
				
			case TransitionDirectionVertical.SCROLL_DOWN:
				return -1;
				
			case TransitionDirectionVertical.RANDOM:
				return RandomSignOne();
			default:
				return 0;
			}
			
		}
		#endregion
		#endregion
	}
	#endregion
}
