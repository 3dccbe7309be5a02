using PELRILOR;
using PELRILOR.Rugby;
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
			SettingsViewController settings = world.Screen<SettingsViewController>(RUGBY_SCREENS.Settings);
			Panel<SettingsVisualViewController>(settings, "VisualSettingsPanel", EditableBar.EditableBarType.Toggle, 5);
			Panel<SettingsAudioViewController>(settings, "AudioSettingsPanel", EditableBar.EditableBarType.Percentage, 3);
			Panel<SettingsCameraViewController>(settings, "CameraSettingsPanel", EditableBar.EditableBarType.CheckBox, 2);
			Panel<SettingsGamePlayViewController>(settings, "GameplaySettingsPanel", EditableBar.EditableBarType.Toggle, 6);
			bool changed = false;
			GameEventManager.Instance.AddEventListener<SettingsChanged>(e => changed = true);
			world.Push(RUGBY_SCREENS.Settings);

			// Offside markers off, knock-ons off, the end-on camera, and the commentary turned down
			// while left is held.
			Edit("VisualSettingsPanel", new Vector2(1f, 0f));
			Edit("GameplaySettingsPanel", new Vector2(1f, 0f));
			Edit("CameraSettingsPanel", new Vector2(-1f, 0f));
			Widget live = world.Stack.GetPanelInStack(RUGBY_SCREENS.Settings);
			live.GetComponent<WidgetPanel>().CurrentSelected = FrontEndWorld.Part<Widget>(live, "AudioSettingsPanel");
			world.Press(InputType.aButton);
			for (int i = 0; i < 60; i++)
			{
				world.Stack.GUIControl.SendInput(new InputData { type = InputType.dPad, axis = new Vector2(-1f, 0f), oldAxis = new Vector2(-1f, 0f) });
				EngineHost.Frame();
			}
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
	}
}
