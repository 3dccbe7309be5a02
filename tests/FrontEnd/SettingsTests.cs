using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The settings screen: four panels of bars over the game options, saved with B.
	public class SettingsTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			DatabaseManager.CleanupProfileDatabase();
			world.Dispose();
		}

		// A panel of the settings screen: its widget, and one bar for each setting it holds.
		static T Panel<T>(SettingsViewController settings, string field, EditableBar.EditableBarType type, int bars) where T : MonoBehaviour
		{
			T panel = FrontEndWorld.Child<T>(settings, field);
			panel.gameObject.AddComponent<Button>();
			panel.transform.localPosition = new Vector3(0f, -100f * settings.transform.childCount, 0f);
			GameObject[] buttons = new GameObject[bars];
			for (int i = 0; i < bars; i++)
			{
				EditableBar bar = FrontEndWorld.Child<EditableBar>(panel, "Bar" + i);
				bar.gameObject.AddComponent<Button>();
				bar.NameLabels = new UILabel[0];
				bar.ValueLabels = new UILabel[0];
				bar.CheckIcons = new UISprite[0];
				bar.Stat = i;
				FrontEndWorld.Bind(bar, "type", type);
				buttons[i] = bar.gameObject;
			}
			FrontEndWorld.Bind(panel, "buttons", buttons);
			FrontEndWorld.Bind(settings, field, panel);
			return panel;
		}

		// The settings screen with its four panels, as its prefab holds them.
		void Settings()
		{
			SettingsViewController settings = world.Screen<SettingsViewController>(RUGBY_SCREENS.Settings);
			Panel<SettingsVisualViewController>(settings, "VisualSettingsPanel", EditableBar.EditableBarType.Toggle, 5);
			Panel<SettingsAudioViewController>(settings, "AudioSettingsPanel", EditableBar.EditableBarType.Percentage, 3);
			Panel<SettingsCameraViewController>(settings, "CameraSettingsPanel", EditableBar.EditableBarType.CheckBox, 2);
			Panel<SettingsGamePlayViewController>(settings, "GameplaySettingsPanel", EditableBar.EditableBarType.Toggle, 6);
			world.Push(RUGBY_SCREENS.Settings);
		}

		// Left held on the focused bar for a number of frames.
		void HoldLeft(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				world.Stack.GUIControl.SendInput(new InputData { type = InputType.dPad, axis = new Vector2(-1f, 0f), oldAxis = new Vector2(-1f, 0f) });
				EngineHost.Frame();
			}
		}

		void Edit(string panel, params Vector2[] moves)
		{
			Widget settings = world.Stack.GetPanelInStack(RUGBY_SCREENS.Settings);
			settings.GetComponent<WidgetPanel>().CurrentSelected = FrontEndWorld.Part<Widget>(settings, panel);
			world.Press(InputType.aButton);
			foreach (Vector2 move in moves)
			{
				world.Move(move);
			}
			world.Press(InputType.bButton);
		}

		[Fact]
		public void PanelsChangeTheOptionsAndBSavesThemToTheProfile()
		{
			// The profile the title sets up, which the settings are saved to.
			world.LoadRoster();
			bool changed = false;
			GameEventManager.Instance.AddEventListener<SettingsChanged>(e => changed = true);
			Settings();

			// Offside markers off, knock-ons off, the end-on camera, and the commentary turned down
			// while left is held.
			Edit("VisualSettingsPanel", new Vector2(1f, 0f));
			Edit("GameplaySettingsPanel", new Vector2(1f, 0f));
			Edit("CameraSettingsPanel", new Vector2(-1f, 0f));
			world.Choose(RUGBY_SCREENS.Settings, "AudioSettingsPanel");
			HoldLeft(60);
			world.Press(InputType.bButton);

			// B from the panel choice saves, tells the game and leaves.
			world.Press(InputType.bButton);
			EngineHost.Run(2f);
			GameOptions options = GameManager.GetInstance().GetGameOptions();
			Assert.False(options.OffsideMarkersEnabled);
			Assert.False(options.KnockOnsEnabled);
			Assert.True(options.ForwardPassingEnabled);
			Assert.Equal(GameSettings.CameraSettings.END_ON, options.CurrentCameraSettings);
			Assert.InRange(options.CommentaryVolume, 0.5f, 0.99f);
			Assert.Equal(1f, options.MusicVolume);
			Assert.True(changed);
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.Settings));

			// What was saved comes back from the profile.
			GameManager.GetInstance().SetGameOptions(new GameOptions());
			GameDataManager.LoadUserSettingsFromDB(FrontEndDataManager.GetInstance().GetUserName(), DatabaseManager.GetUserProfileDatabase());
			Assert.False(GameManager.GetInstance().GetGameOptions().OffsideMarkersEnabled);
			Assert.Equal(GameSettings.CameraSettings.END_ON, GameManager.GetInstance().GetGameOptions().CurrentCameraSettings);
		}

		[Fact]
		public void SavedVolumesAreAppliedWhenTheProfileIsReadBack()
		{
			world.LoadRoster();
			Settings();

			// The commentary a little down, the SFX off, the music a little down; B saves them.
			world.Choose(RUGBY_SCREENS.Settings, "AudioSettingsPanel");
			HoldLeft(20);
			world.Move(new Vector2(0f, -1f));
			HoldLeft(200);
			world.Move(new Vector2(0f, -1f));
			HoldLeft(40);
			world.Press(InputType.bButton);
			world.Press(InputType.bButton);
			EngineHost.Run(2f);

			// A restart: a new audio controller at full volume, fresh options, and the profile read
			// back as the title loads it.
			Object.DestroyImmediate(AudioController.Instance.gameObject);
			GameManager.GetInstance().SetGameOptions(new GameOptions());
			world.LoadRoster();
			GameOptions options = GameManager.GetInstance().GetGameOptions();
			Assert.InRange(options.MusicVolume, 0.5f, 0.99f);
			Assert.Equal(options.MusicVolume, AudioController.GetCategory(AudioCategories.USER_MUSIC.ToString()).Volume);
			Assert.Equal(0f, AudioController.GetCategory(AudioCategories.USER_SFX.ToString()).Volume);
			Assert.InRange(options.CommentaryVolume, 0.5f, 0.99f);
			Assert.Equal(options.CommentaryVolume, AudioController.GetCategory(AudioCategories.USER_SPEECH.ToString()).Volume);
		}
	}
}
