/*
 * Sets up a rugby screenshot scene over several frames, starting from Awake. Init makes sure a
 * GameManager and a FrameUpdateManager exist and loads the game database. When the GameManager
 * holds no GameData, it reads two teams from SQL and applies any time and weather overrides. Init1
 * then configures both TeamJersey components and preloads the materials for each inspector entry.
 * Init2 instantiates and dresses each player and adds its ScreenshotToolPlayer and PlayerNumbers
 * components, after which Init loads a stadium level chosen from the time and weather and swaps
 * the pitch material. The steps share state through instance fields, so Init1 must finish before
 * Init2 starts.
 */
using PELRILOR.Rugby.Gameplay;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using UnityEngine;
using PELRILOR.Rugby;

namespace PELRILOR.Rugby.ScreenshotTool
{
	/// <summary>
	/// Expects the players array, both jersey objects and the optional overrides to be filled in
	/// through the inspector before Awake runs.
	/// </summary>
	public class ScreenshotToolSetup : MonoBehaviour
	{
		/// <summary>
		/// One inspector entry per player to spawn. Side and number pick the roster and jersey,
		/// controller drives the animator, and the two hidden fields are filled at runtime.
		/// </summary>
		[System.Serializable]
		public class InternalPlayer
		{
			[HideInInspector]
			public GameObject playerGameObject;
			[HideInInspector]
			public ScreenshotToolPlayer player;

			/// <summary>
			/// HOME uses the home roster and jersey. In Init2 every other value goes down the away
			/// path.
			/// </summary>
			public TeamSide side;
			/// <summary>
			/// Compared against position.id of each roster link to find that player's look. It is
			/// also shown by the PlayerNumbers component, and when no link matches, index-derived
			/// fallback values are used.
			/// </summary>
			public int playerNumber;
			/// <summary>
			/// Assigned to the spawned player's animator in Init2 after the player component is
			/// initialised.
			/// </summary>
			public RuntimeAnimatorController controller;
		}

        /// <summary>
        /// The length of this array drives every per-player loop in Init, Init1 and Init2.
        /// </summary>
        public  InternalPlayer[] players;
        /// <summary>
        /// Loaded from Resources once the stadium is in place, then applied to the object named
        /// "Pitch".
        /// </summary>
        private Material pitchMaterial;
		/// <summary>
		/// Replaced by the settings' CurrentStadiumData when that is set. Here it only supplies the
		/// default mow id for the pitch material.
		/// </summary>
		public StadiumData Stadium;
		public GameObject homeJerseyObject;
		public GameObject awayJerseyObject;
		/// <summary>
		/// MAX means keep the time that GameSettings already holds. Any other value is passed to
		/// GenerateTimeOfDay.
		/// </summary>
		public GameSettings.TimeType Time = GameSettings.TimeType.MAX;
		/// <summary>
		/// MAX means keep the current weather. Any other value is passed to GenerateWeather before
		/// the stadium and pitch are chosen.
		/// </summary>
		public GameSettings.WeatherType Weather = GameSettings.WeatherType.MAX;
		/// <summary>
		/// -1 means take the mow id from Stadium, or 0 when there is no stadium. Any other value
		/// wins over the stadium's id.
		/// </summary>
		public int PitchMowId = -1;
		/// <summary>
		/// Used only when no GameData exists yet. It is queried together with AwayTeamId and then
		/// picks which loaded team becomes home.
		/// </summary>
		public int HomeTeamId = 1;
		public int AwayTeamId = 2;
		
		TeamData homeTeamData;
		TeamData awayTeamData;
		PELRILOR.Rugby.Gameplay.TeamJersey homeJersey;
		PELRILOR.Rugby.Gameplay.TeamJersey awayJersey;
        /// <summary>
        /// Filled in Init1 from GetGameRoster and searched again in Init2, so Init1 has to run
        /// first.
        /// </summary>
        Roster homeTeamPlayerLinks;
        Roster awayTeamPlayerLinks;
		
		/// <summary>
		/// Filled by RetrieveDBData with one TeamData per run of rows sharing a team_id.
		/// </summary>
		private List<TeamData> teamDataList = new List<TeamData>();
		
		/// <summary>
		/// Maps a position id to its Position. It is rebuilt by LoadPosition before every roster
		/// query and read through GetPosition.
		/// </summary>
		private Dictionary<int, Position> positionDict = new Dictionary<int, Position>();
		
		/// <summary>
		/// The explicit int values are 0 for HOME and 1 for AWAY.
		/// </summary>
		public enum TeamSide : int { HOME = 0, AWAY = 1 }

		// Use this for initialization
		void Awake()
		{
			// Init yields many times, so the setup completes over several frames after Awake.
			StartCoroutine(Init());
		}

		/// <summary>
		/// Main setup coroutine: database, teams, settings, players through Init1 and Init2, then
		/// the stadium, pitch material and render environment in that order.
		/// </summary>
		IEnumerator Init()
		{		
            // The managers are added to this object only when none exist, so GetInstance
            // afterwards returns either the existing one or the new one.
            if (GameManager.GetInstance() == null)
            {
                gameObject.AddComponent<GameManager>();
            }

            if (FrameUpdateManager.GetInstance() == null)
            {
                gameObject.AddComponent<FrameUpdateManager>();
            }

            GameManager gameManager = GameManager.GetInstance();
            awayTeamData = new TeamData();
            homeTeamData = new TeamData();

			// The lambda captures this local and sets it when the database load finishes; the loop
			// below polls it once per frame until then.
			bool loadComplete = false;
			
			// Clears any previous database before InitGameDatabase opens it again.
			DatabaseManager.CleanupGameDatabase();
			// Setup the database
			StartCoroutine(DatabaseManager.InitGameDatabase(this, Database.GameDatabasePath, () => { loadComplete = true; }));
			while (!loadComplete) 
			{
				yield return null;
			}
			
			if (gameManager != null)
			{
				// Existing GameData is used as it is. Only when none exists is a new game built
				// from HomeTeamId and AwayTeamId.
				GameData game = gameManager.GetGameData();
				if (game == null)
				{
					game = new GameData();
					
					// Waits for the roster query, which fills teamDataList before the teams are
					// picked below.
					yield return StartCoroutine( LoadBackendRoster(HomeTeamId, AwayTeamId));

					// Home and away are matched to HomeTeamId by team id, and only when both
					// were found. Otherwise the new GameData's teams are left as constructed.
					if (teamDataList.Count >= 2)
					{
						// Example: HomeTeamId 1 and a list ordered [team 2, team 1] give homeFirst
						// false, so index 1 becomes home and index 0 becomes away. If the first
						// entry is not the home id, it is always treated as away.
						bool homeFirst = teamDataList[0].id == HomeTeamId;
						game.HomeTeam = teamDataList[homeFirst ? 0 : 1];
						game.AwayTeam = teamDataList[homeFirst ? 1 : 0];
					}
					game.GameCondition = GameData.GameType.FRIENDLY_MATCH;
					
					gameManager.SetGameData(game);
				}
				// Read back from the game whether it was just built or already existed. Both
				// rosters are then loaded from the database.
				awayTeamData = game.AwayTeam;
	            homeTeamData = game.HomeTeam;

                awayTeamData.LoadRosterFromDB();
                homeTeamData.LoadRosterFromDB();
			}
			
			// The overrides below change the shared settings, so the weather and time read
			// afterwards already include them.
			GameSettings setting = gameManager.GetGameSettings();
			if (Time != GameSettings.TimeType.MAX) { setting.GenerateTimeOfDay(Time); }
			if (Weather != GameSettings.WeatherType.MAX) { setting.GenerateWeather(Weather); }
			
            // Get the weather from GameSettings for loading the correct stadium
            GameSettings.WeatherType WeatherCondition = setting.CurrentWeather;

            // The settings' stadium replaces the inspector value and later supplies the default
            // pitch mow id.
            if (setting.CurrentStadiumData != null) 
			{ 
				Stadium = setting.CurrentStadiumData; 
			}
			
			// Lets two frames pass before the forced collection so released objects can be
			// reclaimed.
			for (int i = 0; i < 2; ++i)
				yield return null;
			
			System.GC.Collect();
			
			for (int i = 0; i < this.players.Length; ++i)
            {
			    // Gives each entry a non-null object early. Init2 later assigns the instantiated
			    // player over this reference.
			    this.players[i].playerGameObject = new GameObject();
            }

			// Init1 must complete before Init2: Init2 uses the rosters, jerseys and preloaded
			// materials that Init1 sets up.
			yield return StartCoroutine( Init1() );
			System.GC.Collect();

			yield return null;
			yield return StartCoroutine( Init2() );

			// Init2 leaves every player inactive, so all of them are switched on together only
			// after the last one is built.
			for (int i = 0; i < this.players.Length; ++i)
			{
				if (this.players[i].playerGameObject != null)
				{	
					this.players[i].playerGameObject.SetActive(true);					
				}
			}

			// Runs only after all players are instantiated, since Init2 needs the loader's data.
			if (PlayerTextureLoader.Exists())
			{
				PlayerTextureLoader.GetInstance().CleanupIntermediate();
			}

			for (int i = 0; i < 2; ++i)
				yield return null;

			System.GC.Collect();


            // The stadium id is fixed. "{0:D2}" pads it to two digits, giving "Stadium02", and the
            // same id is handed to SceneRenderManager later.
            int stadiumID = 2;
            StringBuilder stadiumNameStringBuilder = new StringBuilder();
            stadiumNameStringBuilder.Append(string.Format("Stadium{0:D2}", stadiumID));

            // Time wins over weather. Night gives "Stadium02NightRain" in rain and
            // "Stadium02Night" otherwise; afternoon gives "Stadium02Sunset" in any weather; any
            // other time takes its suffix from the weather.
            if (setting.CurrentTime == GameSettings.TimeType.TIME_NIGHT)
            {
                if (WeatherCondition == GameSettings.WeatherType.CONDITIONS_RAIN)
                {
                    stadiumNameStringBuilder.Append("NightRain");
                }
                else
                {
                    stadiumNameStringBuilder.Append("Night");
                }
                
            }
            else if (setting.CurrentTime == GameSettings.TimeType.TIME_AFTERNOON)
            {
                stadiumNameStringBuilder.Append("Sunset");
            }
            else
            {
                // Weather values other than these three append nothing, leaving the bare
                // "Stadium02" level name.
                switch (WeatherCondition)
                {
                    case GameSettings.WeatherType.CONDITIONS_CLEAR: stadiumNameStringBuilder.Append("Sunny"); break;
                    case GameSettings.WeatherType.CONDITIONS_OVERCAST: stadiumNameStringBuilder.Append("OverCast"); break;
                    case GameSettings.WeatherType.CONDITIONS_RAIN: stadiumNameStringBuilder.Append("Rain"); break;
                }
            }

            // Unloads unused assets and waits until that finishes before the stadium level starts
            // loading.
            AsyncOperation waitForCleanup = Resources.UnloadUnusedAssets();
            while (!waitForCleanup.isDone)
            {
                yield return null;
            }

            waitForCleanup = null;
            System.GC.Collect();

            // An additive load keeps the players already built in this scene and adds the stadium
            // level. It is polled every frame until done.
            AsyncOperation loadStadium = Application.LoadLevelAdditiveAsync(stadiumNameStringBuilder.ToString());

            while (!loadStadium.isDone)
            {
                yield return null;
            }

            string pitchMaterialName = string.Empty;

			// Wear is always 0, so every path below starts with "DryWear0".
			int pitchWear = 0;
			
			int pitchType = 0;

            if (Stadium != null)
            {
                pitchType = Stadium.PitchMowId;
            }

			// The inspector mow id overrides the stadium's whenever it is not -1.
			if (PitchMowId != -1)
			{
				pitchType = PitchMowId;
			}

            // Example: mow id 3 with rain at night builds ".../DryWear0Mow3/Materials/WetNight".
            // Clear weather at day with the same id builds ".../DryWear0Mow3/Materials/Dry".
            if (WeatherCondition == GameSettings.WeatherType.CONDITIONS_RAIN)
            {
                pitchMaterialName = "Artwork/Environments/pitches/Types/DryWear" + pitchWear + "Mow" + pitchType + "/Materials/Wet";
            }
            else
            {
                pitchMaterialName = "Artwork/Environments/pitches/Types/DryWear" + pitchWear + "Mow" + pitchType + "/Materials/Dry";
            }

            if (setting.CurrentTime == GameSettings.TimeType.TIME_NIGHT)
            {
                pitchMaterialName += "Night";
            }

            // Resources.Load returns null when no such material exists, in which case the pitch is
            // left as the level loaded it.
            this.pitchMaterial = Resources.Load(pitchMaterialName, typeof(Material)) as Material;

            if (this.pitchMaterial != null)
            {
                // The pitch comes from the stadium level, so this lookup has to follow the
                // additive load. GameObject.Find only sees active objects.
                GameObject pitchGameObject = GameObject.Find("Pitch");
                if (pitchGameObject != null)
                {
                    pitchGameObject.renderer.material = this.pitchMaterial;

                    // MipMapBias is optional; the bias is applied only when the pitch carries one.
                    MipMapBias mipBias = pitchGameObject.GetComponent<MipMapBias>();
                    if (mipBias != null)
                    {
                        mipBias.ApplyBias(true, true);
                    }
                }
            }

			for (int i = 0; i < 2; ++i)
				yield return null;

			System.GC.Collect();
			
			// All render changes are skipped when no SceneRenderManager exists.
			if (SceneRenderManager.Exists())
			{
				// Breath and particle flags are switched on only for a dry night. Nothing here
				// switches them back off.
				if (setting.CurrentTime == GameSettings.TimeType.TIME_NIGHT && WeatherCondition != GameSettings.WeatherType.CONDITIONS_RAIN)
				{
					DebugFlags.GetInstance().ShowPlayerBreath = true;
					DebugFlags.GetInstance().ShowPlayerParticles = true;
				}
				
				// StadiumId and Weather are both set before OnEnvironmentChange so that it sees
				// the final values.
				SceneRenderManager.GetInstance().StadiumId = stadiumID;
                if (WeatherCondition == GameSettings.WeatherType.CONDITIONS_RAIN)
                {
                    SceneRenderManager.GetInstance().Weather = SceneRenderManager.SceneWeatherState.Raining;
                }
                else
                {
                    SceneRenderManager.GetInstance().Weather = SceneRenderManager.SceneWeatherState.Clear;
                }
				
				SceneRenderManager.GetInstance().OnEnvironmentChange();
			}
		}
		
		/// <summary>
		/// Prepares both jerseys and preloads materials for every player entry. It ends only after
		/// PlayerTextureLoader has finished loading, so Init2 can instantiate players straight
		/// away.
		/// </summary>
		public IEnumerator Init1()
		{							
			// Needs homeTeamData and awayTeamData, which Init assigns before starting this
			// coroutine.
			homeTeamPlayerLinks = homeTeamData.GetGameRoster();
			awayTeamPlayerLinks = awayTeamData.GetGameRoster();
            
            // Both jersey objects are expected to carry a TeamJersey, since InitCompositors is
            // later called on both without a null check.
            homeJersey = homeJerseyObject.GetComponent<TeamJersey>();
            awayJersey = awayJerseyObject.GetComponent<TeamJersey>();

            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameData gameData = gameManager.GetGameData();
                if (gameData != null)
                {
                    // Load the home jersey
                    int homeVariationId = (homeTeamData.UseAwayKitColors == true) ? 1 : 0;
                    // Variation 1 is used when the team uses away kit colours and 0 otherwise; the
                    // tournament condition is passed as its int value.
                    TeamJersey.JerseyInformation homeJerseyInformation = gameManager.LoadTeamJersey(homeTeamData.id, homeVariationId, (int)gameData.TournamentCondition);

                    // Load the away jersey
                    int awayVariationId = (awayTeamData.UseAwayKitColors == true) ? 1 : 0;
                    TeamJersey.JerseyInformation awayJerseyInformation = gameManager.LoadTeamJersey(awayTeamData.id, awayVariationId, (int)gameData.TournamentCondition);

                    // Home jersey
                    if (homeJerseyInformation.ShirtId != -1)
                    {
                        // A ShirtId of -1 leaves the jersey's own shirt, colours, decals and
                        // numbers unchanged. The numbers asset is copied only together with the
                        // shirt.
                        homeJersey.AssetShirt = homeJerseyInformation.ShirtId;
                        homeJersey.ShirtColors = homeJerseyInformation.ShirtColors;
                        homeJersey.ShirtDecals = homeJerseyInformation.shirtDecals;
                        homeJersey.GenericShirt = homeJerseyInformation.ShirtColors.UseTransform;
                        homeJersey.AssetNumbers = homeJerseyInformation.NumbersId;
                    }

                    // Shorts are checked separately, so a team can get new shorts while keeping
                    // the jersey's shirt, or the other way round.
                    if (homeJerseyInformation.ShortId != -1)
                    {
                        homeJersey.AssetShorts = homeJerseyInformation.ShortId;
                        homeJersey.ShortsColors = homeJerseyInformation.ShortColors;
                        homeJersey.ShortsDecals = homeJerseyInformation.shortDecals;
                        homeJersey.GenericShorts = homeJerseyInformation.ShortColors.UseTransform;
                    }

                    // Away jersey
                    if (awayJerseyInformation.ShirtId != -1)
                    {
                        awayJersey.AssetShirt = awayJerseyInformation.ShirtId;
                        awayJersey.ShirtColors = awayJerseyInformation.ShirtColors;
                        awayJersey.ShirtDecals = awayJerseyInformation.shirtDecals;
                        awayJersey.GenericShirt = awayJerseyInformation.ShirtColors.UseTransform;
                        awayJersey.AssetNumbers = awayJerseyInformation.NumbersId;
                    }

                    if (awayJerseyInformation.ShortId != -1)
                    {
                        awayJersey.AssetShorts = awayJerseyInformation.ShortId;
                        awayJersey.ShortsColors = awayJerseyInformation.ShortColors;
                        awayJersey.ShortsDecals = awayJerseyInformation.shortDecals;
                        awayJersey.GenericShorts = awayJerseyInformation.ShortColors.UseTransform;
                    }
                }
            }
				
			// Both compositors are initialised before any materials are preloaded through them.
			homeJersey.InitCompositors();
			awayJersey.InitCompositors();

			for(int i = 0; i < this.players.Length; ++i)
			{
				// The home path needs a jersey, while the away path checks its jersey inside the
				// branch. An entry whose jersey is missing is skipped.
				if (this.players[i].side == TeamSide.HOME && homeJersey != null)
				{
					bool found = false;
					// Linear search that takes the first roster link whose position id equals the
					// entry's number. Later links with the same id are ignored.
					for (int j = 0; j < homeTeamPlayerLinks.Count; ++j)
					{
						if (homeTeamPlayerLinks[j].position.id == this.players[i].playerNumber)
						{
							// head model alpha controls if we are thick or thin
							int headModelAlpha = homeTeamPlayerLinks[j].player.PlayerRender.BlendAverage;
							// head model blue controls head shape (more "fat haha" or more thiner)
							int headModelBlue = homeTeamPlayerLinks[j].player.PlayerRender.BlendThick;
							
							homeJersey.PreloadPlayerMaterials(homeTeamPlayerLinks[j].player.PlayerRender.HeadModel, homeTeamPlayerLinks[j].player.PlayerRender.HeadTexture, homeTeamPlayerLinks[j].player.PlayerRender.UnderArmor, headModelAlpha, headModelBlue);

							found = true;
							break;
						}
					}

					// if not found, load a random player 
					if (!found)
					{
						// Use the player number that was passed in to drive the data

						// head model alpha controls if are thick or thin
						// head model blue controls head shape (more "fat haha" or more thiner)
						int headModelAlpha = (i * 10) % 100;
						// The values come from the array index i. Example: i = 4 gives alpha
						// (4*10)%100 = 40 and blue (4*30)%100 = 20, so both stay between 0 and 99.
						int headModelBlue = (i * 30) % 100;

						// Skin Color 1 - 1 - 2 - 8 (temp)
						int underArmor = (i/2) % 4;
						// For i = 4, underArmor is (4/2)%4 = 2 and skinTone is 5%8 = 5. headModel
						// is (4/3) modulo HeadModelCount+1, which is 1 whenever HeadModelCount is
						// at least 1.
						int skinTone = (i + 1) % 8;

						// Face - Clean, Average, Etc
						int headModel = ((i / 3) % (PlayerAccessories.GetInstance().HeadModelCount + 1));

						// Init2 uses the same formulas for the same i, so these preloaded
						// materials match the ones it later sets on the instantiated player.
						homeJersey.PreloadPlayerMaterials( headModel, skinTone, underArmor, headModelAlpha, headModelBlue );
					}
				}
				else if (this.players[i].side == TeamSide.AWAY)
				{
					if (awayJersey != null)
					{
						bool found = false;
						for (int j = 0; j < awayTeamPlayerLinks.Count; ++j)
						{
							// Same first-match search as the home path, run over the away roster.
							if (awayTeamPlayerLinks[j].position.id == this.players[i].playerNumber)
							{
								// head model alpha controls if we are thick or thin
								int headModelAlpha = awayTeamPlayerLinks[j].player.PlayerRender.BlendAverage;
								// head model blue controls head shape (more "fat haha" or more thiner)
								int headModelBlue = awayTeamPlayerLinks[j].player.PlayerRender.BlendThick;
							
								awayJersey.PreloadPlayerMaterials(awayTeamPlayerLinks[j].player.PlayerRender.HeadModel, awayTeamPlayerLinks[j].player.PlayerRender.HeadTexture, awayTeamPlayerLinks[j].player.PlayerRender.UnderArmor, headModelAlpha, headModelBlue);

								found = true;
								break;
							}
						}			

						// if not found, load a random player 
						if (!found)
						{
							// Use the player number that was passed in to drive the data

							// head model alpha controls if are thick or thin
							// head model blue controls head shape (more "fat haha" or more thiner)
							int headModelAlpha = ( (i) * 10) % 100;
							int headModelBlue = ( (i) * 30) % 100;

							// Skin Color 1 - 1 - 2 - 8 (temp)
							int underArmor = ((i)/ 2) % 4;
							int skinTone = ((i) + 1) % 8;

                            // Face - Clean, Average, Etc
							int headModel = ((i / 3) % (PlayerAccessories.GetInstance().HeadModelCount + 1));

							// Same index-derived fallback as the home path, sent to the away
							// jersey.
							awayJersey.PreloadPlayerMaterials(headModel, skinTone, underArmor, headModelAlpha, headModelBlue);
						}
					}
				}
			}

			if (PlayerTextureLoader.Exists())
			{
				// Waits out any loading already in progress before starting the player load below.
				while(PlayerTextureLoader.GetInstance().IsLoading())
					yield return null;
			
				System.GC.Collect();
			}

			if (PlayerTextureLoader.Exists())
			{
				// Starts the asynchronous player load and polls IsLoading every frame until it
				// reports done, then forces a collection.
				PlayerTextureLoader.GetInstance().LoadPlayerAsync();
				
				while(PlayerTextureLoader.GetInstance().IsLoading())
					yield return null;
				
				System.GC.Collect();
			}
			
			yield return null;
		}

        /// <summary>
        /// Builds one player per entry and yields a frame after each. Each player gets a head,
        /// accessories and materials from its roster link, or from index-derived values when no
        /// link matches. Each one then gets its components and is left inactive for Init to switch
        /// on.
        /// </summary>
        public IEnumerator Init2()
        {
            for (int i = 0; i < this.players.Length; ++i)
            {
				// Replaces the placeholder reference set in Init and parents the new player under
				// this object.
				this.players[i].playerGameObject = PlayerTextureLoader.GetInstance().InstantiatePlayer();
				this.players[i].playerGameObject.transform.parent = this.gameObject.transform;

                //Slight hack to assign roster to the logic
				if (PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance() != null)
				{
					// Dressing happens only when PlayerAccessories exists. Here any side other
					// than HOME goes down the away path.
					if (this.players[i].side == TeamSide.HOME)
					{
						bool found = false;
						for (int j = 0; j < homeTeamPlayerLinks.Count; ++j)
						{
							if (homeTeamPlayerLinks[j].position.id == this.players[i].playerNumber)
							{
								PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerHead(this.players[i].playerGameObject, homeTeamPlayerLinks[j].player.PlayerRender.HeadModel);
								// Roster HairAccessory and HairColor are passed with one added.
								// Arm, leg and head accessories are passed unchanged.
								PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerAccessories(this.players[i].playerGameObject, homeTeamPlayerLinks[j].player.PlayerRender.ArmAccessory, homeTeamPlayerLinks[j].player.PlayerRender.LegAccessory,
								                                                                       homeTeamPlayerLinks[j].player.PlayerRender.HeadAccessory, homeTeamPlayerLinks[j].player.PlayerRender.HairAccessory + 1, homeTeamPlayerLinks[j].player.PlayerRender.HairColor + 1);
								
								// head model alpha controls if we are thick or thin
								int headModelAlpha = homeTeamPlayerLinks[j].player.PlayerRender.BlendAverage;
								// head model blue controls head shape (more "fat haha" or more thiner)
								int headModelBlue = homeTeamPlayerLinks[j].player.PlayerRender.BlendThick;
								
								// Materials and mesh attributes both get the same two blend values
								// taken from the roster link.
								homeJersey.SetPlayerMaterials(this.players[i].playerGameObject, homeTeamPlayerLinks[j].player.PlayerRender.HeadModel, homeTeamPlayerLinks[j].player.PlayerRender.HeadTexture, homeTeamPlayerLinks[j].player.PlayerRender.UnderArmor, headModelAlpha, headModelBlue );
								homeJersey.ConfigureMeshAttributes(this.players[i].playerGameObject,headModelAlpha,headModelBlue);

								found = true;
								break;
							}
						}
						
						// if not found, load a random player 
						if (!found)
						{
							// Use the player number that was passed in to drive the data
							
							// head model alpha controls if are thick or thin
							// head model blue controls head shape (more "fat haha" or more thiner)
							int headModelAlpha = (i * 10) % 100;
							int headModelBlue = (i * 30) % 100;
							
							// Skin Color 1 - 1 - 2 - 8 (temp)
							int underArmor = (i/2) % 4;
							int skinTone = (i + 1) % 8;
							// These formulas match the fallback in Init1 for the same i, so the
							// materials set here are the ones that were preloaded.
							int headModel = ((i / 3) % (PlayerAccessories.GetInstance().HeadModelCount + 1));

							PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerHead(this.players[i].playerGameObject, headModel);							
							// Each fallback index is shifted by i plus a fixed offset and wrapped
							// by its count plus one, so it ranges from 0 to the count. Example: i
							// = 2 with ArmAccessoryCount 3 gives 2%4 = 2, and with HairModelCount
							// 5 gives (2+3)%6 = 5.
							PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerAccessories(this.players[i].playerGameObject, i % (PlayerAccessories.GetInstance().ArmAccessoryCount + 1), (i+1) % (PlayerAccessories.GetInstance().LegAccessoryCount + 1),
							                                                                       (i+2) % (PlayerAccessories.GetInstance().HeadAccessoryCount + 1), (i+3) % (PlayerAccessories.GetInstance().HairModelCount + 1), (i+4) % (PlayerAccessories.GetInstance().HairColorCount + 1));

							homeJersey.SetPlayerMaterials(this.players[i].playerGameObject, headModel, skinTone, underArmor, headModelAlpha, headModelBlue);
							homeJersey.ConfigureMeshAttributes(this.players[i].playerGameObject, headModelAlpha, headModelBlue);
						}
					}
					else
					{
						bool found = false;
						for (int j = 0; j < awayTeamPlayerLinks.Count; ++j)
						{
							if	(awayTeamPlayerLinks[j].position.id == this.players[i].playerNumber)
							{
								PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerHead(this.players[i].playerGameObject, awayTeamPlayerLinks[j].player.PlayerRender.HeadModel);
								// Away version of the roster-driven dressing, with the same
								// one-step offset on hair accessory and hair colour.
								PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerAccessories(this.players[i].playerGameObject, awayTeamPlayerLinks[j].player.PlayerRender.ArmAccessory, awayTeamPlayerLinks[j].player.PlayerRender.LegAccessory,
								                                                                       awayTeamPlayerLinks[j].player.PlayerRender.HeadAccessory, awayTeamPlayerLinks[j].player.PlayerRender.HairAccessory + 1, awayTeamPlayerLinks[j].player.PlayerRender.HairColor + 1);
								
								// head model alpha controls if we are thick or thin
								int headModelAlpha = awayTeamPlayerLinks[j].player.PlayerRender.BlendAverage;
								// head model blue controls head shape (more "fat haha" or more thiner)
								int headModelBlue = awayTeamPlayerLinks[j].player.PlayerRender.BlendThick;
								
								awayJersey.SetPlayerMaterials(this.players[i].playerGameObject, awayTeamPlayerLinks[j].player.PlayerRender.HeadModel, awayTeamPlayerLinks[j].player.PlayerRender.HeadTexture, awayTeamPlayerLinks[j].player.PlayerRender.UnderArmor, headModelAlpha, headModelBlue );
								awayJersey.ConfigureMeshAttributes(this.players[i].playerGameObject,headModelAlpha,headModelBlue);

								found = true;
								break;
							}
						}
						
						// if not found, load a random player 
						if (!found)
						{
							// Use the player number that was passed in to drive the data
							
							// head model alpha controls if are thick or thin
							// head model blue controls head shape (more "fat haha" or more thiner)
							int headModelAlpha = (i * 10) % 100;
							int headModelBlue = (i * 30) % 100;
							
							// Skin Color 1 - 1 - 2 - 8 (temp)
							int underArmor = (i/2) % 4;
							int skinTone = (i + 1) % 8;
							int headModel = ((i / 3) % (PlayerAccessories.GetInstance().HeadModelCount + 1));
							
							PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerHead(this.players[i].playerGameObject, headModel);							
							PELRILOR.Rugby.Gameplay.PlayerAccessories.GetInstance().SetPlayerAccessories(this.players[i].playerGameObject, i % (PlayerAccessories.GetInstance().ArmAccessoryCount + 1), (i+1) % (PlayerAccessories.GetInstance().LegAccessoryCount + 1),
							                                                                       (i+2) % (PlayerAccessories.GetInstance().HeadAccessoryCount + 1), (i+3) % (PlayerAccessories.GetInstance().HairModelCount + 1), (i+4) % (PlayerAccessories.GetInstance().HairColorCount + 1));
							
							// Fallback materials and mesh attributes for the away jersey, using
							// the same blend values as the home fallback.
							awayJersey.SetPlayerMaterials(this.players[i].playerGameObject, headModel, skinTone, underArmor, headModelAlpha, headModelBlue);
							awayJersey.ConfigureMeshAttributes(this.players[i].playerGameObject, headModelAlpha, headModelBlue);
						}
					}
				}
		
				// Put in place
				ScreenshotToolPlayer player = this.players[i].playerGameObject.AddComponent<ScreenshotToolPlayer>();
				// The controller and facing are set after Initialize. Atan2(0, 1) is 0 radians,
				// and setting both the current and target facing to it means the player starts
				// with no turn to make.
				player.Initialize();
				player.Animator.RuntimeAnimatorController = this.players[i].controller;
				player.FacingDirectionRadians = Mathf.Atan2(0, 1);
				player.TargetFacingDirectionRadians = Mathf.Atan2(0, 1);
				
				// PlayerNumbers uses the player object as its mesh root and shows the inspector
				// number, not the roster link.
				PlayerNumbers playerNumbers = this.players[i].playerGameObject.AddComponent<PlayerNumbers>();
				playerNumbers.MeshRoot = players[i].playerGameObject;
				playerNumbers.PlayerNumber = players[i].playerNumber;
				
				// Puts every child of the player on this setup object's layer.
				Util.SetLayerForChildren(this.players[i].playerGameObject, this.gameObject.layer);

				// Stays inactive until Init has built every player and reactivates them all.
				this.players[i].playerGameObject.SetActive(false);

                // Yielding once per player spreads instantiation over one frame for each entry.
                yield return null;
            }

			// find a player
			for (int i = 0; i < this.players.Length; ++i)
			{
				// Caches the component added in the loop above so the naming loop and other code
				// can reach it through the entry.
				this.players[i].player = this.players[i].playerGameObject.GetComponent<ScreenshotToolPlayer>();
			}

			// configure player setups
			for (int i = 0; i < this.players.Length; ++i)
			{
				// Example: with this object named "Setup", entry i = 2 is named "SetupPlayer3".
				players[i].playerGameObject.name = this.name + "Player" + (i + 1);
				players[i].player.Name = this.name + "Player" + (i + 1);
				// Home ids start at 100 and away ids at 200 plus the index, so i = 2 home gives
				// 102 and i = 5 away gives 205. Ids stay distinct between sides only while there
				// are fewer than 100 entries.
				players[i].player.PlayerId = i + ((this.players[i].side == TeamSide.HOME) ? 100 : 200);
			}
        }

		public IEnumerator LoadBackendRoster(int teamId1, int teamId2 )
		{
			// For ids 1 and 2 the clause reads "WHERE team_id=1 OR team_id=2". The enumerator is
			// returned unstarted, so the query runs only when the caller iterates it.
			string whereClause = "WHERE team_id=" + teamId1.ToString() + " OR team_id=" + teamId2.ToString();
			return RetrieveDBData(whereClause);
		}

		/// <summary>
		/// All its work runs on the first step up to its single yield, so a caller such as
		/// StartCoroutine sees teamDataList fully built after that step.
		/// </summary>
		public IEnumerator RetrieveDBData(string whereClause)
		{
			// Positions must be loaded first because GetPosition reads them for every row.
			LoadPosition();
			
			// Cleared first so the list reflects only this query.
			teamDataList.Clear();
			
			string selectQuery;
			
			// Joins teams to their player links and players, giving one row per link, and puts the
			// where clause in place of {0}. There is no ORDER BY.
			selectQuery = string.Format(	"SELECT te.id AS team_id, localizedname, assetname, awayalpha, awayblue,awaygreen,awayred, awaycolorgroup, homealpha, homeblue, homegreen, homered, homecolorgroup, captainid, kickofftakerid, longgoalkickerid, longpunterid, rank, shortgoalkickerid, shortpunterid, defaultstadiumid, vicecaptainid,\r\n\r\n\t\t\ttpl_pl.id AS tpl_id, positionid,\r\n\r\n\t\t\ttpl_pl.playerid AS player_id, firstname, lastname, nationalityid, height, weight, attack, defense, speed, acceleration, agility, handling, passing, kickaccuracy, kickpower, goalkicking, tackling, strength, rucking, tpl_pl.scrummaging AS player_scrummaging, hooking, tpl_pl.lineouts AS player_lineouts, discipline, aggression, tpl_pl.stamina AS player_stamina, consistency, temperament, creativity, bravery, fitness, footpreference, headmodel, headtexture, headaccessory, armaccessory, legaccessory, hairaccessory, underarmor, blendaverage, blendthick, health, skill1, skill2, skill3, position1, position2, position3\r\n\r\n\t\t\tFROM teams te \r\n\t\t\tJOIN (team_player_links tpl JOIN players pl ON pl.id = tpl.playerid) tpl_pl ON te.id = tpl_pl.teamid {0};",
			                                whereClause);
			
			SQLiteQuery q = selectQuery.ToSQL(DatabaseManager.GetGameDatabase());
			// lastTeamId starts at -1 so the first row always opens a team and sets curTeam before
			// it is used.
			TeamData curTeam = null;
			int lastTeamId = -1;
			while(q.Step())
			{
				int team_id = q.GetInteger("team_id");
				//start a new team
				if (team_id != lastTeamId)
				{
					lastTeamId = team_id;
					TeamData teamData = new TeamData();
					curTeam = teamData;
					teamData.id = team_id;
					teamData.LocalizedName = q.GetString("localizedname");
					teamData.AssetName = q.GetString("assetname");
					// Both names are localized from keys built on LocalizedName, for example
					// "STR_TEAM_" plus that name and "STR_TEAM_SHORTNAME_" plus that name.
					teamData.Name = LocalizedTextObject.GetLocalizedText("STR_TEAM_" + teamData.LocalizedName);
					teamData.NameAbb = LocalizedTextObject.GetLocalizedText("STR_TEAM_SHORTNAME_" + teamData.LocalizedName);
					teamData.AwayAlpha = q.GetInteger("awayalpha");
					teamData.AwayBlue = q.GetInteger("awayblue");
					teamData.AwayGreen = q.GetInteger("awaygreen");
					teamData.AwayRed = q.GetInteger("awayred");
					teamData.AwayColorGroup = q.GetInteger("awaycolorgroup");
					teamData.HomeAlpha = q.GetInteger("homealpha");
					teamData.HomeBlue = q.GetInteger("homeblue");
					teamData.HomeGreen = q.GetInteger("homegreen");
					teamData.HomeRed = q.GetInteger("homered");
					teamData.HomeColorGroup = q.GetInteger("homecolorgroup");
					teamData.CaptainId = q.GetInteger("captainid");
					teamData.KickoffTakerId = q.GetInteger("kickofftakerid");
					teamData.LongGoalKickerId = q.GetInteger("longgoalkickerid");
					teamData.LongPunterId = q.GetInteger("longpunterid");
					teamData.Rank = q.GetInteger("rank");
					teamData.ShortGoalKickerId = q.GetInteger("shortgoalkickerid");
					teamData.ShortPunterId = q.GetInteger("shortpunterid");
					teamData.StadiumDataId = q.GetInteger("defaultstadiumid");
					teamData.ViceCaptainId = q.GetInteger("vicecaptainid");
					// The roster is emptied before this team's rows are added to it.
					teamData.Roster.Clear();
					teamDataList.Add(teamData);
				}
				PlayerData playerData = new PlayerData();
				playerData.id = q.GetInteger("player_id");
				playerData.PlayerBio.FirstName = q.GetString("firstname");
				playerData.PlayerBio.LastName = q.GetString("lastname");
				playerData.Attributes.Acceleration = q.GetInteger("acceleration");
				playerData.Attributes.Aggression = q.GetInteger("aggression");
				playerData.Attributes.Agility = q.GetInteger("agility");
				playerData.Attributes.Attack = q.GetInteger("attack");
				playerData.Attributes.Bravery = q.GetInteger("bravery");
				playerData.Attributes.Consistency = q.GetInteger("consistency");
				playerData.Attributes.Creativity = q.GetInteger("creativity");
				playerData.Attributes.Defense = q.GetInteger("defense");
				playerData.Attributes.Discipline = q.GetInteger("discipline");
				playerData.Attributes.Fitness = q.GetInteger("fitness");
				playerData.PlayerBio.FootPreference = q.GetString("footpreference");
				playerData.Attributes.GoalKicking = q.GetInteger("goalkicking");
				playerData.Attributes.Handling = q.GetInteger("handling");
				playerData.PlayerBio.Height = q.GetInteger("height");
				playerData.Attributes.Hooking = q.GetInteger("hooking");
				playerData.Attributes.Kicking = q.GetInteger("kickaccuracy");
				playerData.Attributes.KickingPower = q.GetInteger("kickpower");
				playerData.Attributes.LineOuts = q.GetInteger("player_lineouts");
				playerData.Attributes.Passing = q.GetInteger("passing");
				playerData.Attributes.Rucking = q.GetInteger("rucking");
				playerData.Attributes.Scrummaging = q.GetInteger("player_scrummaging");
				playerData.Attributes.Speed = q.GetInteger("speed");
				playerData.Attributes.Stamina = q.GetInteger("player_stamina");
				playerData.Attributes.Strength = q.GetInteger("strength");
				playerData.Attributes.Tackling = q.GetInteger("tackling");
				playerData.Attributes.Temperament = q.GetInteger("temperament");
				playerData.PlayerBio.Weight = q.GetInteger("weight");
				// Each preferred position goes through GetPosition, so ids above 24 are clamped to
				// 24.
				playerData.PlayerBio.Position1 = GetPosition(q.GetInteger("position1"));
				playerData.PlayerBio.Position2 = GetPosition(q.GetInteger("position2"));
				playerData.PlayerBio.Position3 = GetPosition(q.GetInteger("position3"));				
				playerData.PlayerRender.ArmAccessory = q.GetInteger("armaccessory");
				playerData.PlayerRender.LegAccessory = q.GetInteger("legaccessory");
				playerData.PlayerRender.HairAccessory = q.GetInteger("hairaccessory");
				playerData.PlayerRender.HeadAccessory = q.GetInteger("headaccessory");
				playerData.PlayerRender.HeadModel = q.GetInteger("headmodel");
				playerData.PlayerRender.HeadTexture = q.GetInteger("headtexture");
				playerData.PlayerRender.UnderArmor = q.GetInteger("underarmor");
				playerData.PlayerRender.BlendAverage = q.GetInteger("blendaverage");
				playerData.PlayerRender.BlendThick  = q.GetInteger("blendthick");
				playerData.Attributes.Health = q.GetInteger("health");
				

				// Each role id is checked against each player, so one player can fill several
				// roles. A role with no matching row keeps the TeamData default.
				if (playerData.id == curTeam.CaptainId)
				{
					curTeam.Captain = playerData;
				}
				
				if (playerData.id == curTeam.ViceCaptainId)
				{
					curTeam.ViceCaptain = playerData;
				}
				
				if (playerData.id == curTeam.ShortPunterId)
				{
					curTeam.ShortPunter = playerData;
				}
				
				if (playerData.id == curTeam.ShortGoalKickerId)
				{
					curTeam.ShortGoalKicker = playerData;
				}
				
				if (playerData.id == curTeam.LongPunterId)
				{
					curTeam.LongPunter = playerData;
				}
				
				if (playerData.id == curTeam.LongGoalKickerId)
				{
					curTeam.LongGoalKicker = playerData;
				}
				
				if (playerData.id == curTeam.KickoffTakerId)
				{
					curTeam.KickOffTaker = playerData;
				}				

				TeamPlayerLink teamplayerlink = new TeamPlayerLink();
				teamplayerlink.id = q.GetInteger("tpl_id");
				teamplayerlink.teamId = team_id;
				teamplayerlink.player = playerData;
				// The link's position id is what Init1 and Init2 match against the inspector
				// player numbers.
				teamplayerlink.position = GetPosition(q.GetInteger("positionid"));
				
				curTeam.Roster.Add(teamplayerlink);
			}
			// Overall is the integer mean of GetOverallForPosition(j+1) over the first 15 links at
			// most, in roster order. Example: 20 links whose first 15 sum to 1200 give 1200/15 =
			// 80, and an empty roster stays at 0 because the division is skipped.
			for (int i = 0; i < teamDataList.Count; ++i)
			{
				Roster roster = teamDataList[i].Roster;
				int overall = 0;
				int maxRoster = roster.Count;
				if (roster.Count > 15) 
				{ 
					maxRoster = 15;
				} 
				
				for (int j = 0; j < maxRoster; ++j) 
				{ 
					overall = overall + roster[j].player.GetOverallForPosition(j+1); 
				}
				
				if (maxRoster != 0) 
				{ 
					overall = overall / maxRoster; 
				}
				
				teamDataList[i].Overall = overall;
			}
			// The query is released only after all rows are read. The single yield follows the
			// release.
			q.Release();			
			yield return null;
		}

		/// <summary>
		/// Ids above 24 map to 24, for example 30 becomes 24, while ids of 24 or below are used as
		/// they are. The Dictionary indexer throws KeyNotFoundException for any id that
		/// LoadPosition did not add.
		/// </summary>
		public Position GetPosition(int id)
		{
			int index = id;

			if (id > 24)
            {
                index = 24;
            }

			return positionDict[index];
		}

		/// <summary>
		/// Rebuilds the position map from every row of the positions table. A repeated id
		/// overwrites the earlier entry.
		/// </summary>
		private void LoadPosition()
		{
			positionDict.Clear();
			
			string selectQuery = "SELECT * FROM positions;";
			
			SQLiteQuery p = selectQuery.ToSQL(DatabaseManager.GetGameDatabase());			
			while(p.Step())
			{
				Position position = new Position();
				position.id = p.GetInteger("id");
				position.name = p.GetString("name");
				position.alpha = p.GetInteger("alpha");
				position.blue = p.GetInteger("blue");
				position.green = p.GetInteger("green");
				position.red = p.GetInteger("red");
				position.shortname = p.GetString("shortname");
				
				// The indexer assignment adds a new id or replaces one already present, so loading
				// never fails on a duplicate.
				positionDict[position.id] = position;
			}
			
			p.Release();
		}

        /// <summary>
        /// Drops every reference the setup holds and empties the list, dictionary and rosters
        /// first. The rosters are cleared before being nulled, so they are expected to have been
        /// set by Init1 by this point.
        /// </summary>
        public void OnDestroy()
        {
            this.players = null;
            this.pitchMaterial = null;
            this.Stadium = null;
            this.homeJerseyObject = null;
            this.awayJerseyObject = null;
            this.homeTeamData = null;
            this.awayTeamData = null;
            this.homeJersey = null;
            this.awayJersey = null;
            this.homeTeamPlayerLinks.Clear();
            this.homeTeamPlayerLinks = null;
            this.awayTeamPlayerLinks.Clear();
            this.awayTeamPlayerLinks = null;
            this.teamDataList.Clear();
            this.teamDataList = null;
            this.positionDict.Clear();
            this.positionDict = null;
        }
	}
}
