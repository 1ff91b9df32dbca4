/*
 * Runs the game's tutorial and audio classes inside the test process, advancing time by hand with
 * EngineLoop.Frame in 1/30 s steps through Frames. Tutorial tests go through the TutorialManager
 * singleton and its state file in the shared s_Data folder. Audio tests build SoundClip, SoundCue,
 * MusicCue and MusicPlaylist assets in code. They watch playback through
 * AudioSource.OnPlayChanged, which records the clip name and volume each time a source starts.
 * AudioManager, MusicPlayer and TutorialManager instances persist from test to test, so tutorial
 * names carry a Guid and several tests stop their playback at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules the tutorial and audio jobs rest on, run on the game's own classes in this process with the player
	/// loop driven by hand: tutorial sequencing and its state file, trigger conditions, sound cue selection, repeat
	/// rules, throttling and fades, playlist order, and muting kept in the volume settings.
	/// </summary>
	public class TutorialAudioRuleTests
	{
		/// <summary>
		/// One data folder for the whole class, so every test and every TutorialManager instance
		/// reads and writes the same tutorial file.
		/// </summary>
		static readonly string s_Data = HostProcess.NewDataDir();

		static TutorialAudioRuleTests()
		{
			// TutorialManager keeps its file in the persistent folder of its first use.
			Application.DataRoot = s_Data;
			// With SkipAll off, IsComplete answers from the recorded states; only the first test
			// turns it on, and only on its own new instance.
			TutorialManager.Instance.SkipAll = false;
		}

		static void Frames(float seconds)
		{
			// Time moves in whole 1/30 s frames, so a span is rounded up to a frame count, about
			// six frames for 0.2 s.
			for (float t = 0; t < seconds; t += 1f / 30f) EngineLoop.Frame(1f / 30f);
		}

		// ---- tutorials (a tutorial's run reports to the analytics service, so the stages are run by the job tests) ----

		[Fact]
		public void TheTutorialStateFileIsReadBackAtTheNextStartAndSkippingAllReportsEveryTutorialComplete()
		{
			// Guid names keep these entries apart from whatever earlier tests or runs left in the
			// shared file.
			string done = "Done " + Guid.NewGuid().ToString("N"), undone = "Undone " + Guid.NewGuid().ToString("N");
			TutorialManager.Instance.SetComplete(done, true);
			TutorialManager.Instance.SetComplete(undone, true);
			// Marked complete and then incomplete, so the file must keep the last state.
			TutorialManager.Instance.SetComplete(undone, false);
			string file = Path.Combine(s_Data, "persistent", "tutorial_states");
			// Appended lines: one with no tab, one whose state is not a boolean, and one whose
			// name itself holds a tab. Read back, "Broken" is not complete, and the name after the
			// first tab is kept whole.
			File.AppendAllLines(file, new[] { "no tab here", "maybe\tBroken", "True\tWith\ttab" });

			Application.DataRoot = s_Data;
			// A new instance made through the non-public constructor reads the file again, as at a
			// next start.
			var next = (TutorialManager)Activator.CreateInstance(typeof(TutorialManager), true);
			Assert.True(next.IsComplete(done));
			Assert.False(next.IsComplete(undone));
			Assert.True(next.IsComplete("With\ttab"));
			Assert.False(next.IsComplete("Broken"));
			// With SkipAll on, every name counts as complete, even one never recorded.
			next.SkipAll = true;
			Assert.True(next.IsComplete(undone) && next.IsComplete("never seen"));
		}

		[Fact]
		public void ATriggerAdvancesOnlyWhenEveryConditionHoldsEachTakenAfterItsNegate()
		{
			string done = "Done " + Guid.NewGuid().ToString("N"), pending = "Pending " + Guid.NewGuid().ToString("N");
			TutorialManager.Instance.SetComplete(done, true);
			var panel = new GameObject("Panel");
			panel.SetActive(false);
			var go = new GameObject("Triggered");
			// Inactive while its conditions are added and set up; it is activated only once they
			// are complete.
			go.SetActive(false);
			var trigger = go.AddComponent<TutorialTrigger>();
			go.GetComponent<Tutorial>().Name = "Triggered " + done;
			go.AddComponent<TutorialCompleteCondition>().PriorTutorials.Add(done);
			var notYet = go.AddComponent<TutorialCompleteCondition>();
			notYet.PriorTutorials.Add(pending);
			notYet.Negate = true;
			go.AddComponent<UIActiveCondition>().ActiveObjects.Add(panel);
			go.SetActive(true);

			// Negate turns "pending is not complete" into a satisfied condition.
			Assert.True(notYet.Satisfied);
			// The panel is still inactive, so the UI condition fails and the trigger does not
			// advance.
			Assert.False(trigger.Trigger());
			panel.SetActive(true);
			Assert.True(trigger.Trigger());
			TutorialManager.Instance.SetComplete(pending, true);
			// Once pending is complete, the negated condition fails and holds the trigger back
			// again.
			Assert.False(notYet.Satisfied);
			Assert.False(trigger.Trigger());
			go.SetActive(false);
		}

		// ---- sound cues ----

		static AudioManager Manager
		{
			// Reuses the AudioManager singleton, or creates one on first use.
			get { return AudioManager.Instance ?? new GameObject("AudioManager").AddComponent<AudioManager>(); }
		}

		static SoundClip Clip(string name, float length = 0f, bool loop = false)
		{
			var clip = ScriptableObject.CreateInstance<SoundClip>();
			clip.m_audioClip = AudioClip.Create(name, length);
			clip.m_loop = loop;
			return clip;
		}

		static SoundCue Cue(SoundCue.PlaybackType type, float volume, params SoundCue.SoundCueElement[] elements)
		{
			var cue = ScriptableObject.CreateInstance<SoundCue>();
			cue.m_playbackType = type;
			// A fixed volume range and a zero repeat time, so repeated plays are refused only
			// where a test sets one.
			cue.m_soundProperties = new ISound.SoundProperties { m_volume = new RangedFloat(volume, volume), m_minRepeatTime = 0f };
			cue.m_elements = elements.ToList();
			return cue;
		}

		static SoundCue.SoundCueElement Element(ISound sound, int weighting = 1, float chance = 1f)
		{
			return new SoundCue.SoundCueElement { m_sound = sound, m_weighting = weighting, m_chanceToPlay = chance };
		}

		/// <summary>The sources started while the action runs, with the clip and volume each started with (sources are reused).</summary>
		static List<(AudioSource Source, string Clip, float Volume)> Started(Action action)
		{
			var started = new List<(AudioSource, string, float)>();
			// Records starts only, reading the clip and volume at that moment, because a reused
			// source later holds another clip.
			Action<AudioSource, bool> record = (source, playing) => { if (playing) started.Add((source, source.clip.name, source.volume)); };
			AudioSource.OnPlayChanged += record;
			// The handler is removed even when the action throws, so later tests do not record
			// into this list.
			try { action(); }
			finally { AudioSource.OnPlayChanged -= record; }
			return started;
		}

		static List<string> Names(List<(AudioSource Source, string Clip, float Volume)> started) { return started.Select(s => s.Clip).ToList(); }

		[Fact]
		public void CuesPickByWeightOrInSequenceAndKeepTheirRepeatAndChanceRules()
		{
			var manager = Manager;
			// A fixed seed; with weights 3:1, about 300 of 400 picks are A, and 260 to 340 is
			// allowed.
			UnityEngine.Random.InitState(7);
			var weighted = Cue(SoundCue.PlaybackType.Random, 1f, Element(Clip("A"), 3), Element(Clip("B"), 1));
			var picks = Names(Started(() => { for (int i = 0; i < 400; i++) weighted.Play(manager, Vector3.zero); }));
			Assert.InRange(picks.Count(n => n == "A"), 260, 340);
			Assert.Equal(400, picks.Count);

			var sequence = Cue(SoundCue.PlaybackType.Sequential, 1f, Element(Clip("S1")), Element(Clip("S2")), Element(Clip("S3")));
			sequence.m_sequenceResetDelay = 1f;
			var last = Cue(SoundCue.PlaybackType.SequentialRepeatLast, 1f, Element(Clip("R1")), Element(Clip("R2")));
			var order = Names(Started(() =>
			{
				// The fourth play wraps to S1; gaps of 0.2 s stay under the 1 s reset delay. After
				// 1.2 s of silence the sequence restarts at S1. RepeatLast gives R1, R2 and then
				// repeats R2.
				for (int i = 0; i < 4; i++) { sequence.Play(manager, Vector3.zero); Frames(0.2f); }
				Frames(1.2f);
				sequence.Play(manager, Vector3.zero);
				for (int i = 0; i < 3; i++) last.Play(manager, Vector3.zero);
			}));
			Assert.Equal(new[] { "S1", "S2", "S3", "S1", "S1", "R1", "R2", "R2" }, order);

			var spaced = Cue(SoundCue.PlaybackType.Random, 1f, Element(Clip("Spaced")));
			spaced.m_soundProperties.m_minRepeatTime = 0.5f;
			var never = Cue(SoundCue.PlaybackType.Random, 1f, Element(Clip("Never"), 1, 0f));
			var repeats = Names(Started(() =>
			{
				Assert.NotNull(spaced.Play(manager, Vector3.zero));
				// A second play within the 0.5 s repeat time returns null; after 0.6 s it plays
				// again, while chance 0 never plays.
				Assert.Null(spaced.Play(manager, Vector3.zero));
				Frames(0.6f);
				spaced.Play(manager, Vector3.zero);
				never.Play(manager, Vector3.zero);
			}));
			Assert.Equal(new[] { "Spaced", "Spaced" }, repeats);
		}

		[Fact]
		public void ANestedCueTakesItsParentsVolumeAndGroupAndAFadeEndsAtTheCueVolume()
		{
			var manager = Manager;
			var group = AudioMixer.Create("Nested", "Sound").CreateGroup("Sound");
			var nested = Cue(SoundCue.PlaybackType.Random, 0.8f, Element(Clip("Child")));
			var parent = Cue(SoundCue.PlaybackType.PlayAll, 0.5f, Element(nested));
			parent.m_soundProperties.m_audioMixerGroup = group;
			var child = Started(() => parent.Play(manager, Vector3.zero)).Single();
			// The child's volume is the product 0.5 × 0.8 = 0.4, and its source uses the parent's
			// mixer group.
			Assert.Equal(0.4f, child.Volume, 3);
			Assert.Same(group, child.Source.outputAudioMixerGroup);

			// The loud clip ends at once and leaves its source free for the quiet cue, which fades in to its own volume.
			var quiet = Cue(SoundCue.PlaybackType.Random, 0.5f, Element(Clip("Quiet", 5f)));
			quiet.m_soundProperties.m_fadeInTime = 0.2f;
			// A clip of length 0 ends at once, which frees its source for the next cue.
			var loud = Started(() => Cue(SoundCue.PlaybackType.Random, 1f, Element(Clip("Loud"))).Play(manager, Vector3.zero)).Single().Source;
			var faded = Started(() => quiet.Play(manager, Vector3.zero)).Single().Source;
			Assert.Same(loud, faded);
			Frames(0.5f);
			// By 0.5 s the 0.2 s fade-in has finished at the cue's 0.5 volume.
			Assert.Equal(0.5f, faded.volume, 3);
			faded.Stop();
		}

		[Fact]
		public void AThrottledCueStopsItsOldestInstanceOrRefusesAndAFadeOutStopsAtItsEnd()
		{
			var manager = Manager;
			var oldest = Cue(SoundCue.PlaybackType.Random, 1f, Element(Clip("Loop", 1f, true)));
			// Throttle 2 with KillOldest: the third play stops the first, which fades out over 0.2
			// s. It is still playing straight after, and stopped after 0.3 s.
			oldest.m_soundProperties.m_throttle = 2;
			oldest.m_soundProperties.m_throttleType = ISound.SoundProperties.ThrottleType.KillOldest;
			oldest.m_soundProperties.m_fadeOutTime = 0.2f;
			var contexts = Enumerable.Range(0, 3).Select(i => oldest.Play(manager, Vector3.zero)).ToList();
			Assert.True(contexts[0].IsPlaying());
			Frames(0.3f);
			Assert.Equal(new[] { false, true, true }, contexts.Select(c => c.IsPlaying()));

			var refusing = Cue(SoundCue.PlaybackType.Random, 1f, Element(Clip("Once", 1f, true)));
			// Throttle 1 with the default type: a second play while the first runs returns null.
			refusing.m_soundProperties.m_throttle = 1;
			var first = refusing.Play(manager, Vector3.zero);
			Assert.Null(refusing.Play(manager, Vector3.zero));
			foreach (var context in contexts.Skip(1).Concat(new[] { first })) context.StopPlayback();
			Frames(0.3f);
			Assert.False(first.IsPlaying());
		}

		// ---- music ----

		static MusicCue Track(string name)
		{
			var cue = ScriptableObject.CreateInstance<MusicCue>();
			cue.m_audioClip = AudioClip.Create(name, 1f);
			return cue;
		}

		static MusicPlaylist Playlist(MusicPlaylist.PlayOrder order, params string[] tracks)
		{
			var playlist = ScriptableObject.CreateInstance<MusicPlaylist>();
			playlist.m_playOrder = order;
			playlist.m_loopType = MusicPlaylist.LoopType.LoopPlaylist;
			// Zero fades, so a track change starts the next clip at once.
			playlist.m_fadeInTime = playlist.m_fadeOutTime = 0f;
			playlist.m_tracks = tracks.Select(Track).ToList();
			return playlist;
		}

		[Fact]
		public void APlaylistStartsAtItsFirstTrackLoopsAndStepsBackNoFurtherThanItsFirst()
		{
			var player = MusicPlayer.Instance ?? new GameObject("MusicPlayer").AddComponent<MusicPlayer>();
			var playlist = Playlist(MusicPlaylist.PlayOrder.Sequential, "T1", "T2", "T3");
			bool previousFromFirst = true;
			var played = Names(Started(() =>
			{
				// T1 starts and T2 follows after 1.1 s. The first previous goes back to T1. A
				// second previous from the first track returns false and starts nothing. Two nexts
				// give T2 and T3, and after 1.1 s the playlist loops to T1.
				player.Play(playlist);
				Frames(1.1f);
				player.PlayPreviousTrack();
				previousFromFirst = player.PlayPreviousTrack();
				player.PlayNextTrack();
				player.PlayNextTrack();
				Frames(1.1f);
			}));
			Assert.False(previousFromFirst);
			Assert.Equal(new[] { "T1", "T2", "T1", "T2", "T3", "T1" }, played);

			var shuffled = Names(Started(() =>
			{
				player.Play(Playlist(MusicPlaylist.PlayOrder.Shuffled, "U1", "U2", "U3", "U4"));
				for (int i = 0; i < 3; i++) player.PlayNextTrack();
			}));
			// Shuffled: four starts, each track once; sorting makes the order irrelevant.
			Assert.Equal(new[] { "U1", "U2", "U3", "U4" }, shuffled.OrderBy(n => n));
			player.StopPlayback(0f);
			Frames(0.1f);
		}

		[Fact]
		public void ACueAddedAtTheStartPlaysAndStoppingMidCrossfadeOrEndingANonLoopingPlaylistLeavesNoMusic()
		{
			var player = MusicPlayer.Instance ?? new GameObject("MusicPlayer").AddComponent<MusicPlayer>();
			// Names of the player's child sources still playing.
			Func<string[]> playing = () => player.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
			player.Play(Playlist(MusicPlaylist.PlayOrder.Sequential, "V1", "V2"));
			player.PlayNextTrack();
			// AddToPlaylistStart with zero fades starts S at once.
			Assert.Equal(new[] { "S" }, Names(Started(() => player.Play(Track("S"), 0f, 0f, true, MusicPlayer.PlayBehaviour.AddToPlaylistStart))));

			// The outgoing S is halfway through its fade when the music is stopped.
			player.Play(Track("W"), 1f, 1f, true);
			Frames(0.3f);
			player.StopPlayback(0.2f);
			Frames(0.4f);
			Assert.Empty(playing());

			var once = Playlist(MusicPlaylist.PlayOrder.Sequential, "X1", "X2");
			once.m_loopType = MusicPlaylist.LoopType.None;
			once.m_fadeOutTime = 0.2f;
			var errors = new List<string>();
			Action<LogType, string> log = (type, text) => { if (type == LogType.Exception) errors.Add(text); };
			Debug.OnLog += log;
			// Without looping, both tracks play and end within 2.5 s; any exception logged
			// meanwhile is collected.
			try { Assert.Equal(new[] { "X1", "X2" }, Names(Started(() => { player.Play(once); Frames(2.5f); }))); }
			finally { Debug.OnLog -= log; }
			Assert.Empty(errors);
			Assert.Empty(playing());
		}

		// ---- muting ----

		[Fact]
		public void MutingIsSavedAndAppliedAtTheNextStartAndUnmutingRestoresTheFirstLevel()
		{
			var mixer = AudioMixer.Create("RuleMixer", "Music");
			// -5 is the mixer's first level, which unmuting must bring back.
			mixer.SetFloat("Music", -5f);
			Resources.Register(mixer.name, mixer);
			var muter = new GameObject("Muter").AddComponent<AudioMuter>();
			muter.MixerGroup = mixer.CreateGroup("Music");

			// After muting, setting the volume to -40 through the manager shows as -40 on the
			// mixer.
			muter.SetAudioEnabled(false);
			Manager.SetMixerVolume(muter.MixerGroup, -40f);
			float volume;
			mixer.GetFloat("Music", out volume);
			Assert.Equal(-40f, volume);

			// The next start: the mixer as its asset holds it, a new manager that loads the saved settings.
			mixer.SetFloat("Music", -5f);
			// The old manager is destroyed and a frame runs so the destroy takes effect; a further
			// frame lets the new manager load the saved settings.
			UnityEngine.Object.Destroy(AudioManager.Instance.gameObject);
			EngineLoop.Frame(1f / 30f);
			var next = new GameObject("AudioManager").AddComponent<AudioManager>();
			EngineLoop.Frame(1f / 30f);
			Assert.Same(next, AudioManager.Instance);
			mixer.GetFloat("Music", out volume);
			Assert.Equal(-40f, volume);

			// Unmuting puts back -5, the level the mixer held before muting.
			muter.SetAudioEnabled(true);
			mixer.GetFloat("Music", out volume);
			Assert.Equal(-5f, volume);
		}
	}
}
