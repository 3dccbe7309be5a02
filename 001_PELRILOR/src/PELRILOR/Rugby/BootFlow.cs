/*
 * Runs the boot sequence as a state machine polled from Update: language settings, fonts, audio,
 * then the front-end prefab. After that it either loads the title scene, or builds global manager
 * objects and waits for the splash screens before destroying itself. Every state change goes
 * through ResetState, which restarts a 0.1-second delay, and Update acts only once that delay has
 * passed. States that start an asynchronous load re-enter themselves, so later passes only poll
 * for completion.
 */
namespace PELRILOR.Rugby
{
	using PELRILOR.Rugby.Menu;
	
	using UnityEngine;

	public class BootFlow : MonoBehaviour
	{
		public enum LoadingState 
		{
			Language,
			Font,
			Audio,
			Frontend,
			ManagerCreate,
			ManagerActivate,
			Scene,
			Destroy,
			Done,
		}
		
		const float languageWaitTime = 0.1f;
		const float fontWaitTime = 0.1f;
		const float audioWaitTime = 0.1f;
		const float feWaitTime = 0.1f;
		const float managerCreateWaitTime = 0.1f;
		const float managerActivateWaitTime = 0.1f;
		const float nextSceneWaitTime = 0.1f;
		const string titleName = "Title";
		
		public GameObject MainCamera;
		public bool AdvanceToTitle = true;
		
		float timer;
		float waitTime;

		ResourceRequest audioRequest;
		ResourceRequest feRequest;

		GameObject managerObject;
		GameObject widgetOverlayObject;
		
		
		LoadingState loadingState;
		
		[SerializeField]
		UILabel loadingLabel;
		
		void Awake()
		{
		}
		
		// Use this for initialization
		void Start()
		{
			// Language loading is skipped only when settings are loaded and Setup has already run;
			// otherwise the Language state finishes the job.
			bool isLanguageLoaded = (Language.WasSetupCalled() && Language.AreSettingsLoaded());
			if (!isLanguageLoaded)
			{
				// Must be async since this call accesses android OBB for file streaming
				Language.LoadSettingsAsync();
				ResetState(LoadingState.Language);
			}
			else
			{
				ResetState(LoadingState.Font);
			}
		}
		
		void OnDestroy () {
			MainCamera = null;
			audioRequest = null;
			feRequest = null;
			managerObject = null;
			widgetOverlayObject = null;			
		}
		
		/// <summary>
		/// Whatever the state, the timer restarts and the wait is 0.1 seconds; at 60 fps, with
		/// deltaTime near 0.0167, Update acts again after about six or seven frames.
		/// </summary>
		void ResetState(LoadingState newLoadingState)
		{
			loadingState = newLoadingState;
			
			switch (loadingState)
			{
			case LoadingState.Language:
				break;
			case LoadingState.Font: 
				break;
			case LoadingState.Audio:
				break;
			case LoadingState.Frontend:
				break;
			case LoadingState.ManagerCreate:
				break;
			case LoadingState.ManagerActivate:
				break;
			case LoadingState.Scene:
				break;
			case LoadingState.Destroy:
				break;
			default:
				break;
			}
			
			timer = 0;

			waitTime = 0.1f;
		}
		
		bool TimerExpired()
		{
			if (timer > waitTime) 
			{
				return true;
			}
			return false;
		}
		
		void CreateGlobalManager()
		{
			managerObject = new GameObject("_ManagersGlobal_Boot");
			
			// Both objects are kept across scene loads so they outlive the boot scene.
			DontDestroyOnLoad(managerObject);
			
			// Disable to prevent Awake and Start on managers from being called
			managerObject.SetActive(false);
			
			// GameArea is assigned while the object is inactive, so it is already in place before
			// any Awake or Start on the component runs at activation.
			ManagerInitializer initializer = managerObject.AddComponent<ManagerInitializer>();
			initializer.GameArea = ManagerInitializer.Area.Global;

			
			widgetOverlayObject = new GameObject("_WidgetOverlayStack_Boot");
			DontDestroyOnLoad(widgetOverlayObject);
			widgetOverlayObject.SetActive(false);
					
			// add the overlay
			widgetOverlayObject.AddComponent<WidgetOverlayStack>();
		}
		
		void ActivateGlobalManager()
		{
			if (managerObject != null)
			{
				managerObject.SetActive(true);
			}
			
			if (widgetOverlayObject != null)
			{
				widgetOverlayObject.SetActive(true);
			}
		}
		
		// Update is called once per frame
		void Update()
		{
			timer += Time.deltaTime;
			
			if (TimerExpired() == false) 
				return;

			switch (loadingState)
			{
			case LoadingState.Language: 
				// Polls until the load started in Start completes, then calls Setup if it has not
				// run, before moving on to fonts.
				if (Language.AreSettingsLoaded())
				{
					if (!Language.WasSetupCalled())
					{
						Language.Setup();
					}
					ResetState(LoadingState.Font);
				}
				break;
			
			case LoadingState.Font:
				// On the first pass this creates the manager and starts its asynchronous font load
				// as a coroutine on this component, then waits for IsLoaded.
				if (FontManager.DoesInstanceExist() == false)
				{
					FontManager.CreateInstance();
					StartCoroutine(FontManager.GetInstance().InitAsync());
					ResetState(LoadingState.Font);
				}
				if (FontManager.GetInstance().IsLoaded() == true)
				{
					// The loading label is shown only once fonts exist, with text looked up
					// through the language settings loaded earlier.
					loadingLabel.gameObject.SetActive(true);
					loadingLabel.text = LocalizedTextObject.GetLocalizedText("STR_LOADING");
					ResetState(LoadingState.Audio);
				}
				break;
			
			case LoadingState.Audio:
				{
					// The first pass starts the audio request; later passes wait until it is done,
					// then hand the loaded GameObject to AudioController, set 5.1 speaker mode and
					// enable the controller.
					if (audioRequest == null)
					{
						audioRequest = AudioController.InitializeAsync();
						ResetState(LoadingState.Audio);
					}
					else if (audioRequest != null && audioRequest.isDone)
					{
						AudioController.SetInstance((GameObject)audioRequest.asset);
						AudioSettings.speakerMode = AudioSpeakerMode.Mode5point1;
						AudioController.Instance.enabled = true;
						audioRequest = null;
						
						ResetState(LoadingState.Frontend);
					}
				}
				break;
			case LoadingState.Frontend:
				{
					if (feRequest == null)
					{
						GenericPopUpViewController.LoadGenericPopupPrefab();
	
						// The state advances only when this request is done and
						// GetPrefabFromLoader tests true.
						feRequest = Resources.LoadAsync(ManagerInitializer.StaticPrefabPath, typeof(UnityEngine.Object));
						
						ResetState(LoadingState.Frontend);
					}
					else if (feRequest.isDone && GenericPopUpViewController.GetPrefabFromLoader() )
					{
						ManagerInitializer.StaticPrefab = feRequest.asset;
						feRequest = null;
						
						// With AdvanceToTitle the manager objects are not built here and the flow
						// goes straight to loading the title scene.
						if (AdvanceToTitle)
						{
							ResetState(LoadingState.Scene);
						}
						else
						{
							ResetState(LoadingState.ManagerCreate);
						}
						
					}
				}
				break;
				
			case LoadingState.ManagerCreate:
				CreateGlobalManager();
				ResetState(LoadingState.ManagerActivate);
				break;
			case LoadingState.ManagerActivate:
				ActivateGlobalManager();
				ResetState(LoadingState.Scene);
				break;
				
			case LoadingState.Scene:
				// Done is set before the level load starts, so later Updates fall into the default
				// case and only keep resetting to Done.
				if (AdvanceToTitle)
				{
					ResetState(LoadingState.Done);
					Application.LoadLevelAsync(titleName);
				}
				else
				{
					ResetState(LoadingState.Destroy);
					ManagerInitializer.enteredTitleScene = true;
				}
				break;

			case LoadingState.Destroy:
				// Waits until ManagerInitializer reports the splash screens were entered, then
				// removes the boot camera and this whole boot object.
				if (ManagerInitializer.enteredSplashScreens)
				{
					ResetState(LoadingState.Done);
			
					if (MainCamera != null)
					{
						Destroy(MainCamera.gameObject);
						MainCamera = null;
					}
					
					Destroy(this.gameObject);
				}
				break;				
			default:
				ResetState(LoadingState.Done);
				break;
			}
		}
	}
}
