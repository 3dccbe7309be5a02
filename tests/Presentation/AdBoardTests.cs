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
	}
}
