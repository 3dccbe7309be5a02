/*
 * Drives a crowd-flag shader: it picks flag textures by the camera's view direction and feeds the
 * shader sizes, frame rates, sheet layout, home-support share and a running timer. An instance
 * marked IsLoader loads the two teams' flag textures asynchronously in Start and polls them in
 * Update. Once all have arrived, it hands them to every StadiumFlag found in the scene through
 * ConfigureTextures. Before each render, OnWillRenderObject chooses a camera and SetupForCamera
 * writes textures and parameters into the material; the loader skips this until loading ends.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
    public class StadiumFlag : MonoBehaviour {
        /// <summary>
        /// Take the stretch axes from the camera instead of from the object's right axis and world
        /// up.
        /// </summary>
        public bool CameraAlignHorizontal = true;
        public bool CameraAlignVertical = false;
        /// <summary>
        /// When false, _SecondTex is left untouched and only _MainTex gets the selected home
        /// texture.
        /// </summary>
        public bool SecondFlag = true;
        /// <summary>
        /// When set, only this material is configured; otherwise the renderer's shared material, or
        /// all its shared materials, are.
        /// </summary>
        public Material AnimatedMaterial;
        public CameraManager CameraSystem;
        public Camera TestCamera;

        public float FlagSizeMin = 2.0f;
        public float FlagSizeMax = 4.0f;
        /// <summary>
        /// Used in SetupForCamera to shrink one of the two stretch axes, both of which start from
        /// FlagSizeMin. FlagSizeMax reaches the shader only as the ratio FlagSizeMax / FlagSizeMin.
        /// </summary>
        public float FlagHeightRatio = 1.0f;
        public float FramesPerSecondSmallMin = 10.0f;
        public float FramesPerSecondSmallMax = 12.0f;
        public float FramesPerSecondLargeMin = 10.0f;
        public float FramesPerSecondLargeMax = 12.0f;
        public int NumberOfFrames = 8;
        public int NumberOfColumns = 1;
        public int NumberOfRows = 8;

        public int ColumnOffset = 0;
        public int RowOffset = 1;
        public float ColumnMultiplier = 1.0f;
        public float RowMultiplier = 1.0f;

        [Range(0, 2)]
        public float LightIntensity = 1.0f;

        // Percentage of the time the home team flag should appear, to attempt
        // to give some representation to the crowd
        [Range(0, 1)]
        public float HomeFlagPercent = 0.8f;
        // The percentage of the time the small flags will be revealed, rather
        // than larger flags, to attempt to give some representation
        [Range(0, 1)]
        public float SmallFlagPercent = 0.8f;

        /// <summary>
        /// Textures for one view direction; SetupForCamera uses the entry whose Angle has the
        /// largest dot product with the camera's forward vector. ConfigureTextures expects entries
        /// in front-on, left-side, right-side order, repeating, since entry i takes loaded texture
        /// i % 3.
        /// </summary>
        [System.Serializable]
        public class FlagAtAngle{
            public Texture Home;
            public Texture Away;
            public Vector3 Angle;
        }

        public FlagAtAngle[] Textures;

        /// <summary>
        /// Seconds accumulated in Update, passed to the shader as _Timer.
        /// </summary>
        float timer = 0.0f;
        public bool IsLoader;
        public bool HasMultipleMaterials;
        /// <summary>
        /// True only on the loader, from starting the requests until every texture has arrived.
        /// </summary>
        bool flagLoading = false;
        /// <summary>
        /// Set when home and away share a flag, so only three textures exist and Away reuses the
        /// home ones.
        /// </summary>
        bool oneFlag = false;
        ResourceRequest[] flagAsync;
        /// <summary>
        /// Slots 0 to 2 hold the home front-on, left-side and right-side textures, and slots 3 to 5
        /// hold the away ones.
        /// </summary>
        Texture[] flags;

        /// <summary>
        /// Team asset names accepted for flag loading; GetValidFlag maps any other name to the
        /// first entry.
        /// </summary>
        string[] validFlags = new string[] {
            "argentina",
            "australia",
            "canada",
            "england",
            "fiji",
            "france",
            "georgia",
            "ireland",
            "italy",
            "japan",
            "namibia",
            "new_zealand",
            "romania",
            "russia",
            "samoa",
            "scotland",
            "south_africa",
            "tonga",
            "united_states",
            "uruguay",
            "wales",
        };

        string GetValidFlag(string requestedFlag) {
            for (int i = 0; i < validFlags.Length; ++i) {
                if (requestedFlag == validFlags[i]) {
                    return requestedFlag;
                }
            }
            return validFlags[0];
        }

        void Start() {
            if (CameraSystem == null) {
                CameraSystem = Util.FindCameraManager();
            }

            if (IsLoader) {
                // Without game data both teams default to the first valid flag, which leads to the
                // oneFlag path.
                string flagNameHome = validFlags[0];
                string flagNameAway = validFlags[0];

                if (GameManager.Exists()) {
                    GameData data = GameManager.GetInstance().GetGameData();
                    if (data != null && data.HomeTeam != null && data.AwayTeam != null) {
                        flagNameHome = GetValidFlag(data.HomeTeam.AssetName);
                        flagNameAway = GetValidFlag(data.AwayTeam.AssetName);
                    }
                }

                // Same flag for both teams: only three requests are made, and oneFlag makes
                // ConfigureTextures map Away to the home slots.
                if (flagNameHome == flagNameAway) {
                    oneFlag = true;
                    flagAsync = new ResourceRequest[3];
                    flags = new Texture[3];
                }
                else {
                    flagAsync = new ResourceRequest[6];
                    flags = new Texture[6];
                }

                for (int i = 0; i < flagAsync.Length; ++i) {
                    string flagName;
                    if (i < 3) {
                        flagName = flagNameHome;
                    }
                    else {
                        flagName = flagNameAway;
                    }

                    // Example: i = 4 gives the away team's LeftSide texture.
                    int index = i % 3;
                    string flagPart;
                    if (index == 0) {
                        flagPart = "FrontOn";
                    }
                    else if (index == 1) {
                        flagPart = "LeftSide";
                    }
                    else {
                        flagPart = "RightSide";
                    }

                    // The path is Artwork/Environments/CrowdFlags/<flag name>/<part>, requested as
                    // Texture2D.
                    flagAsync[i] = Resources.LoadAsync("Artwork/Environments/CrowdFlags/" +
                        flagName + "/" + flagPart,
                        typeof(Texture2D));
                }
                flagLoading = true;
            }

            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null && Tunables.Exists()) {
                GameData data = gameManager.GetGameData();
                if (data != null) {
                    // Replaces the inspector HomeFlagPercent with the tuned home support for the
                    // match's condition. This runs on every instance, not only the loader.
                    HomeFlagPercent = Tunables.GetInstance().GetHomeTeamSupport(data.GameCondition);
                }
            }
        }

        private void OnDestroy() {
            if (flagAsync != null) {
                for (int i = 0; i < flagAsync.Length; ++i) {
                    flagAsync[i] = null;
                }
                flagAsync = null;
            }

            if (flags != null) {
                for (int i = 0; i < flags.Length; ++i) {
                    flags[i] = null;
                }
                flags = null;
            }

            if (Textures != null) {
                for (int i = 0; i < Textures.Length; ++i) {
                    if (Textures[i] != null) {
                        Textures[i].Home = null;
                        Textures[i].Away = null;
                    }
                    Textures[i] = null;
                }

                Textures = null;
            }

            flagLoading = false;
        }

        void Update() {
            timer += Time.deltaTime;
            if (flagLoading) {
                for (int i = 0; i < flagAsync.Length; ++i) {
                    if (flagAsync[i] != null) {
                        // A finished request hands over its asset and is then nulled, so each one
                        // is read only once.
                        if (flagAsync[i].isDone) {
                            flags[i] = flagAsync[i].asset as Texture2D;
                            flagAsync[i] = null;
                        }
                    }
                }
                bool flagsDone = true;
                // Loading ends only when every slot holds a texture.
                for (int i = 0; i < flags.Length; ++i) {
                    if (flags[i] == null) {
                        flagsDone = false;
                    }
                }

                if (flagsDone) {
                    flagLoading = false;
                    ConfigureTextures(flags);

                    StadiumFlag[] stadiumFlags = FindObjectsOfType<StadiumFlag>();
                    for (int i = 0; i < stadiumFlags.Length; ++i) {
                        if (stadiumFlags[i] != null) {
                            // oneFlag is copied before ConfigureTextures because, with only three
                            // textures, the Away lookup at i % 3 + 3 would fall outside the array.
                            stadiumFlags[i].oneFlag = oneFlag;
                            stadiumFlags[i].ConfigureTextures(flags);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: Textures[4] gets home slot 1 and, with two flags, away slot 4; both are
        /// LeftSide images.
        /// </summary>
        protected void ConfigureTextures(Texture[] flagTextures) {
            for (int i = 0; i < Textures.Length; ++i) {
                if (Textures[i] != null) {
                    if (oneFlag) {
                        Textures[i].Home = flagTextures[i % 3];
                        Textures[i].Away = flagTextures[i % 3];
                    }
                    else {
                        Textures[i].Home = flagTextures[i % 3];
                        Textures[i].Away = flagTextures[i % 3 + 3];
                    }
                }
            }
        }

        protected void SetupForCamera(Camera activeCamera) {
            // A null camera, or the loader while it is still loading, leaves the materials as they
            // are.
            if (activeCamera == null || flagLoading) {
                return;
            }

            bool changeTexture = true;
            if (Textures == null || Textures.Length == 0) {
                changeTexture = false;
            }

            Transform t = activeCamera.transform;
            Vector3 cameraDirection = t.forward;

            Vector3 stretchUp;
            Vector3 stretchRight;
            float flagSizeMinimal = FlagSizeMin;
            float flagSizeMaximum = FlagSizeMin;
            // Example: FlagSizeMin 2 with ratio 2 gives an up length of 2 and a right length of 1.
            // With ratio 0.5 the up length is 1 and the right length is 2.
            if (FlagHeightRatio > 1.0f)
            {
                flagSizeMaximum /= FlagHeightRatio;
            }
            else
            {
                flagSizeMinimal *= FlagHeightRatio;
            }
            if (CameraAlignVertical == true)
            {
                stretchUp = flagSizeMinimal * t.up;
            }
            else
            {
                stretchUp = flagSizeMinimal * Vector3.up;
            }

            if (CameraAlignHorizontal == true)
            {
                
                stretchRight = flagSizeMaximum * t.right;
            }
            else
            {
                stretchRight = flagSizeMaximum * gameObject.transform.right;
            }

            Texture selectedTextureHome = null;
            Texture selectedTextureAway = null;

            if (changeTexture) {
                // -1 is the lowest dot product of unit vectors. The null test makes the first
                // entry win, and any later entry wins while the chosen Home texture is null.
                float currentMax = -1;
                for (int i = 0; i < Textures.Length; ++i) {
                    // Example: with the camera looking along +Z, an entry at (0,0,1) scores 1 and
                    // beats one at (1,0,0), which scores 0.
                    float angleDot = Vector3.Dot(cameraDirection, Textures[i].Angle);
                    if (object.ReferenceEquals(selectedTextureHome, null) || currentMax < angleDot) {
                        currentMax = angleDot;
                        selectedTextureHome = Textures[i].Home;
                        selectedTextureAway = Textures[i].Away;
                    }
                }
            }

            // Shared materials are changed, so every renderer sharing them gets these values too.
            if (AnimatedMaterial == null) {
                if (HasMultipleMaterials) {
                    for (int i = 0; i < GetComponent<Renderer>().sharedMaterials.Length; ++i) {
                        SetupMaterial(GetComponent<Renderer>().sharedMaterials[i], changeTexture,
                                      selectedTextureHome, selectedTextureAway,
                                      stretchUp, stretchRight);
                    }
                }
                else {
                    SetupMaterial(GetComponent<Renderer>().sharedMaterial, changeTexture,
                                  selectedTextureHome, selectedTextureAway,
                                  stretchUp, stretchRight);
                }
            }
            else {
                SetupMaterial(AnimatedMaterial, changeTexture,
                              selectedTextureHome, selectedTextureAway,
                              stretchUp, stretchRight);
            }
        }

        private void SetupMaterial(Material mat, bool changeTexture, Texture texture1, Texture texture2,
                                   Vector3 stretchUp, Vector3 stretchRight) {
            if (changeTexture) {
                mat.SetTexture("_MainTex", texture1);
                if (SecondFlag) {
                    mat.SetTexture("_SecondTex", texture2);
                }
            }

            mat.SetVector("_StretchUp", stretchUp);
            mat.SetVector("_StretchRight", stretchRight);
            mat.SetVector("_Speeds", new Vector4(FramesPerSecondSmallMin, FramesPerSecondSmallMax,
                                                 FramesPerSecondLargeMin, FramesPerSecondLargeMax));
            mat.SetVector("_MultiplersOffsets", new Vector4(ColumnMultiplier, RowMultiplier,
                                                            ColumnOffset, RowOffset));
            // Packs the large-to-small size ratio, the small-flag share, the frame count and the
            // home-flag share. With the defaults this is (2, 0.8, 8, HomeFlagPercent).
            mat.SetVector("_SizeCountTeam", new Vector4(FlagSizeMax / FlagSizeMin, SmallFlagPercent,
                                                        NumberOfFrames, HomeFlagPercent));
            mat.SetColor("_Color", new Color(LightIntensity, LightIntensity, LightIntensity, 1));

            mat.SetFloat("_Columns", NumberOfColumns);
            mat.SetFloat("_Rows", NumberOfRows);
            mat.SetFloat("_Timer", timer);
        }

        /// <summary>
        /// Unity calls this for each camera that renders the object, so the setup runs once per
        /// camera render.
        /// </summary>
        void OnWillRenderObject() {
            Camera currentCamera = null;
            // Order of choice: the camera manager's active camera, then TestCamera, then
            // Camera.current. The chosen camera is used even when a different camera is the one
            // rendering.
            if (!object.ReferenceEquals(CameraSystem, null)) {
                currentCamera = CameraSystem.ActiveCamera;
            }
            else if (TestCamera != null) {
                currentCamera = TestCamera;
            }
            else {
                currentCamera = Camera.current;
            }

            if (!object.ReferenceEquals(currentCamera, null)) {
                SetupForCamera(currentCamera);
            }
        }
    }
}
