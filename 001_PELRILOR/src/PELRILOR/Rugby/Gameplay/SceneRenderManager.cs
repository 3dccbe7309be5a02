/*
 * Keeps one scene-wide manager that tracks the stadium's render cameras, light groups, GUI lights
 * and shadow projectors in fixed-size slot arrays, and creates or removes optional effect objects
 * (shadow rigs, field degradation, rain, steam and breath particles, boundary blur, flags) to
 * match the current graphics settings. Registration methods hand out slot indices that callers
 * later pass back to remove themselves. When environment settings are set, or GraphicsSettings
 * reports dirty settings, the same chain of setup methods runs in a fixed order. Prefabs loaded
 * asynchronously are polled in Update, and each completed load re-runs the setup method that
 * requested it, so the object is created on that later pass. Effect objects are parented to this
 * manager's transform, and their prefabs stay cached in fields until the manager is destroyed.
 */
using UnityEngine;
using System;



namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Only the instance set by the most recent Start is reachable through the static accessors.
    /// Start must have run before any Add, Remove, Clear or setup method is called, because the
    /// slot arrays are allocated there.
    /// </summary>
    public class SceneRenderManager : MonoBehaviour
    {
        /// <summary>
        /// Slot counts for the registration arrays allocated in Start. An Add method that finds no
        /// free slot returns a value at or above its array length, and the matching Remove method
        /// ignores such a value.
        /// </summary>
        public  const   int     MaxSceneRenderLights        = 8;
        public  const   int     MaxSceneGUILights           = 8;
        public  const   int     MaxSceneCameras             = 16;
        public  const   int     MaxSceneShadows             = 4;
        /// <summary>
        /// Marks "no id". StadiumId starts at this value, and any negative StadiumId keeps rain and
        /// stadium flags from being created.
        /// </summary>
        public  const   int     InvalidId                   = -1;
        
        /// <summary>
        /// Seconds of accumulated frame time that Update waits for some pending load to finish.
        /// Once this is exceeded with nothing completing, the pending count is forced to zero, so
        /// Loading reports false.
        /// </summary>
        public  const   float   MaxLoadTime                 = 120.0f;   // Max amount of time to attempt
        
        /// <summary>
        /// Assigned in Start and cleared in OnDestroy. The static helpers return false while it is
        /// null.
        /// </summary>
        private static SceneRenderManager instance          = null;
        
        /// <summary>
        /// Only Raining changes behaviour here: SetupParticlesForSettings creates rain particles
        /// for it. Max equals the number of states listed above it.
        /// </summary>
        public enum             SceneWeatherState : int
        {
            Clear   = 0,
            Raining = 1,
            Max     = 2
        }
        // **** MUST BE SET IN THE EDITOR FOR EACH STADIUM ****
        public              int                 StadiumId                   = InvalidId;
        /// <summary>
        /// Folder name used to build the stadium flags resource path. When it is empty, a fixed
        /// default stadium folder is used instead.
        /// </summary>
        public              string              StadiumSceneName            = string.Empty;
        /// <summary>
        /// Compared against Raining when SetupParticlesForSettings decides whether rain particles
        /// should exist.
        /// </summary>
        public              SceneWeatherState   Weather;
        // Default shadows with this material, don't override unless we need custom settings
        public              Material[]          ShadowMaterials;
        
        /// <summary>
        /// Looked up on every access, so it always follows the current game. It yields null when
        /// RugbyGame.GetInstance() does not test true, and callers check for that before reaching
        /// teams or the ball.
        /// </summary>
        private             Referee             gameReferee                 { get { return (RugbyGame.GetInstance() == true) ? RugbyGame.GetInstance().Referee : null; } }
        
        /// <summary>
        /// Count of outstanding Resources.LoadAsync requests. A setup method raises it when it
        /// starts a request, Update lowers it when the request completes, and the Loading property
        /// reads it.
        /// </summary>
        private             int                 asyncInProgress             = 0;
        /// <summary>
        /// Starts true. IsForcingOffShadowsPerLight reads it, and the last step of
        /// SetupShadowsForSettings updates it.
        /// </summary>
        private             bool                usingUnityShadow            = true;
        /// <summary>
        /// Starts true so the first CameraPostRender turns the GUI lights on. CameraPreRender sets
        /// it so the matching post-render call restores the lights even if deferred rendering is
        /// switched off in between.
        /// </summary>
        private             bool                changedGuiLights            = true;
        /// <summary>
        /// Frame time accumulated since the last async load finished. Update compares it with
        /// MaxLoadTime.
        /// </summary>
        private             float               loadTime                    = 0.0f;
        
        /// <summary>
        /// A non-null request means that load is in flight. The setup methods check it so they
        /// never start a second request for the same prefab, and Update sets it back to null once
        /// the asset arrives.
        /// </summary>
        private             ResourceRequest     projectedShadowPrefabAsync  = null;
        private             ResourceRequest     directionalShadowPrefabAsync= null;
        private             ResourceRequest     blobShadowPrefabAsync       = null;
        private             ResourceRequest     rainParticlesPrefabAsync    = null;
        private             ResourceRequest     boundaryBlurPrefabAsync     = null;
        private             ResourceRequest     flagsPrefabAsync            = null;
        
        // Only instantiate one shadow for now, switch prefabs as needed
        private             GameObject          projectedShadowPrefab       = null;
        private             GameObject          directionalShadowPrefab     = null;
        private             GameObject          blobShadowPrefab            = null;
        
        /// <summary>
        /// The degradation, scrum steam, breath and player steam prefabs are loaded synchronously
        /// with Resources.Load, unlike the shadow, rain, blur and flags prefabs, which go through
        /// the async requests above. Once a prefab is cached, later passes instantiate it without
        /// loading it again.
        /// </summary>
        private             GameObject          degradationPrefab           = null;
        private             GameObject          scrumSteamPrefab            = null;
        private             GameObject          playerBreathPrefab          = null;
        private             GameObject          playerSteamPrefab           = null;
        private             GameObject          rainParticlesPrefab         = null;
        private             GameObject          boundaryBlurPrefab          = null;
        private             GameObject          flagsPrefab                 = null;
        
        /// <summary>
        /// Live instances created from the prefabs and parented to this manager. A null field means
        /// the effect is not in the scene, and the setup methods use that to decide between
        /// creating and destroying.
        /// </summary>
        private             GameObject          projectedShadow             = null;
        private             GameObject          directionalShadow           = null;
        private             GameObject          blobShadow                  = null;
        private             GameObject          playerShadow                = null;
        private             GameObject          degradation                 = null;
        private             GameObject          scrumSteam                  = null;
        private             GameObject          rainParticles               = null;
        private             GameObject          boundaryBlur                = null;
        private             GameObject          flagsObject                 = null;
        
        /// <summary>
        /// Records the state last passed to SetPlayerShadowModelsActive, so the setup pass only
        /// calls it when the wanted state differs.
        /// </summary>
        private             bool                usingPlayerShadowModel      = false;
        /// <summary>
        /// These start at -1, so the first pass that creates the object records a real level. A
        /// later change of level forces the matching object to be destroyed and rebuilt.
        /// </summary>
        private             int                 previousDegradationQuality  = -1;
        private             int                 previousPostProcessingQuality = -1;
        /// <summary>
        /// Latches true the first time players are processed while particles are enabled. Later
        /// passes therefore still visit players to remove their systems after particles are
        /// switched off.
        /// </summary>
        private             bool                particlesExist              = false;
        
        /// <summary>
        /// Settings applied by SetEnvironmentRenderSettings. The shadow and flags logic read its
        /// shadow preference and flag option, and fall back to defaults when it is null.
        /// </summary>
        private             SceneRenderSettings environmentRenderSettings   = null;
        
        /// <summary>
        /// Fixed-size slot arrays allocated in Start. A slot's index is the reference id handed
        /// back to the registering object, and null marks a free slot. shadowSources and
        /// shadowProjectors are paired by index.
        /// </summary>
        private             SceneRenderCamera[] sceneCameras                = null;
        private             SceneRenderLights[] sceneRenderLights           = null;
        private             SceneGUILight[]     sceneGUILights              = null;
        private             ShadowSource[]      shadowSources               = null;
        private             ShadowProjector[]   shadowProjectors            = null;
        
        /// <summary>
        /// True while any async prefab load is still counted as pending. It stays true until Update
        /// resolves each request, or until the MaxLoadTime timeout clears the count.
        /// </summary>
        public bool Loading
        {
            get
            {
                return (asyncInProgress > 0);
            }
        }
        
        // Returns an instance of SceneRenderManager
        public static SceneRenderManager GetInstance()
        {
            return instance;
        }
        
        // Returns true if an instance of SceneRenderManager exists.
        public static bool Exists()
        {
            if (instance == null)
            {
                return false;
            }
            
            return true;
        }
        
        // Returns true if we are using performance shadows (i.e. not Unity).
        public static bool IsForcingOffShadowsPerLight()
        {
            if (instance == null)
            {
                return false;
            }
            
            return (instance.usingUnityShadow == false);
        }
        
        /// <summary>
        /// Reports the state last requested through SetPlayerShadowModelsActive, or false when no
        /// manager exists.
        /// </summary>
        public static bool IsPlayerShadowModelVisible()
        {
            if (instance == null)
            {
                return false;
            }
            
            return instance.usingPlayerShadowModel;
        }
        
        /// <summary>
        /// Only empties the slots. Lights that registered earlier keep their old ids, and a later
        /// Remove with such an id empties whatever the slot holds at that time.
        /// </summary>
        public void ClearGUILightList()
        {
             for (int loop = 0 ; loop < sceneGUILights.Length ; ++loop)
             {
                 sceneGUILights[loop] = null;
             }
        }
        
        /// <summary>
        /// Stores the light in the first free slot and returns that index as its reference id. For
        /// example, with slots 0 and 1 taken and slot 2 free, it returns 2. When all 8 slots are
        /// taken it returns MaxSceneGUILights, which RemoveSceneGUILight ignores. Adding the same
        /// light twice gives it two slots.
        /// </summary>
        public int AddSceneGUILight(SceneGUILight guiLight)
        {
            for (int loop = 0 ; loop < sceneGUILights.Length ; ++loop)
            {
                if (sceneGUILights[loop] == null)
                {
                    sceneGUILights[loop] = guiLight;
                    
                    return loop;
                }
             }
             
             // Error: No free spots in list
             return MaxSceneGUILights;
        }
        
        /// <summary>
        /// Ids outside the array, including InvalidId, are ignored. A valid id clears the slot
        /// whether or not it was occupied.
        /// </summary>
        public void RemoveSceneGUILight(int referenceId)
        {
             // Verify the id is valid and we have an entry at the spot
             if ((referenceId >= 0) && (referenceId < sceneGUILights.Length))
             {
                sceneGUILights[referenceId] = null;
             }
        }
            
        /// <summary>
        /// Uses the same slot rules as the GUI light list. Ids already held by the cleared light
        /// groups are not reset.
        /// </summary>
        public void ClearRenderLightList()
        {
             for (int loop = 0 ; loop < sceneRenderLights.Length ; ++loop)
             {
                 sceneRenderLights[loop] = null;
             }
        }
        
        /// <summary>
        /// Follows the same first-free-slot rule as AddSceneGUILight. The returned index is the id
        /// for RemoveSceneRenderLight, and a full list returns MaxSceneRenderLights.
        /// </summary>
        public int AddSceneRenderLight(SceneRenderLights lightCollection)
        {
            for (int loop = 0 ; loop < sceneRenderLights.Length ; ++loop)
            {
                if (sceneRenderLights[loop] == null)
                {
                    sceneRenderLights[loop] = lightCollection;
                    
                    return loop;
                }
             }
             
             // Error: No free spots in list
             return MaxSceneRenderLights;
        }
        
        public void RemoveSceneRenderLight(int referenceId)
        {
             // Verify the id is valid and we have an entry at the spot
             if ((referenceId >= 0) && (referenceId < sceneRenderLights.Length))
             {
                sceneRenderLights[referenceId] = null;
             }
        }
        
        /// <summary>
        /// Start calls this before any camera registers. It does not reset the ids that cameras
        /// already hold.
        /// </summary>
        public void ClearCameraList()
        {
             for (int listLoop = 0 ; listLoop < sceneCameras.Length ; ++listLoop)
             {
                 sceneCameras[listLoop] = null;
             }
        }
        
        /// <summary>
        /// Asks every SceneRenderCamera found in the loaded scene to register itself.
        /// FindObjectsOfType only returns active objects, so cameras on inactive objects are left
        /// out.
        /// </summary>
        public void UpdateCameraList()
        {
            SceneRenderCamera[]    uberCameras = FindObjectsOfType(typeof(SceneRenderCamera)) as SceneRenderCamera[];
             
            for (int loopUber = 0 ; loopUber < uberCameras.Length ; loopUber++)
            {
                if (uberCameras[loopUber] != null)
                {
                    uberCameras[loopUber].AddCameraToManager();
                }
            }
        }
        
        /// <summary>
        /// The first free slot of the 16 becomes the camera's id. SetupCamerasForSettings later
        /// visits every filled slot.
        /// </summary>
        public int AddCamera(SceneRenderCamera newCamera)
        {
            for (int loop = 0 ; loop < sceneCameras.Length ; ++loop)
            {
                if (sceneCameras[loop] == null)
                {
                    sceneCameras[loop] = newCamera;
                    
                    return loop;
                }
             }
             
             // Error: No free spots in list
             return MaxSceneCameras;
        }
        
        public void RemoveCamera(int referenceId)
        {
             // Verify the id is valid and we have an entry at the spot
             if ((referenceId >= 0) && (referenceId < sceneCameras.Length))
             {
                sceneCameras[referenceId] = null;
             }
        }
        
        /// <summary>
        /// After storing the projector, it calls UpdateShadowSource with the same index. The
        /// projector is therefore configured at once from the ShadowSource in the matching slot, or
        /// from defaults when that slot is empty.
        /// </summary>
        public int AddShadowProjector(ShadowProjector shadow)
        {
            for (int loop = 0 ; loop < shadowProjectors.Length ; ++loop)
            {
                if (shadowProjectors[loop] == null)
                {
                    shadowProjectors[loop] = shadow;
                    
                    UpdateShadowSource(loop);
                    
                    return loop;
                }
             }
             
             // Error: No free spots in list
             return MaxSceneCameras;
        }
        
        public void RemoveShadowProjector(int referenceId)
        {
             // Verify the id is valid and we have an entry at the spot
             if ((referenceId >= 0) && (referenceId < shadowProjectors.Length))
             {
                shadowProjectors[referenceId] = null;
             }
        }
        
        // This is used either when placing a new stadium, or ending a scene
        // When we end a scene, the reference id is a static value, and when
        // the next scene grabs the same slot, it rips out the wrong projector
        // element by using its static id.  We can either update this function
        // to correct that behavior, and then rework the referenceID calls, or
        // just rip out the shadow and have it get re-added if needed.  Since
        // this should only happen per scene load, and then the static ids are
        // reset for us, this shouldn't cost too much.
        public void RemoveAllProjectors()
        {
            // Each projector is told to reset its reference id before its slot is emptied,
            // matching the per-scene reset that the comment above relies on.
            for (int listLoop = 0 ; listLoop < shadowProjectors.Length ; ++listLoop)
            {
                if (shadowProjectors[listLoop] != null)
                {
                    shadowProjectors[listLoop].ResetReferenceId();
                    
                    shadowProjectors[listLoop] = null;
                }
             }
        }
        
        /// <summary>
        /// Mirrors AddShadowProjector for light sources. Storing a source at index n reconfigures
        /// the projector in slot n, if there is one, so the two may register in either order.
        /// </summary>
        public int AddShadowSource(ShadowSource shadow)
        {
            for (int loop = 0 ; loop < shadowSources.Length ; ++loop)
            {
                if (shadowSources[loop] == null)
                {
                    shadowSources[loop] = shadow;
                    
                    UpdateShadowSource(loop);
                    
                    return loop;
                }
             }
             
             // Error: No free spots in list
             return MaxSceneCameras;
        }
        
        public void RemoveShadowSource(int referenceId)
        {
             // Verify the id is valid and we have an entry at the spot
             if ((referenceId >= 0) && (referenceId < shadowSources.Length))
             {
                shadowSources[referenceId] = null;
             }
        }
        
        /// <summary>
        /// Under deferred rendering the GUI lights are switched off for the camera's render and
        /// flagged for restoration. Forward rendering leaves them untouched here.
        /// </summary>
        public void CameraPreRender()
        {
            if (GraphicsSettings.UseDeferredRendering() == true)
            {
                changedGuiLights = true;
                
                TurnOffGuiLights();
            }
        }
        
        /// <summary>
        /// Restores the GUI lights when deferred rendering is on or a pre-render call left them
        /// off. Clearing the flag means that under forward rendering they are switched on only
        /// once, not on every frame.
        /// </summary>
        public void CameraPostRender()
        {
            if ((GraphicsSettings.UseDeferredRendering() == true) ||
                (changedGuiLights == true))
            {
                changedGuiLights = false;
                
                TurnOnGuiLights();
            }
        }
        
        /// <summary>
        /// A null argument still runs every setup step, and those steps then use their defaults for
        /// the missing environment settings.
        /// </summary>
        public void SetEnvironmentRenderSettings(SceneRenderSettings renderSettings)
        {
            environmentRenderSettings = renderSettings;
            
            if (environmentRenderSettings != null)
            {
                // RecordPrevious must come before ApplyToScene so that
                // ClearEnvironmentRenderSettings can restore the values the scene had before.
                environmentRenderSettings.RecordPrevious();
                
                environmentRenderSettings.ApplyToScene();
            }
            
            // Cameras are gathered before SetupCamerasForSettings runs, so cameras found now also
            // receive the settings.
            UpdateCameraList();
            
            // Setup the defaults based on current settings
            SetupAcquire();
            
            SetupShadowsForSettings();
            
            SetupCamerasForSettings();
            
            SetupSceneRenderLightsForSettings();
            
            SetupDegradationForSettings();
            
            SetupParticlesForSettings();
            
            SetupStadiumPostProcessingForSettings();
            
            SetupStadiumExtraAssetsForSettings();
        }
        
        /// <summary>
        /// Flags require four things: the graphics option, a valid StadiumId, current environment
        /// settings, and their StadiumHasFlags. The first call only starts the async load and
        /// returns. Update calls this method again when the prefab arrives, and that pass
        /// instantiates it. The prefab stays cached, so a later change to StadiumSceneName does not
        /// load different flags.
        /// </summary>
        public void SetupStadiumExtraAssetsForSettings()
        {
            bool createFromPrefab = GraphicsSettings.AreStadiumFlagsEnabled() && (StadiumId >= 0) && (environmentRenderSettings != null) && environmentRenderSettings.StadiumHasFlags;

            if (createFromPrefab)
            {
                if (flagsPrefab == null)
                {
                    if (flagsPrefabAsync == null)
                    {
                        asyncInProgress ++;

                        // An empty scene name falls back to a fixed stadium folder. Otherwise the
                        // path is built as Artwork/Effects/Flags/Stadiums/<name>/StadiumFlags.
                        if (StadiumSceneName == string.Empty)
                        {
                                flagsPrefabAsync = Resources.LoadAsync(string.Format("Artwork/Effects/Flags/Stadiums/Stadium02Sunny/StadiumFlags"), typeof(GameObject));
                        }
                        else
                        {
                                flagsPrefabAsync = Resources.LoadAsync("Artwork/Effects/Flags/Stadiums/" + StadiumSceneName + "/StadiumFlags", typeof(GameObject));
                        }
                    }
                }
                else
                {
                    if ((flagsPrefab != null) && (flagsObject == null))
                    {
                        flagsObject = Instantiate(flagsPrefab) as GameObject;
                        
                        flagsObject.transform.parent = transform;
                    }
                }
            }
            else        // Remove it
            {
                // Only the instance is destroyed. The cached prefab is kept, so turning flags back
                // on does not reload it.
                if (flagsObject != null)
                {
                    Destroy(flagsObject);
                    
                    flagsObject = null;
                }
            }
        }
        
        /// <summary>
        /// Restores the scene values recorded in SetEnvironmentRenderSettings. Effect objects
        /// created for those settings stay in place until the next setup pass.
        /// </summary>
        public void ClearEnvironmentRenderSettings()
        {
            if (environmentRenderSettings != null)
            {
                environmentRenderSettings.RestorePrevious();
            }
            
            environmentRenderSettings = null;
        }
        
        /// <summary>
        /// Refreshes the material properties of the existing field degradation object and re-runs
        /// the particle setup, so a change of Weather adds or removes rain. Shadows, blur and flags
        /// are not rebuilt here.
        /// </summary>
        public void OnEnvironmentChange()
        {
            if (degradation != null)
            {
                // This local holds the FieldDegradation component and hides the static instance
                // field inside this block.
                FieldDegradation instance = degradation.GetComponent<FieldDegradation>();
                if (instance != null)
                {
                    instance.UpdateMaterialProperties();
                }
            }
            
            SetupParticlesForSettings();
        }
        
        // Called when the script is first loaded
        void Awake()
        {
            // Awake runs before Start, so a GraphicsSettings component is added here when settings
            // report as uninitialized, before Start and the setup methods query them.
            if (GraphicsSettings.AreSettingsInitialized() == false)
            {
                gameObject.AddComponent<GraphicsSettings>();
            }
        }
        
        // Use this for initialization
        void Start ()
        {
            if (SceneRenderManager.instance != null)
            {
            }
            
            // Set this instance up as active
            SceneRenderManager.instance = this;
            
            // The slot arrays are created here rather than in field initializers, so every Add,
            // Remove, Clear and setup method depends on Start having run. A second manager's Start
            // replaces the static instance with itself.
            sceneCameras        = new SceneRenderCamera[MaxSceneCameras];
            sceneRenderLights   = new SceneRenderLights[MaxSceneRenderLights];
            sceneGUILights      = new SceneGUILight[MaxSceneGUILights];
            
            shadowSources       = new ShadowSource[MaxSceneShadows];
            shadowProjectors    = new ShadowProjector[MaxSceneShadows];
            
            // Want to clear out the list
            ClearCameraList();
            // Newly created arrays are already all null, so these calls only make the empty
            // starting state explicit.
            ClearRenderLightList();
            ClearGUILightList();
            
            // AO Disabled due to iPhone performance
            if (GraphicsSettings.UseSimpleLightmaps() == true)
            {
                // When simple lightmaps are in use, the lightmap mode is switched to
                // NonDirectional for the whole scene.
                LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
            }
        }
        
        void OnDestroy()
        {
            // Clearing the static instance makes Exists and the static helpers report false
            // afterwards. The rest of this method drops every reference the manager holds.
            instance                    = null;
            
    
            environmentRenderSettings   = null;
            
            sceneCameras                = null;
            sceneRenderLights           = null;
            sceneGUILights              = null;
            
            shadowSources               = null;
            shadowProjectors            = null;
            
            projectedShadow             = null;
            directionalShadow           = null;
            blobShadow                  = null;
            playerShadow                = null;
            degradation                 = null;
            scrumSteam                  = null;
            rainParticles               = null;
            boundaryBlur                = null;
            flagsObject                 = null;
    
            projectedShadowPrefab       = null;
            directionalShadowPrefab     = null;
            blobShadowPrefab            = null;
            degradationPrefab           = null;
            scrumSteamPrefab            = null;
            playerBreathPrefab          = null;
            playerSteamPrefab           = null;
            rainParticlesPrefab         = null;
            boundaryBlurPrefab          = null;
            flagsPrefab                 = null;
        }
        
        // Update is called once per frame
        void Update ()
        {
            // A dirty-settings frame re-runs the same setup chain as SetEnvironmentRenderSettings.
            // Previous values are not recorded again and the camera list is not refreshed.
            if (GraphicsSettings.AreSettingsDirty() == true)
            {
                if (environmentRenderSettings != null)
                {
                    environmentRenderSettings.ApplyToScene();
                }
                
                // Setup the defaults based on current settings
                SetupAcquire();
        
                SetupShadowsForSettings();
                
                SetupCamerasForSettings();
                
                SetupSceneRenderLightsForSettings();
                
                SetupDegradationForSettings();
                
                SetupParticlesForSettings();
                
                SetupStadiumPostProcessingForSettings();
                
                SetupStadiumExtraAssetsForSettings();
            }

            // Check to see if we should do some async loading
            if (asyncInProgress > 0)
            {
                // Snapshot used below to tell whether any load finished this frame.
                int beginningInProgress = asyncInProgress;
                
                // Assume super slow load time
                loadTime                += Time.deltaTime;
                
                // Each finished request hands over its asset, frees its request field, lowers the
                // count, and re-runs the setup method that asked for it. That second call finds
                // the prefab cached and instantiates it. Several loads can finish in the same
                // frame, and each one is handled.
                if ((projectedShadowPrefabAsync != null) && projectedShadowPrefabAsync.isDone)
                {
                    projectedShadowPrefab       = projectedShadowPrefabAsync.asset as GameObject;
                    projectedShadowPrefabAsync  = null;
                    
                    asyncInProgress --;
                    
                    SetupShadowsForSettings();
                }
                
                // Each shadow completion re-runs the whole shadow setup, which then continues past
                // the rig that had been waiting and applies the remaining steps.
                if ((directionalShadowPrefabAsync != null) && directionalShadowPrefabAsync.isDone)
                {
                    directionalShadowPrefab         = directionalShadowPrefabAsync.asset as GameObject;
                    directionalShadowPrefabAsync   = null;
                    
                    asyncInProgress --;
                    
                    SetupShadowsForSettings();
                }
                
                if ((blobShadowPrefabAsync != null) && blobShadowPrefabAsync.isDone)
                {
                    blobShadowPrefab         = blobShadowPrefabAsync.asset as GameObject;
                    blobShadowPrefabAsync    = null;
                    
                    asyncInProgress --;
                    
                    SetupShadowsForSettings();
                }
                
                // Rain completion re-runs the whole particle setup, which also performs the
                // breath, steam and player steps that the earlier return skipped.
                if ((rainParticlesPrefabAsync != null) && rainParticlesPrefabAsync.isDone)
                {
                    rainParticlesPrefab         = rainParticlesPrefabAsync.asset as GameObject;
                    rainParticlesPrefabAsync    = null;
                    
                    asyncInProgress --;
                    
                    SetupParticlesForSettings();
                }
                
                // Blur completion re-runs the post-processing setup, which instantiates the blur
                // and records the quality level.
                if ((boundaryBlurPrefabAsync != null) && boundaryBlurPrefabAsync.isDone)
                {
                    boundaryBlurPrefab          = boundaryBlurPrefabAsync.asset as GameObject;
                    boundaryBlurPrefabAsync     = null;
                    
                    asyncInProgress --;
                    
                    SetupStadiumPostProcessingForSettings();
                }
                
                // Flags completion re-runs the extra-assets setup, which instantiates the flags if
                // the conditions still hold.
                if ((flagsPrefabAsync != null) && flagsPrefabAsync.isDone)
                {
                    flagsPrefab             = flagsPrefabAsync.asset as GameObject;
                    flagsPrefabAsync        = null;
                    
                    asyncInProgress --;
                    
                    SetupStadiumExtraAssetsForSettings();
                }
                
                // Any completed load resets the stall timer. For example, with two loads pending,
                // one finishing at 30 s resets loadTime to 0, and the other then has a further 120
                // s before the count is forced to 0.
                if (beginningInProgress != asyncInProgress)
                {	// we finished something, so reset the load time
    	            loadTime = 0.0f;
                }
                else if (loadTime > MaxLoadTime)
                {	// we've waited to long, so this load won't complete
                    asyncInProgress = 0;
                }
            }
        }
        
        private void SetupAcquire()
        {
        }
        
        /// <summary>
        /// Switches the shadow model on every filled player slot of both teams, and on the ball.
        /// With no referee it returns before changing usingPlayerShadowModel, so the next settings
        /// pass tries again.
        /// </summary>
        private void SetPlayerShadowModelsActive(bool active)
        {
            Team    home    = null;
            Team    away    = null;
            
            Player  checkPlayer = null;
            
            if (gameReferee == null)
            {
                return;
            }
            
            usingPlayerShadowModel = active;
            
            home = gameReferee.HomeTeam;
            // Player arrays may contain null entries for unfilled positions, and those are
            // skipped.
            for (int loop = 0 ; loop < home.Players.Length ; loop ++)
            {
                checkPlayer = home.Players[loop];
                
                if (checkPlayer != null)
                {
                    checkPlayer.SetShadowModelActive(active);
                }
            }
            
            away = gameReferee.AwayTeam;
            for (int loop = 0 ; loop < away.Players.Length ; loop ++)
            {
                checkPlayer = away.Players[loop];
                
                if (checkPlayer != null)
                {
                    checkPlayer.SetShadowModelActive(active);
                }
            }
            
            // The ball is given the same state as the players.
            gameReferee.Ball.SetShadowModelActive(active);
        }
        
        /// <summary>
        /// Chooses at most one of the blob, directional and projected shadow rigs, plus the Unity
        /// flag. The choice depends on the quality level and, for the Default and
        /// UnityAsDirectional levels, on the scene's forward shadow preference. For example,
        /// DefaultHigh with Additive4x selects projected, with Additive1x directional, and with
        /// Blob blob; any other preference clears shouldUseUnity. With no environment settings,
        /// those levels select no rig.
        /// </summary>
        private void SetupShadowsForSettings()
        {
            GraphicsSettings.ShadowQualityLevel shadowMode      = GraphicsSettings.GetShadowQuality();
            bool                                shouldUseUnity  = true;
            bool                                shouldUseBlob   = false;
            bool                                shouldUseProject= false;
            bool                                shouldUseDirect = false;
            
            // Script level detail
            if (shadowMode == GraphicsSettings.ShadowQualityLevel.DefaultLow)
            {
                // The low level never uses the heavier rigs: both additive preferences fall back
                // to blob shadows.
                if (environmentRenderSettings != null)
                {
                    if ((environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive1x) || 
                        (environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive4x) ||
                        environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Blob)
                    {
                        shouldUseBlob   = true;
                    }
                    else
                    {
                        shouldUseUnity  = false;
                    }
                }
            }
            
            // Auto, default settings
            else if (shadowMode == GraphicsSettings.ShadowQualityLevel.DefaultMedium)
            {
                // The medium level maps either additive preference to a single directional shadow.
                if (environmentRenderSettings != null)
                {
                    if ((environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive1x) || 
                        (environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive4x))
                    {
                        shouldUseDirect = true;
                    }
                    else if (environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Blob)
                    {
                        shouldUseBlob   = true;
                    }
                    else
                    {
                        shouldUseUnity  = false;
                    }
                }
            }
            
            // Auto, default settings
            else if (shadowMode == GraphicsSettings.ShadowQualityLevel.DefaultHigh)
            {
                // High is the only Default level that can choose the four-way projected rig.
                if (environmentRenderSettings != null)
                {
                    if ((environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive4x))
                    {
                        shouldUseProject= true;
                    }
                    else if ((environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive1x))
                    {
                        shouldUseDirect = true;
                    }
                    else if (environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Blob)
                    {
                        shouldUseBlob   = true;
                    }
                    else
                    {
                        shouldUseUnity  = false;
                    }
                }
            }
            
            // Auto, but be explicit
            else if (shadowMode == GraphicsSettings.ShadowQualityLevel.UnityAsDirectional)
            {
                // Unlike the Default levels, any preference other than Additive4x or Blob still
                // gets a directional rig here, so shouldUseUnity stays true.
                if (environmentRenderSettings != null)
                {
                    if ((environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Additive4x))
                    {
                        shouldUseProject = true;
                    }
                    else if (environmentRenderSettings.ForwardShadowMode == SceneRenderSettings.ForwardShadowPreference.Blob)
                    {
                        shouldUseBlob   = true;
                    }
                    else
                    {
                        shouldUseDirect  = true;
                    }
                }
            }
            
            // Blob
            else if (shadowMode == GraphicsSettings.ShadowQualityLevel.Blob)
            {
                // The explicit Blob, Directional and Projected levels ignore the scene's
                // preference entirely.
                shouldUseBlob   = true;
            }
            
            // Directional
            else if (shadowMode == GraphicsSettings.ShadowQualityLevel.Directional)
            {
                shouldUseDirect   = true;
            }
            
            // Project
            else if (shadowMode == GraphicsSettings.ShadowQualityLevel.Projected)
            {
                shouldUseProject  = true;
            }
            
            // Explicit State
            else if ((shadowMode == GraphicsSettings.ShadowQualityLevel.Accurate) || (shadowMode == GraphicsSettings.ShadowQualityLevel.ForceUnity))
            {
                // Accurate and ForceUnity select no rig and clear shouldUseUnity, the same result
                // as an unmatched preference under the Default levels.
                shouldUseUnity  = false;
            }
            
            // Each rig is handled in turn. While a needed prefab is still loading, the method
            // returns here, so the later rigs, the player shadow models and the Unity flag wait
            // until Update re-runs this method with the prefab cached. A rig that is no longer
            // wanted is only destroyed once the code reaches its block.
            if ((shouldUseBlob == true) && (blobShadow == null))
            {
                if (blobShadowPrefab == null)
                {
                    if (blobShadowPrefabAsync == null)
                    {
                        asyncInProgress += 1;
                        
                        blobShadowPrefabAsync = Resources.LoadAsync(string.Format("Artwork/Effects/Shadow/ShadowBlobsPrefab"), typeof(GameObject));
                    }
                    
                    // Don't do any removal or other settings until the prefab is loaded
                    return;
                }
                
                if (blobShadowPrefab != null)
                {
                    blobShadow = Instantiate(blobShadowPrefab) as GameObject;
                    
                    blobShadow.transform.parent = transform;
                }
                else
                {
                }
            }
            else if ((shouldUseBlob == false) && (blobShadow != null))
            {
                // A blob rig that is no longer wanted is destroyed, but its prefab stays cached.
                Destroy(blobShadow);
                
                blobShadow = null;
            }
            
            if ((shouldUseDirect == true) && (directionalShadow == null))
            {
                if (directionalShadowPrefab == null)
                {
                    if (directionalShadowPrefabAsync == null)
                    {
                        asyncInProgress += 1;
                        
                        directionalShadowPrefabAsync = Resources.LoadAsync(string.Format("Artwork/Effects/Shadow/ShadowDirection1x"), typeof(GameObject));
                    }
                    
                    // Don't do any removal or other settings until the prefab is loaded
                    return;
                }
                
                if (directionalShadowPrefab != null)
                {
                    // Registered projectors are released before the directional rig is created, so
                    // the projector slots are empty when the new rig appears.
                    RemoveAllProjectors();
                    
                    directionalShadow = Instantiate(directionalShadowPrefab) as GameObject;
                    
                    directionalShadow.transform.parent = transform;
                }
                else
                {
                }
            }
            else if ((shouldUseDirect == false) && (directionalShadow != null))
            {
                Destroy(directionalShadow);
                
                directionalShadow = null;
            }
            
            // The projected rig follows the same load-then-create steps, and it also releases
            // registered projectors before it is instantiated.
            if ((shouldUseProject == true) && (projectedShadow == null))
            {
                if (projectedShadowPrefab == null)
                {
                    if (projectedShadowPrefabAsync == null)
                    {
                        asyncInProgress += 1;
                        
                        projectedShadowPrefabAsync = Resources.LoadAsync(string.Format("Artwork/Effects/Shadow/ShadowProjector4x"), typeof(GameObject));
                    }
                    
                    // Don't do any removal or other settings until the prefab is loaded
                    return;
                }
                
                if (projectedShadowPrefab != null)
                {
                    RemoveAllProjectors();
                    
                    projectedShadow = Instantiate(projectedShadowPrefab) as GameObject;
                    
                    projectedShadow.transform.parent = transform;
                }
                else
                {
                }
            }
            else if ((shouldUseProject == false) && (projectedShadow != null))
            {
                Destroy(projectedShadow);
                
                projectedShadow = null;
            }
            
            // A directional or projected rig turns the per-player shadow models on. Otherwise they
            // are turned off and any playerShadow object is destroyed.
            if ((shouldUseProject == true) || (shouldUseDirect == true))
            {
                if (usingPlayerShadowModel != true)
                {
                    SetPlayerShadowModelsActive(true);
                }
            }
            else if ((shouldUseProject == false) && (shouldUseDirect == false))
            {
                if (playerShadow != null)
                {
                    Destroy(playerShadow);
                    
                    playerShadow = null;
                }
                
                if (usingPlayerShadowModel == true)
                {
                    SetPlayerShadowModelsActive(false);
                }
            }
            
            // Go ahead and set the unity setting last if it changed
            if ((shouldUseUnity == true) && (usingUnityShadow == true))
            {
                // Shadows are per light at this point
                usingUnityShadow = false;
            }
            else if ((shouldUseUnity == false) && (usingUnityShadow == false))
            {
                usingUnityShadow = true;
            }
        }
        
        /// <summary>
        /// Forwards the settings change to every registered camera, skipping empty slots.
        /// </summary>
        private void SetupCamerasForSettings()
        {
            for (int loop = 0 ; loop < sceneCameras.Length ; ++loop)
            {
                if (sceneCameras[loop] != null)
                {
                    sceneCameras[loop].UpdateCameraForSettings();
                }
            }
        }
        
        private void SetupSceneRenderLightsForSettings()
        {
            for (int loop = 0 ; loop < sceneRenderLights.Length ; ++loop)
            {
                if (sceneRenderLights[loop] != null)
                {
                    sceneRenderLights[loop].UpdateForSettings();
                }
            }
        }
        
        /// <summary>
        /// Destroying the object on a quality change and rebuilding it below makes the field object
        /// match the new level. Example: with previous level 1 and new level 2, the object is
        /// destroyed, a fresh one is instantiated, and 2 is recorded. With degradation disabled,
        /// the object is removed and the recorded level is left unchanged.
        /// </summary>
        private void SetupDegradationForSettings()
        {
            bool    degradationEnabled      = GraphicsSettings.IsDegradationEnabled();
            int     degradationQualityLevel = (int)GraphicsSettings.GetFieldDegradationQualityLevel();
            
            if ((degradationEnabled == false) || (degradationQualityLevel != previousDegradationQuality))
            {
                if (degradation != null)
                {
                    Destroy(degradation);
                    
                    degradation = null;
                }
            }
                
            if (degradationEnabled == true)
            {
                if (degradationPrefab == null)
                {
                    degradationPrefab = Resources.Load("Artwork/Effects/Degradation/FieldDegradation") as GameObject;
                }
                
                if ((degradation == null) && (degradationPrefab != null))
                {
                    degradation = Instantiate(degradationPrefab) as GameObject;
                    
                    degradation.transform.parent = transform;
                    
                    previousDegradationQuality = degradationQualityLevel;
                }
                else
                {
                }
            }
            else
            {
            }
        }
        
        /// <summary>
        /// Decides rain, scrum steam, and per-player breath and steam. Breath and steam follow the
        /// debug flags, and only when particles are enabled and DebugFlags exists. Otherwise both
        /// stay false and any existing systems are removed.
        /// </summary>
        private void SetupParticlesForSettings()
        {
            bool    particlesEnabled        = GraphicsSettings.AreParticlesEnabled();
            bool    playerSteam             = false;
            bool    playerBreath            = false;
            
            if ((particlesEnabled == true) && (DebugFlags.GetInstance() != null))
            {
                playerSteam     = DebugFlags.GetInstance().ShowPlayerParticles;
                playerBreath    = DebugFlags.GetInstance().ShowPlayerBreath;
            }
            
            // Rain needs weather enabled, a valid StadiumId and Weather set to Raining. While its
            // prefab loads, the method returns early and skips the breath, steam and player steps
            // until Update calls it again.
            if (GraphicsSettings.IsWeatherEnabled() && (StadiumId >= 0) && (Weather == SceneWeatherState.Raining))
            {
                if (rainParticlesPrefab == null)
                {
                    // Picks the rain variant through the {0:D2} format: the value 2 builds the
                    // path segment Stadium02Rain, and the low-spec value 1 builds Stadium01Rain.
                    int stadiumAddition = 2;    // Rain3
                    
                    if (GraphicsSettings.UseLowSpecWeather() == true)
                    {
                        stadiumAddition = 1;
                    }
                    
                    if (rainParticlesPrefabAsync == null)
                    {
                        asyncInProgress += 1;
                        
                        rainParticlesPrefabAsync = Resources.LoadAsync(string.Format("Artwork/Effects/Rain/Stadiums/Stadium01/Stadium{0:D2}Rain/RainParticles", stadiumAddition), typeof(GameObject));
                    }
                    
                    // Don't do any removal or other settings until the prefab is loaded
                    return;
                }
                
                // The rain instance is created once and stays until the rain conditions no longer
                // hold.
                if ((rainParticlesPrefab != null) && (rainParticles == null))
                {
                    rainParticles = Instantiate(rainParticlesPrefab) as GameObject;
                    
                    rainParticles.transform.parent = transform;
                }
            }
            else                                                                            // Remove it from the scene
            {
                if (rainParticles != null)
                {
                    Destroy(rainParticles);
                    
                    rainParticles = null;
                }
            }
            
            // Load up the breath prefab for future use
            if (playerBreath == true)
            {
                // The breath and steam prefabs load synchronously, and they stay cached even after
                // the options are turned off.
                if (playerBreathPrefab == null)
                {
                    playerBreathPrefab = Resources.Load("Artwork/Effects/Breath/PlayerBreathing") as GameObject;
                }
            }
            
            if (playerSteam == true)
            {
                if (scrumSteamPrefab == null)
                {
                    scrumSteamPrefab   = Resources.Load("Artwork/Effects/Steam/ScrumSteam")   as GameObject;
                }
                
                if (playerSteamPrefab == null)
                {
                    playerSteamPrefab  = Resources.Load("Artwork/Effects/Steam/PlayerSteam")  as GameObject;
                }
            }
            
            // We only allow artists to modify parameters of built in particle systems
            if (playerSteam == true)
            {
                // this is the steam that happens at the scrums (once every couple minutes)
                if (scrumSteam == null)
                {
                    // The scrum steam object is created once and kept for as long as steam stays
                    // on.
                    if (scrumSteamPrefab != null)
                    {
                        scrumSteam = Instantiate(scrumSteamPrefab) as GameObject;
                    
                        scrumSteam.transform.parent = transform;
                    }
                    else
                    {
                    }
                }
            }
            else                                                                            // Remove it from the scene
            {
                if (scrumSteam != null)
                {
                    Destroy(scrumSteam);
                    
                    scrumSteam = null;
                }
            }

            // Player systems are only touched when a game referee exists. The away team is index 0
            // and the home team index 1 in the generated object names, so the away player in slot
            // 3 gets PlayerBreath0_3.
            if (gameReferee != null)
            {
                if (particlesEnabled || particlesExist)                                     // Only update players if there are currently particle systems on them or should be
                {
                    particlesExist = true;
                    
                    for (int teamSide = 0 ; teamSide < 2 ; ++teamSide)
                    {
                        Team    checkTeam = null;
                        
                        if (teamSide == 0)  checkTeam = gameReferee.AwayTeam;
                        else                checkTeam = gameReferee.HomeTeam;
                        
        	            for (int loop = 0 ; loop < checkTeam.Players.Length ; loop++)
        	            {
        		            Player  checkPlayer = checkTeam.Players[loop];
        		
        		            if (checkPlayer == null)
        		            {	// skip unfilled player list positions
        			            continue;
        		            }
        		            
        		            // PlayerParticles slot 0 holds the breath system and slot 1 the steam
        		            // system. Each is created only when its slot is empty, so repeated
        		            // passes do not duplicate them.
        		            int     particleType    = 0;
        		            
        		            // Player Breath
        		            particleType = 0;
        		            if (playerBreath == true)
        		            {
        		                if ((playerBreathPrefab != null) && (checkPlayer.PlayerParticles[particleType] == null))
                                {
                                    // The new object is parented to the manager, not to the
                                    // player. Its only link to the player is EmitterTransform,
                                    // which is set to the head bone below.
                                    GameObject  particlePrefab = Instantiate(playerBreathPrefab) as GameObject;
                                    
                                    particlePrefab.transform.parent = transform;
                                    
                                    particlePrefab.name = "PlayerBreath" + teamSide + "_" + loop;
                                    
                                    PlayerBreath    particles   = particlePrefab.GetComponent(typeof(PlayerBreath)) as PlayerBreath;
                                    
                                    if (particles)
                                    {
                                        // The exact bone may have to change... this produces it at the mouth
                                        particles.EmitterTransform  = checkPlayer.Animator.Animator.GetBoneTransform(HumanBodyBones.Head);
                                        
                                        if (particles.EmitterTransform == null)
                                        {
                                        }
                                    }
                                    
                                    checkPlayer.PlayerParticles[particleType]  = particles;
                                }
                            }
                            else                                                                            // Remove it from the scene
                            {
                                // Turning the option off destroys the whole emitter object and
                                // empties the player's slot.
                                if (checkPlayer.PlayerParticles[particleType] != null)
                                {
                                    Destroy(checkPlayer.PlayerParticles[particleType].gameObject);
                                    
                                    checkPlayer.PlayerParticles[particleType] = null;
                                }
                            }
                            
                            
                            // Player Steam
        		            particleType = 1;
        		            if (playerSteam == true)
        		            {
        		                if ((playerSteamPrefab != null) && (checkPlayer.PlayerParticles[particleType] == null))
                                {
                                    // The steam emitter follows the same pattern as the breath
                                    // emitter, using the chest bone and the name prefix
                                    // PlayerParticles.
                                    GameObject  particlePrefab = Instantiate(playerSteamPrefab) as GameObject;
                                    
                                    particlePrefab.transform.parent = transform;
                                    
                                    particlePrefab.name = "PlayerParticles" + teamSide + "_" + loop;
                                    
                                    PlayerParticle  particles   = particlePrefab.GetComponent(typeof(PlayerParticle)) as PlayerParticle;
                                    
                                    if (particles)
                                    {
                                        // The exact bone may have to change... this produces it at the chest
                                        particles.EmitterTransform  = checkPlayer.Animator.Animator.GetBoneTransform(HumanBodyBones.Chest);
                                        
                                        if (particles.EmitterTransform == null)
                                        {
                                        }
                                    }
                                    
                                    checkPlayer.PlayerParticles[particleType]  = particles;
                                }
                            }
                            else                                                                                // Remove it from the scene
                            {
                                if (checkPlayer.PlayerParticles[particleType] != null)
                                {
                                    Destroy(checkPlayer.PlayerParticles[particleType].gameObject);
                                    
                                    checkPlayer.PlayerParticles[particleType] = null;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the same destroy-and-rebuild pattern as degradation, but the blur prefab loads
        /// asynchronously. The recorded quality is only updated at the end, so during a load the
        /// early return keeps the old value and the next pass still sees the change.
        /// </summary>
        private void SetupStadiumPostProcessingForSettings()
        {
            bool    boundaryBlurOn  = GraphicsSettings.UseStadiumBoxBlur();
            int     qualityLevel    = (int)GraphicsSettings.GetPostProcessingQualityLevel();
            
            if ((boundaryBlurOn == false) || (previousPostProcessingQuality != qualityLevel))
            {
                if (boundaryBlur != null)
                {
                    Destroy(boundaryBlur);
                    
                    boundaryBlur = null;
                }
            }
            
            if (boundaryBlurOn == true)
            {
                if (boundaryBlurPrefab == null)
                {
                    if (boundaryBlurPrefabAsync == null)
                    {
        		        asyncInProgress += 1;
        		        
                        boundaryBlurPrefabAsync = Resources.LoadAsync(string.Format("Artwork/Effects/PostFX/StadiumBlurSetup"), typeof(GameObject));
                    }
                    
                    // Don't do any removal or other settings until the prefab is loaded
                    return;
                }
                
                if ((boundaryBlur == null) && (boundaryBlurPrefab != null))
                {
                    boundaryBlur = Instantiate(boundaryBlurPrefab) as GameObject;
                    
                    boundaryBlur.transform.parent = transform;
                }
            }
            
            previousPostProcessingQuality = qualityLevel;
        }
        
        /// <summary>
        /// Called from CameraPreRender under deferred rendering. Empty slots are skipped.
        /// </summary>
        private void TurnOffGuiLights()
        {
            for (int loop = 0 ; loop < sceneGUILights.Length ; ++loop)
            {
                if (sceneGUILights[loop] != null)
                {
                    sceneGUILights[loop].TurnOff();
                }
            }
        }
        
        private void TurnOnGuiLights()
        {
            for (int loop = 0 ; loop < sceneGUILights.Length ; ++loop)
            {
                if (sceneGUILights[loop] != null)
                {
                    sceneGUILights[loop].TurnOn();
                }
            }
        }
        
        /// <summary>
        /// Configures the projector in the given slot from the shadow source in the same slot.
        /// Without a source, slot 0 is shown with a half-transparent black tint only at the
        /// Projected, Directional or UnityAsDirectional levels; every other slot is hidden with a
        /// fully transparent tint.
        /// </summary>
        private void UpdateShadowSource(int index)
        {
            if ((index < 0) || (index > MaxSceneShadows))
            {
                return;
            }
            
            // Nothing happens until a projector exists in this slot. A source that registers first
            // is applied later, when AddShadowProjector fills the slot.
            ShadowProjector source  = shadowProjectors[index];
            
            if (source == null)
            {
                return;
            }
            
            bool        directional         = false;
            
            ShadowSource    gameSource      = shadowSources[index];
            
            if (gameSource == null)
            {
                {
                    if (index == 0) // Default to max, but don't show projected shadows if not needed
                    {
                        if ((GraphicsSettings.GetShadowQuality() == GraphicsSettings.ShadowQualityLevel.Projected) ||
                            (GraphicsSettings.GetShadowQuality() == GraphicsSettings.ShadowQualityLevel.Directional) ||
                            (GraphicsSettings.GetShadowQuality() == GraphicsSettings.ShadowQualityLevel.UnityAsDirectional))
                        {
                            source.gameObject.SetActive(true);
                            
                            source.ProjectionColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
                        }
                        else
                        {
                            source.gameObject.SetActive(false);
                            
                            source.ProjectionColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                        }
                    }
                    else
                    {
                        source.gameObject.SetActive(false);
                        
                        source.ProjectionColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    }
                    
                    {
                        // Defaults: a directional projector casts straight down. A point projector
                        // is placed at (100, 100, 100) with near 200, far 500 and linearity 1.
                        if (source.Directional)
                        {
                            directional = true;
                            
                            source.ProjectionSource  = Vector3.down;
                        }
                        else
                        {
                            source.AttenuationLinearity = 1.0f;
                            
                            source.ProjectionNear       = 200.0f;
                            
                            source.ProjectionFar        = 500.0f;
                            
                            source.ProjectionSource  = new Vector3(100.0f, 100.0f, 100.0f);
                        }
                    }
                }
                
                // Both paths copy the shared ShadowMaterials onto the projector. They pass -1 as
                // the shadow number for directional projectors and the slot index otherwise.
                source.CopyMaterials(ShadowMaterials);
                
                if (directional == true)
                {
                    source.SetShadowNumber(-1);
                }
                else
                {
                    source.SetShadowNumber(index);
                }
            }
            else
            {
                {
                    // With a source present, the projector is always shown and takes the source's
                    // linearity, distances and colour. For direction: if both are directional, the
                    // source's forward vector is used; a directional projector alone falls back to
                    // straight down; otherwise the source's position becomes the projection
                    // origin.
                    source.gameObject.SetActive(true);
                    
                    source.AttenuationLinearity = gameSource.Linearity;
                    
                    source.ProjectionNear       = gameSource.NearDistance;
                    
                    source.ProjectionFar        = gameSource.FarDistance;
                    
                    source.ProjectionColor      = gameSource.FullColor;
                    
                    if (gameSource.Directional && source.Directional)
                    {
                        directional = true;
                        
                        source.ProjectionSource  = gameSource.gameObject.transform.forward;
                    }
                    else if (source.Directional)
                    {
                        directional = true;
                        
                        source.ProjectionSource  = Vector3.down;
                    }
                    else
                    {
                        source.ProjectionSource  = gameSource.gameObject.transform.position;
                    }
                }
                
                source.CopyMaterials(ShadowMaterials);
                
                if (directional == true)
                {
                    source.SetShadowNumber(-1);
                }
                else
                {
                    source.SetShadowNumber(index);
                }
            }
        }
    }
}
