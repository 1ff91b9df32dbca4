using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Where the scenes hold the audio: the persistent AudioManager and MusicPlayer in the loader, the music
	/// triggers and controllers, the sounds set on the game's components, the timeline sound cues, and the
	/// settings' mute toggles. The assets are in GameAssets.Audio.cs.
	/// </summary>
	internal static partial class Scenes
	{
		/// <summary>The loader's persistent audio managers (they keep themselves across scene loads).</summary>
		static partial void BuildLoaderAudio()
		{
			Object("AudioManager", null, typeof(AudioManager));
			Object("MusicPlayer", null, typeof(MusicPlayer));
		}

		/// <summary>The front end's music (its playlist from the start), the shelf buttons' click and the page swipe sound.</summary>
		static partial void BuildFrontEndAudio(GameObject root)
		{
			var music = Object("Music", null, typeof(MusicPlaylistTrigger)).GetComponent<MusicPlaylistTrigger>();
			music.m_playlist = GameAudio.FrontEndMusic;
			music.m_playEvent = SoundTrigger.Event.Start;
			var frame = root.GetComponent<MainFrameController>();
			frame.m_SlideToNewPageSound = GameAudio.PageSlide;
			foreach (var button in frame.m_ShelfController.m_Buttons) Click(button.gameObject);
		}

		/// <summary>The battle page's chest reward popup: a sound as each item is revealed, and the chest opening on its timeline.</summary>
		static partial void BuildPageAudio(string name, GameObject root)
		{
			if (name != "scn_Battle") return;
			var reward = root.GetComponentInChildren<ChestRewardPopup>(true);
			reward.m_ItemRevealSound = GameAudio.ChestReveal;
			SoundCueClip((TimelineAsset)reward.m_ScreenAnimationDirector.playableAsset, GameAudio.ChestOpen, 0.05);
		}

		/// <summary>The mine moves the music on to the next track when it opens, and back when the front end closes it.</summary>
		static partial void BuildMiningAudio()
		{
			var root = UnityEngine.SceneManagement.SceneManager.AllLoadedObjects().Last(g => g.name == "MiningRoot");
			var controller = root.AddComponent<MusicPlayerController>();
			controller.m_changeOnStart = MusicPlayerController.MusicPlayerChange.PlayNextTrack;
			controller.m_changeOnDestroy = MusicPlayerController.MusicPlayerChange.PlayPreviousTrack;
		}

		/// <summary>
		/// The match: its shuffled playlist from the start, the units' default sounds, the final countdown's tick, and the results screen's
		/// stings, its theme, its timeline (waits for the reward, then a fanfare) and the Continue button's click and music stop.
		/// </summary>
		static partial void BuildGameplayAudio()
		{
			var music = Object("Music", null, typeof(MusicPlaylistTrigger)).GetComponent<MusicPlaylistTrigger>();
			music.m_playlist = GameAudio.BattleMusic;
			music.m_playEvent = SoundTrigger.Event.Start;

			var objects = UnityEngine.SceneManagement.SceneManager.AllLoadedObjects().ToList();
			var units = objects.Select(g => g.GetComponent<UnitControl>()).Last(c => c != null);
			units.m_DefaultActivateSound = GameAudio.Deploy;
			units.m_DefaultHurtSound = GameAudio.Hurt;
			units.m_DefaultDeathSound = GameAudio.Death;
			units.m_DefaultRunSound = GameAudio.March;
			foreach (var second in objects.Select(g => g.GetComponent<TimeCountdownBehaviour>()).Last(c => c != null).m_TimeSettings) second.m_Sound = GameAudio.Countdown;

			var results = objects.Select(g => g.GetComponent<VsResultsManager>()).Last(c => c != null);
			results.m_PlayerWinSting = GameAudio.WinSting;
			results.m_PlayerLoseSting = GameAudio.LoseSting;
			results.gameObject.AddComponent<ScriptEventListener>();
			var theme = results.gameObject.AddComponent<MusicCueTrigger>();
			theme.m_music = GameAudio.ResultsTheme;
			theme.m_playEvent = SoundTrigger.Event.Start;
			theme.m_fadeInTime = theme.m_fadeOutTime = 1f;
			theme.m_crossfade = true;
			var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
			var events = timeline.AddTrack<ScriptEventTrack>();
			var wait = ScriptableObject.CreateInstance<ScriptEventPlayableAsset>();
			wait.m_Template.m_EventName = "AnimEventCallback_WaitForResults";
			events.AddClip(wait, 0.3, 0.05);
			SoundCueClip(timeline, GameAudio.Fanfare, 0.6);
			results.m_ScreenAnimationDirector.playableAsset = timeline;

			var next = results.transform.Find("ContinueButton").gameObject;
			Click(next);
			var stop = next.AddComponent<MusicPlayerController>();
			stop.m_fadeOutTime = 1f;
			next.GetComponent<Button>().onClick.AddPersistentListener(stop, "StopPlayback");
		}

		/// <summary>A settings toggle that mutes a mixer group: each press toggles it (kept in PlayerPrefs), and its label says "On" or "Off".</summary>
		static void MuteToggle(BasicButton button, AudioMixerGroup group, string prefsKey)
		{
			var toggle = button.gameObject.AddComponent<ButtonToggle>();
			toggle.ShouldPersist = true;
			toggle.PrefsKey = prefsKey;
			toggle.OnToggled = new Toggle.ToggleEvent();
			var muter = button.gameObject.AddComponent<AudioMuter>();
			muter.MixerGroup = group;
			toggle.OnToggled.AddPersistentListener(muter, "SetAudioEnabled");
			var label = button.gameObject.AddComponent<ToggleButtonText>();
			label.EnabledText = button.m_Text + ": On";
			label.DisabledText = button.m_Text + ": Off";
			label.TargetButton = button;
			button.m_Text = label.EnabledText;
			toggle.OnToggled.AddPersistentListener(label, "OnToggle");
			button.m_OnClicked.AddPersistentListener(toggle, "Toggle");
			button.m_ClickedSound = GameAudio.Click;
		}

		/// <summary>The button plays the click sound when pressed.</summary>
		static void Click(GameObject button)
		{
			var click = button.AddComponent<SoundCueTrigger>();
			click.m_sound = GameAudio.Click;
			click.m_playEvent = SoundTrigger.Event.ButtonClick;
		}

		/// <summary>Adds a sound cue track to the timeline with the cue's clip at the time.</summary>
		static void SoundCueClip(TimelineAsset timeline, SoundCue cue, double start)
		{
			var asset = ScriptableObject.CreateInstance<SoundCuePlayableAsset>();
			asset.m_Template.m_SoundCue = cue;
			timeline.AddTrack<SoundCueTrack>().AddClip(asset, start, 0.1);
		}
	}
}
