/*
 * Builds a bare engine scene by hand, with a GameEventManager, a GameManager and a UiSfxManager
 * whose serialized fields are set through FrontEndWorld.Bind, then fires menu events and checks
 * which audio objects play and at what volume or pitch. The first test goes through the one-shots,
 * the overlay pausing the music, its fade-out, the pause menu's music and the settings bars. The
 * second checks music turned to zero and straight back up before its fade ends. Each test resets
 * EngineHost and destroys the event manager in its finally, so no scene or listener reaches the
 * next test.
 */
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using PELRILOR.SystemEvents;
using Tests.FrontEnd;
using UnityEngine;
using Xunit;

namespace Tests.Audio
{
	// The menus' sounds and music as the scene's UiSfxManager plays them once ManagerInitializer has
	// handed it the game events, and the audio settings panel setting the player's volumes.
	public class MenuAudioTests
	{
		/// <summary>
		/// LastOrDefault rather than Single because an ID can be playing more than once, such as
		/// the two clicks; it returns null when nothing with that ID plays, which the asserts below
		/// read as stopped.
		/// </summary>
		static AudioObject Playing(string audioID)
		{
			return AudioController.GetPlayingAudioObjects(true).LastOrDefault(audioObject => audioObject.audioID == audioID);
		}

		/// <summary>
		/// Volume is only read here for the slider, whose sound takes it as its item volume (0.3
		/// below).
		/// </summary>
		static void Fire(UiSfxManager.UIEventType type, float volume = 0f)
		{
			GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = type, Volume = volume });
		}

		[Fact]
		public void MenuEventsPlayTheirSoundsMusicFollowsTheMenusAndTheOverlayAndTheSettingsSetVolumes()
		{
			// Reset first so objects left by an earlier test are not counted as playing.
			EngineHost.Reset();
			GameEventManager.CreateInstance();
			GameObject loadingScreen = new GameObject("StaticLoadingScreen");
			loadingScreen.SetActive(false);
			// Sets StaticLoadingScreen's static instance to an inactive component; the finally
			// sets it back to null.
			AudioScene.SetStatic(typeof(StaticLoadingScreen), "instance", loadingScreen.AddComponent<StaticLoadingScreen>());
			try
			{
				new GameObject("Managers").AddComponent<GameManager>();
				GameObject audio = new GameObject("Audio");
				UiSfxManager menus = audio.AddComponent<UiSfxManager>();
				// These stand in for the inspector's settings: the 1 second fade is what the 1.5
				// second runs below wait past, and 1.2 is the pitch the up click is checked for.
				FrontEndWorld.Bind(menus, "audioPlayer", audio.AddComponent<AudioPlayer>());
				FrontEndWorld.Bind(menus, "musicFadeOutTime", 1f);
				FrontEndWorld.Bind(menus, "upClickPitchShift", 1.2f);
				// Handlers must be registered before any event is fired, or nothing below plays.
				menus.AddEventHandlers();

				Fire(UiSfxManager.UIEventType.MusicStart);
				AudioObject music = Playing("Music_MainMenu");
				Assert.Equal(AudioCategories.Music.ToString(), music.category.Name);

				Fire(UiSfxManager.UIEventType.Accept);
				Fire(UiSfxManager.UIEventType.Back);
				Fire(UiSfxManager.UIEventType.MenuDown);
				Fire(UiSfxManager.UIEventType.MenuUp);
				Fire(UiSfxManager.UIEventType.Slider, 0.3f);
				Fire(UiSfxManager.UIEventType.Toggle);
				Fire(UiSfxManager.UIEventType.Warning);
				// Leaving the music out leaves only the seven one-shots in firing order; MenuDown
				// and MenuUp both play FE_Click, and only the up one at index 3 is pitched.
				AudioObject[] sounds = AudioController.GetPlayingAudioObjects().Where(audioObject => audioObject != music).ToArray();
				Assert.Equal(new[] { "FE_Confirm", "FE_Back", "FE_Click", "FE_Click", "FE_Slider", "FE_Toggle", "FE_Warning" }, sounds.Select(sound => sound.audioID).ToArray());
				Assert.Equal(1.2f, sounds[3].pitch);
				Assert.Equal(0.3f, sounds[4].volumeItem);

				// The system's overlay pauses all; when it goes the music plays on.
				GameEventManager.Instance.FireEvent(new SystemUIEvent { SystemUIState = SystemUIEvent.SYSTEM_UI_STATE.CLOSE });
				EngineHost.Run(0.5f);
				Assert.DoesNotContain(music, AudioController.GetPlayingAudioObjects());
				GameEventManager.Instance.FireEvent(new SystemUIEvent { SystemUIState = SystemUIEvent.SYSTEM_UI_STATE.OPEN });
				// Same checks that the paused music object itself resumes, not a fresh one.
				Assert.Contains(music, AudioController.GetPlayingAudioObjects());
				Assert.Same(music, Playing("Music_MainMenu"));

				Fire(UiSfxManager.UIEventType.MusicStop);
				EngineHost.Run(1.5f);
				// With the 1 second fade, 1.5 seconds lets it finish.
				Assert.Null(Playing("Music_MainMenu"));

				// In a loaded game the pause menu has its own music, which the game's return stops.
				GameManager.GetInstance().IsGameLoaded = true;
				GameEventManager.Instance.FireEvent(new GamePauseChange { Paused = true });
				Assert.NotNull(Playing("Music_PauseMenu"));
				GameEventManager.Instance.FireEvent(new GamePauseChange { Paused = false });
				// One frame is needed before the stopped pause music leaves the playing list.
				EngineHost.Frame();
				Assert.Null(Playing("Music_PauseMenu"));

				// The audio settings: the bar in focus sets its category's volume; music at 0 stops.
				SettingsAudioViewController settings = new GameObject("AudioSettings").AddComponent<SettingsAudioViewController>();
				GameObject[] bars = new GameObject[3];
				// Three bars at 0.5, their Stat 0 to 2 picking the setting each edits.
				for (int i = 0; i < bars.Length; i++)
				{
					bars[i] = new GameObject("Bar" + i);
					bars[i].SetActive(false);
					EditableBar bar = bars[i].AddComponent<EditableBar>();
					FrontEndWorld.Bind(bar, "type", EditableBar.EditableBarType.Percentage);
					bar.Stat = i;
					bar.Percentage = 0.5f;
				}
				FrontEndWorld.Bind(settings, "buttons", bars);
				InputData right = new InputData { axis = new Vector2(1f, 0f), oldAxis = new Vector2(1f, 0f) };
				// The focused bar is the one read as COMMENTARY; the press takes it above its 0.5
				// start and the speech category follows.
				settings.OnDpad(right);
				Assert.Equal(settings.GetValue(SettingsAudioViewController.AudioSettings.COMMENTARY), AudioController.GetCategory(AudioCategories.USER_SPEECH.ToString()).Volume);
				Assert.True(AudioController.GetCategory(AudioCategories.USER_SPEECH.ToString()).Volume > 0.5f);
				// Focus moves to the third bar, the music one.
				FrontEndWorld.Bind(settings, "buttonIndex", 2);
				settings.SetValue(SettingsAudioViewController.AudioSettings.MUSIC, 0f);
				settings.OnDpad(new InputData { axis = new Vector2(-1f, 0f), oldAxis = new Vector2(-1f, 0f) });
				Assert.Equal(0f, AudioController.GetCategory(AudioCategories.USER_MUSIC.ToString()).Volume);
				// Raising music from 0 starts it again, the pause menu's because the game is still
				// marked loaded.
				settings.SetValue(SettingsAudioViewController.AudioSettings.MUSIC, 0.5f);
				settings.OnDpad(right);
				Assert.NotNull(Playing("Music_PauseMenu"));
			}
			finally
			{
				// Runs even when an assert fails.
				EngineHost.Reset();
				AudioScene.SetStatic(typeof(StaticLoadingScreen), "instance", null);
				GameEventManager.DestroyInstance();
			}
		}

		[Fact]
		public void MusicTurnedOffAndStraightBackOnInTheSettingsPlaysAgain()
		{
			EngineHost.Reset();
			GameEventManager.CreateInstance();
			try
			{
				GameObject audio = new GameObject("Audio");
				UiSfxManager menus = audio.AddComponent<UiSfxManager>();
				FrontEndWorld.Bind(menus, "audioPlayer", audio.AddComponent<AudioPlayer>());
				FrontEndWorld.Bind(menus, "musicFadeOutTime", 1f);
				menus.AddEventHandlers();
				SettingsAudioViewController settings = new GameObject("AudioSettings").AddComponent<SettingsAudioViewController>();
				GameObject[] bars = new GameObject[3];
				for (int i = 0; i < bars.Length; i++)
				{
					bars[i] = new GameObject("Bar" + i);
					bars[i].SetActive(false);
					EditableBar bar = bars[i].AddComponent<EditableBar>();
					FrontEndWorld.Bind(bar, "type", EditableBar.EditableBarType.Percentage);
					bar.Stat = i;
					bar.Percentage = 0.5f;
				}
				FrontEndWorld.Bind(settings, "buttons", bars);
				// No game is loaded in this test, so the music bar starts the main menu music.
				FrontEndWorld.Bind(settings, "buttonIndex", 2);
				InputData right = new InputData { axis = new Vector2(1f, 0f), oldAxis = new Vector2(1f, 0f) };
				settings.OnDpad(right);
				Assert.NotNull(Playing("Music_MainMenu"));

				// Down to nothing the music fades out over its second; up again before that, it plays on.
				settings.SetValue(SettingsAudioViewController.AudioSettings.MUSIC, 0f);
				settings.OnDpad(new InputData { axis = new Vector2(-1f, 0f), oldAxis = new Vector2(-1f, 0f) });
				// One frame into the 1 second fade the bar goes back up; 1.5 seconds later the
				// music must still be playing.
				EngineHost.Frame();
				settings.OnDpad(right);
				EngineHost.Run(1.5f);
				Assert.NotNull(Playing("Music_MainMenu"));
			}
			finally
			{
				EngineHost.Reset();
				GameEventManager.DestroyInstance();
			}
		}
	}
}
