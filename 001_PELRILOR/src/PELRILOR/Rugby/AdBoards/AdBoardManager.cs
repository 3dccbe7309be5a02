/*
 * Drives the stadium advertising boards. It loads a board configuration and its texture layout
 * from the game database, gathers an AdBoardController for every child of the object tagged
 * "Adboards", and pushes textures, hold time and transition duration to them. Init builds the
 * controller list once, sorted by the number at the end of each board's name, then picks an
 * effect; assigning a new Effect reloads every board. Each gameplay frame UpdateBoards advances
 * all controllers, and pause events switch them off and on. The live instance is published through
 * Instance from Awake until OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.AdBoards
{
  public class AdBoardManager : MonoBehaviour
  {
    private static AdBoardManager instance = null;

    /// <summary>
    /// Replaced only when a configuration query returns a row whose layout has at least one board;
    /// otherwise the previous one is kept.
    /// </summary>
    private AdBoardConfiguration adBoardConfiguration;

    /// <summary>
    /// Texture set shared by the boards; filled from the configuration by LoadTextures2, or by Init
    /// from an ad01 material when it is null.
    /// </summary>
    [SerializeField]
    private Texture[] adTextures = null;

    /// <summary>
    /// Built once by Init and kept sorted by the trailing number of each board's name; it stays
    /// null until then, and every loop over it checks for that.
    /// </summary>
    private AdBoardController[] adBoardControllers = null;

    [SerializeField]
    private float holdTime = 1;

    [SerializeField]
    private float transitionDuration = 1;

    /// <summary>
    /// Awake resets this to the unset marker, which the Effect getter reads as STATIC.
    /// </summary>
    [SerializeField]
    private TransitionType effectType = (TransitionType)INVALID_INITIALIZER;

    private class AdboardSorterByName : IComparer<AdBoardController>
    {
      /// <summary>
      /// Reads the decimal digits at the end of the name, walking backwards: for "Board12" it takes
      /// '2' and then '1' to give 12. A name without trailing digits gives 0, so such boards sort
      /// to the front.
      /// </summary>
      private int GetAdNum( string s )
      {
        int num = 0;
        int powersOf10 = 1;
        int i = s.Length;

        while( i > 0 && Char.IsDigit( s, --i ) )
        {
          num += powersOf10 * (s[i] - '0');
          powersOf10 *= 10;
        }
        return num;
      }

      /// <summary>
      /// Boards compare by that number only, so boards with equal numbers end up in no defined
      /// order after Array.Sort.
      /// </summary>
      public int Compare(AdBoardController a, AdBoardController b)
      {
        int x = GetAdNum(a.name);
        int y = GetAdNum(b.name);
        return x.CompareTo(y);
      }
    }

    public static AdBoardManager Instance
    {
      get { return instance; }
    }

    public static bool Exists
    {
      get { return instance != null; }
    }

    public float HoldTime
    {
      get { return this.holdTime; }
      // A changed value is copied to every controller at once; assigning the same value does
      // nothing.
      set
      {
        if (this.holdTime != value)
        {
          this.holdTime = value;
          if (adBoardControllers != null)
          {
            for (int i = 0; i < adBoardControllers.Length; i++)
            {
              AdBoardController controller = adBoardControllers[i];
              controller.holdTime = this.holdTime;
            }
          }
        }
      }
    }

    public float TransitionDuration
    {
      get { return this.transitionDuration; }
      // Like HoldTime, a change reaches every existing controller immediately.
      set
      {
        if (this.transitionDuration != value)
        {
          this.transitionDuration = value;
          if (adBoardControllers != null)
          {
            for (int i = 0; i < adBoardControllers.Length; i++)
            {
              AdBoardController controller = adBoardControllers[i];
              controller.transitionDuration = this.transitionDuration;
            }
          }
        }
      }
    }

    /// <summary>
    /// RANDOM and RANDOM_SEQ are resolved on every read by Util.GetRandomEnumRange over the
    /// FADE..CIRCLE or FADE_SEQ..CIRCLE_SEQ range, and the unset marker reads as STATIC; any other
    /// value is returned as stored.
    /// </summary>
    public TransitionType Effect
    {
      get
      {
        switch (effectType)
        {
          case TransitionType.RANDOM:
            return Util.GetRandomEnumRange<TransitionType>((int)TransitionType.FADE, (int)TransitionType.CIRCLE);

          case TransitionType.RANDOM_SEQ:
            return Util.GetRandomEnumRange<TransitionType>((int)TransitionType.FADE_SEQ, (int)TransitionType.CIRCLE_SEQ);

          case (TransitionType)INVALID_INITIALIZER:
            return TransitionType.STATIC;
        }

        return effectType;
      }
      // The raw value is stored, so a random setting stays random for later reads; the boards are
      // reloaded only when the stored value actually changes.
      set
      {
        if (value != effectType)
        {
          effectType = value;
          LoadAllBoards();
        }
      }
    }

    /// <summary>
    /// Defaults applied by Start; Init later replaces them with the values from Tunables.
    /// </summary>
    private const float AdBoardHoldTime = 10f;

    private const float AdBoardTransitionTime = 0.75f;

    /// <summary>
    /// Cast to TransitionType to mark an effect that has not been chosen.
    /// </summary>
    private const int INVALID_INITIALIZER = -1;

    private void Awake()
    {
      instance = this;

      // Use this as a way to signify that the effect was not explicitly specified. This takes priority
      // over the one used in the configuration file for debug purposes.
      effectType = (TransitionType)INVALID_INITIALIZER;
		
      // Listen for when the game is paused.
      GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
    }
    private void Start()
    {
      // These write the fields, not the properties, so controllers only receive the values the
      // next time LoadAllBoards runs.
      holdTime = AdBoardHoldTime;
      transitionDuration = AdBoardTransitionTime;
      FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, UpdateBoards);
    }
    
    /// <summary>
    /// Releases the configuration's resources, drops the texture and controller references, and
    /// unregisters the frame update added in Start.
    /// </summary>
    private void OnDestroy()
    {
      if (adBoardConfiguration != null)
      {
        adBoardConfiguration.ReleaseResources();
      }
      adBoardConfiguration = null;

      if (adTextures != null)
      {
        for (int i = 0; i < adTextures.Length; i++)
        {
          adTextures[i] = null;
        }
      }
      adTextures = null;

      if (adBoardControllers != null)
      {
        for (int i = 0; i < adBoardControllers.Length; i++)
        {
          adBoardControllers[i] = null;
        }
      }
      adBoardControllers = null;

      FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, UpdateBoards);

			// The pause listener is removed only if GameEventManager still exists.
			if (GameEventManager.Exists())
				GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);

      instance = null;
    }
		
		
		/// <summary>
		/// Called when game pauses
		/// </summary>
		void OnPauseChange(GamePauseChange evt)
		{
			// Pausing turns every board off and unpausing turns them back on; nothing happens
			// before Init has built the controller list.
			if (adBoardControllers != null)
			{
				for (int i = 0; i < adBoardControllers.Length; i++)
				{
					AdBoardController controller = adBoardControllers[i];
					controller.IsEnabled = !evt.Paused;
				}
			}
		}
	
    /// <summary>
    /// Fills config with one AdBoard per layout row for config.ID, in boardindex order. It returns
    /// true only if at least one row was read, and returns false when no game database is
    /// available.
    /// </summary>
    bool LoadLayout(AdBoardConfiguration config)
    {
      SQLiteDB gameDB = DatabaseManager.GetGameDatabase();
      if (gameDB == null)
        return false;

      // Start off larger than we will likely need.
      config.Length = 66;
      string layoutQueryStr = "SELECT texture, name FROM adboard JOIN adboardlayout ON adboard.id = adboardlayout.boardid AND configid = " + config.ID + " ORDER BY boardindex ASC";
      SQLiteQuery layoutQuery = layoutQueryStr.ToSQL(gameDB);
      int count = 0;
      while (layoutQuery.Step())
      {
        // Check capacity and increment.
        if (count >= config.Length)
        {
          // Capacity grows by 12 whenever the next row would not fit; for example, the 67th row
          // raises it from 66 to 78.
          config.Length += 12;
        }

        config[count] = new AdBoard
        { Path = layoutQuery.GetString("texture"), Name = layoutQuery.GetString("name") };
        count++;
      }
      layoutQuery.Release();

      // Trims the length to the number of rows actually read.
      config.Length = count;

      return (count > 0);
    }

    /// <summary>
    /// Only the first returned row is used, because the loop breaks after one pass. That
    /// configuration becomes current only if its layout has rows, and the return value says whether
    /// it did.
    /// </summary>
    bool LoadConfigFromQuery(string configQueryString)
    {
      SQLiteDB gameDB = DatabaseManager.GetGameDatabase();
      if (gameDB == null)
        return false;

      bool result = false;
      SQLiteQuery configQuery = configQueryString.ToSQL(gameDB);
      while(configQuery.Step())
      {
        AdBoardConfiguration config = new AdBoardConfiguration();
        config.ID = configQuery.GetInteger("id");
        config.Name = configQuery.GetString("name");
        // The database stores the effect as an integer, which is cast straight to TransitionType.
        config.Effect = (TransitionType)configQuery.GetInteger("effect");
        if ((result = LoadLayout(config)) == true)
        {
          adBoardConfiguration = config;
        }
        break;
      }
      configQuery.Release();
      return result;
    }
    
    /// <summary>
    /// Checks if the loaded ad board config and textures are fully loaded.
    /// </summary>
    public bool IsLoaded()
    {
      // Make sure we have a config first.
      if (adBoardConfiguration == null)
        return false;

      // Now check that all the textures are fully loaded.
      if (adBoardConfiguration.IsLoaded())
        return true;

      return false;
    }

    /// <summary>
    /// Does nothing until a configuration has been loaded.
    /// </summary>
    public void LoadTextures1()
    {
      // Sanity check
      if (adBoardConfiguration == null)
      {
        return;
      }

      adBoardConfiguration.LoadTextures();
    }

    public void LoadTextures2()
    {
      // Sanity check
      if (adBoardConfiguration == null)
      {
        return;
      }

      adBoardConfiguration.CacheTextures();

      // This copy is the step that makes the configuration's textures available to the boards and
      // to Init's texture checks.
      adTextures = adBoardConfiguration.Textures;
    }

    /// <summary>
    /// Selects a configuration by numeric id; Init falls back to id 1.
    /// </summary>
    public bool LoadConfiguration( int id )
    {
      string queryStr = "SELECT id, name, effect FROM adboardconfig WHERE id=" + id + " ORDER BY name ASC;";
      return LoadConfigFromQuery( queryStr );
    }
    
    public bool LoadConfiguration( string configName )
    {
      // A null name becomes empty, and each single quote is doubled so the name stays inside the
      // SQL string literal.
      string safeName = (configName ?? string.Empty).Replace("'", "''");
      string queryStr = "SELECT id, name, effect FROM adboardconfig WHERE name='" + safeName + "' ORDER BY name ASC;";
      return LoadConfigFromQuery( queryStr );
    }

    /// <summary>
    /// The main body runs only once, while an object tagged "Adboards" exists and no controller
    /// list has been built. Later calls only refresh the hold and transition fields, which reach
    /// the boards at the next LoadAllBoards.
    /// </summary>
    public void Init()
    {
      holdTime = Tunables.GetInstance().AdBoardHoldTime;
      transitionDuration = Tunables.GetInstance().AdBoardTransitionTime;
      
      // We only do this once, as our boards will stay fixed in place.
      GameObject parentBoardsObj = GameObject.FindGameObjectWithTag("Adboards");
      if (parentBoardsObj != null && adBoardControllers == null)
      {
        // Without textures, configuration 1 is loaded so its effect can be used below; this does
        // not load its textures.
        if (adTextures == null || adTextures.Length == 0)
        {
          LoadConfiguration(1);
        }

        List<AdBoardController> controllers = new List<AdBoardController>();
        // GetComponentsInChildren includes the parent itself, which the name check below skips,
        // together with any child that shares its name.
        Transform[] plaquettes = parentBoardsObj.GetComponentsInChildren<Transform>();
        foreach (Transform childTransform in plaquettes)
        {
          GameObject gameObject = childTransform.gameObject;
          if (    gameObject != null
               && gameObject.name != parentBoardsObj.name
             )
          {
            AdBoardController controller = gameObject.GetComponent(typeof(AdBoardController)) as AdBoardController;
            // A board without a controller gets one added here.
            if (controller == null)
            {
              controller = gameObject.AddComponent<AdBoardController>();

              // Only for ad hoc previewing with ad01? textures mapped to the editor boards directly. 
              if (adTextures == null)
              {
                // assume texture is stored as ad01, ad02 ... in material we try to cache if we can.
                Material[] materials = controller.renderer.materials;
                if (materials != null && materials.Length > 0)
                {
                  for (int i = 0; i < materials.Length; i++)
                  {
                    Material material = materials[i];
                    // Only the first material whose name contains ad01 is used, giving a
                    // one-texture set, which forces STATIC below.
                    if (material && material.name.IndexOf("ad01") > -1)
                    {  
                      // cache it.
                      adTextures = new Texture[] { material.GetTexture("_MainTex") };
                      break;
                    }
                  }
                }
              }
            }
            controllers.Add(controller);
          }
        }
        // If no boards were found the list stays null, so a later Init call searches again.
        if (controllers.Count > 0)
        {
          adBoardControllers = controllers.ToArray();
          Array.Sort(adBoardControllers, new AdboardSorterByName());

          // Effect priority is: fewer than two textures forces STATIC, then the Tunables override,
          // then the configuration's effect. If none applies, Effect is not assigned and the
          // boards get no textures here. Assigning Effect is what loads the boards, and only when
          // the value differs from the stored one.
          if (adTextures == null || adTextures.Length <= 1)
          {
            Effect = TransitionType.STATIC;
          }
          else if (Tunables.GetInstance().OverrideAdBoardEffect)
          {
            Effect = Tunables.GetInstance().AdBoardEffect;
          }
          else if (adBoardConfiguration != null)
          {
            Effect = adBoardConfiguration.Effect;
          }

          for (int i = 0; i < adBoardControllers.Length; i++)
          {
            adBoardControllers[i].IsEnabled = true;
          }
        }
      }
    }

    /// <summary>
    /// Registered in Start under the gameplay update group; advances each board's effect by the
    /// frame delta.
    /// </summary>
    private void UpdateBoards(float delta)
    {
      if (adBoardControllers != null)
      {
        for (int i = 0; i < adBoardControllers.Length; i++)
        {
          adBoardControllers[i].UpdateEffect(delta);
        }
      }
    }

    /// <summary>
    /// Returns true when there are no controllers.
    /// </summary>
    private bool CheckForAllBoardsIdle()
    {
      bool all = true;
      if (adBoardControllers != null)
      {
        for (int i = 0; i < adBoardControllers.Length; i++)
        {
          AdBoardController controller = adBoardControllers[i];
          all &= controller.IsIdle;
        }
      }
      return all;
    }

    /// <summary>
    /// Gives each board the texture set plus the current hold and transition times; without
    /// textures, only the timings are pushed.
    /// </summary>
    private void LoadAllBoards()
    {
      if (adBoardControllers != null)
      {
        for (int i = 0; i < adBoardControllers.Length; i++)
        {
          AdBoardController controller = adBoardControllers[i];
          if (adTextures != null && adTextures.Length > 0)
          {
            // Try to preserve the bonus boards as those will be set according to bonus calls
            if (Effect == TransitionType.BONUS_STATIC)
            {
              // Under BONUS_STATIC each board gets just its own single texture, picked by the same
              // index modulo the texture count.
              controller.LoadAds(new Texture[] { adTextures[i % adTextures.Length] });
            }
            else
            {
              controller.LoadAds(adTextures);
            }
            // Starting at index i modulo the texture count staggers neighbouring boards; with 3
            // textures and 5 boards the start indices are 0, 1, 2, 0, 1.
            controller.SetAdByIndex(i % adTextures.Length);
          }

          controller.holdTime = holdTime;
          controller.transitionDuration = transitionDuration;
        }
      }
    }
    

    /// <summary>
    /// Coroutine that checks once per frame until every board reports idle; with no controllers it
    /// ends at once.
    /// </summary>
    private IEnumerator WaitAllBoardsIdle()
    {
      bool allBoardsIdle;
      do
      {
        allBoardsIdle = CheckForAllBoardsIdle();
        if (! allBoardsIdle)
          yield return null;
      } while ( !allBoardsIdle );
    }
  }
}
