using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.AdBoards;
using PELRILOR.Rugby.Gameplay;
using Tests.Shared;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The pitch-side boards of a stadium: the back-end managers the match scene starts (the frame
	// updates, the ad board manager), the tunables, the game database, and the stadium's boards
	// under the object tagged "Adboards", set up as the referee sets them up.
	public class AdBoardTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "presentation-adboards-" + Guid.NewGuid());
		readonly string savedPersistentPath = EngineHost.PersistentDataPath;

		public AdBoardTests()
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = folder;
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			EngineHost.Reset();
			GameEventManager.DestroyInstance();
			DatabaseManager.CleanupGameDatabase();
			EngineHost.PersistentDataPath = savedPersistentPath;
			Directory.Delete(folder, true);
		}

		[Fact]
		public void StadiumConfigurationComesFromTheDatabaseAndEachTransitionRunsOverTime()
		{
			GameEventManager.CreateInstance();
			GameObject managers = new GameObject("BackendManagers");
			managers.AddComponent<FrameUpdateManager>();
			AdBoardManager manager = managers.AddComponent<AdBoardManager>();
			// Ads held half a second and changed in a quarter.
			Tunables tunables = new GameObject("TunablesManager").AddComponent<TunablesManager>().CoreTunables;
			tunables.AdBoardHoldTime = 0.5f;
			tunables.AdBoardTransitionTime = 0.25f;
			GameDatabaseTests.InitGameDatabase();
			GameObject stadium = new GameObject("Adboards") { tag = "Adboards" };
			for (int i = 3; i >= 1; i--)
			{
				GameObject board = new GameObject("ad0" + i);
				board.transform.parent = stadium.transform;
				board.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/AdBoard")) { name = "ad01" };
			}

			// The scene's first frame, then what the referee does for a stadium with the Aviva pads.
			EngineHost.Frame();
			Assert.True(manager.LoadConfiguration("Aviva"));
			manager.LoadTextures1();
			while (!manager.IsLoaded())
			{
				EngineHost.Frame();
			}
			manager.LoadTextures2();
			manager.Init();

			AdBoardConfiguration configuration = (AdBoardConfiguration)typeof(AdBoardManager).GetField("adBoardConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
			List<string> advertisers = new List<string>();
			while (configuration.MoveNext())
			{
				advertisers.Add(((AdBoard)configuration.Current).Name);
			}
			Assert.Equal(new[] { "Orchard Cider", "Brightfield Energy", "Kettle & Co Tea", "Ironmark Tools", "Quickstep Boots", "Lowtide Surf", "Northvale Bank", "Harbourlight Ales" }, advertisers);
			// The configuration's effect (0, STATIC) applies, and the boards run in name order.
			Assert.Equal(TransitionType.STATIC, manager.Effect);
			AdBoardController[] boards = stadium.GetComponentsInChildren<AdBoardController>();
			Assert.Equal(3, boards.Length);

			Material shown = boards[0].Material;
			Dictionary<TransitionType, Vector2> scrolls = new Dictionary<TransitionType, Vector2>
			{
				{ TransitionType.SCROLL_UP, new Vector2(0f, 1f) }, { TransitionType.UP_RAND, new Vector2(0f, 1f) },
				{ TransitionType.SCROLL_DOWN, new Vector2(0f, -1f) }, { TransitionType.DOWN_RAND, new Vector2(0f, -1f) },
				{ TransitionType.SCROLL_LEFT, new Vector2(1f, 0f) }, { TransitionType.LEFT_RAND, new Vector2(1f, 0f) },
				{ TransitionType.SCROLL_RIGHT, new Vector2(-1f, 0f) }, { TransitionType.RIGHT_RAND, new Vector2(-1f, 0f) },
			};
			// From the last to the first, so that each one is a change of effect (which restarts the boards).
			TransitionType[] effects = (TransitionType[])Enum.GetValues(typeof(TransitionType));
			Array.Reverse(effects);
			foreach (TransitionType effect in effects)
			{
				manager.Effect = effect;
				bool moving = false;
				bool scrolledPart = false;
				bool blendedPart = false;
				for (int frame = 0; frame < 90; frame++)
				{
					EngineHost.Frame();
					moving |= !boards[0].IsIdle;
					scrolledPart |= shown.GetFloat("_Scroll") > 0f && shown.GetFloat("_Scroll") < 1f;
					blendedPart |= shown.GetFloat("_Blend") > 0f && shown.GetFloat("_Blend") < 1f;
				}
				// Each change is over and the board waits for the next one.
				Assert.True(boards[0].IsIdle, effect.ToString());
				if (effect == TransitionType.STATIC)
				{
					// A static change swaps the ad at once.
					Assert.False(moving);
					Assert.Equal(1f, shown.GetFloat("_Blend"));
				}
				else if (effect == TransitionType.CROSS_FADE)
				{
					Assert.True(blendedPart);
				}
				else
				{
					Assert.True(moving && scrolledPart, effect.ToString());
					Vector2 direction;
					if (scrolls.TryGetValue(effect, out direction))
					{
						Assert.Equal(direction, new Vector2(shown.GetFloat("_DirectionX"), shown.GetFloat("_DirectionY")));
					}
				}
			}

			// A random effect is drawn from the fades and circles each time a board asks.
			manager.Effect = TransitionType.RANDOM;
			Assert.Contains(manager.Effect, new[] { TransitionType.FADE, TransitionType.CIRCLE });
			manager.Effect = TransitionType.RANDOM_SEQ;
			Assert.Contains(manager.Effect, new[] { TransitionType.FADE_SEQ, TransitionType.CIRCLE_SEQ });
		}

		[Fact]
		public void AStadiumWithMoreBoardsThanTheFirstGuessLoadsThemAll()
		{
			GameEventManager.CreateInstance();
			AdBoardManager manager = new GameObject("BackendManagers").AddComponent<AdBoardManager>();
			GameDatabaseTests.InitGameDatabase();
			// A configuration of 67 boards, one past the 66 the layout starts with, from the shipped advertisers.
			DatabaseManager.Execute(DatabaseManager.GetGameDatabase(), "INSERT INTO adboardconfig (id, name, effect) VALUES (99, 'Big', 0);");
			for (int i = 0; i < 67; i++)
			{
				DatabaseManager.Execute(DatabaseManager.GetGameDatabase(), "INSERT INTO adboardlayout (configid, boardid, boardindex) VALUES (99, ?, ?);", i % 12 + 1, i);
			}

			Assert.True(manager.LoadConfiguration("Big"));
			manager.LoadTextures1();
			while (!manager.IsLoaded())
			{
				EngineHost.Frame();
			}
			manager.LoadTextures2();

			AdBoardConfiguration configuration = (AdBoardConfiguration)typeof(AdBoardManager).GetField("adBoardConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
			List<AdBoard> boards = new List<AdBoard>();
			while (configuration.MoveNext())
			{
				boards.Add((AdBoard)configuration.Current);
			}
			Assert.Equal(67, boards.Count);
			Assert.DoesNotContain(null, boards);
		}

		[Fact]
		public void EachCrossFadeBlendsFromTheAdShownToTheNextOne()
		{
			GameEventManager.CreateInstance();
			GameObject managers = new GameObject("BackendManagers");
			managers.AddComponent<FrameUpdateManager>();
			AdBoardManager manager = managers.AddComponent<AdBoardManager>();
			// Three ads as the manager's asset holds them, each cross-faded to the next.
			Texture[] ads = new Texture[3];
			for (int i = 0; i < ads.Length; i++)
			{
				ads[i] = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "ad" + i };
			}
			Tests.FrontEnd.FrontEndWorld.Bind(manager, "adTextures", ads);
			Tunables tunables = new GameObject("TunablesManager").AddComponent<TunablesManager>().CoreTunables;
			tunables.AdBoardHoldTime = 0.5f;
			tunables.AdBoardTransitionTime = 0.25f;
			tunables.OverrideAdBoardEffect = true;
			tunables.AdBoardEffect = TransitionType.CROSS_FADE;
			GameObject stadium = new GameObject("Adboards") { tag = "Adboards" };
			GameObject board = new GameObject("ad01");
			board.transform.parent = stadium.transform;
			board.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/AdBoard")) { name = "ad01" };
			EngineHost.Frame();
			manager.Init();

			// The ad that fills most of the board, frame by frame, as it changes.
			Material shown = stadium.GetComponentInChildren<AdBoardController>().Material;
			List<Texture> seen = new List<Texture>();
			for (int frame = 0; frame < 1200 && seen.Count < 5; frame++)
			{
				EngineHost.Frame();
				Texture dominant = shown.GetTexture(shown.GetFloat("_Blend") < 0.5f ? "_MainTex" : "_SecondTex");
				if (seen.Count == 0 || seen[seen.Count - 1] != dominant)
				{
					seen.Add(dominant);
				}
			}
			// Each fade goes from the ad on show to the next in the queue, never back to an older one.
			Assert.Equal(new[] { ads[0], ads[1], ads[2], ads[0], ads[1] }, seen);
		}
	}
}
