using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
	/// <summary>
	/// The game's audio assets, as the project would hold them: blank clips with a length, the mixer that
	/// AudioManager loads by name (groups Music and Sound, each with an exposed volume of that name), the sound
	/// cues and the music playlists. The host prints each clip that starts or is stopped ("[audio] ...") and
	/// the `audio` command shows what is playing.
	/// </summary>
	internal static class GameAudio
	{
		internal static AudioMixer Mixer;
		internal static AudioMixerGroup MusicGroup, SoundGroup;
		internal static SoundCue Click, PageSlide, ChestOpen, ChestReveal, Deploy, Hurt, Death, March, Fanfare, Pop, Countdown;
		internal static SoundClip WinSting, LoseSting;
		internal static MusicPlaylist FrontEndMusic, BattleMusic;
		internal static MusicCue ResultsTheme;

		internal static void Register()
		{
			Mixer = AudioMixer.Create("AudioMixer", "Music", "Sound");
			MusicGroup = Mixer.CreateGroup("Music");
			SoundGroup = Mixer.CreateGroup("Sound");
			Resources.Register(Mixer.name, Mixer);

			// Buttons: one of two clicks, the first three times as likely; a second click within 0.1 s is dropped.
			Click = Cue("Click", SoundCue.PlaybackType.Random, 0.8f, Element(Clip("Click_A", 0.1f), 3), Element(Clip("Click_B", 0.1f), 1));
			// Page swipes rise through three notes and start again after 3 s of quiet.
			PageSlide = Cue("PageSlide", SoundCue.PlaybackType.Sequential, 1f, Element(Clip("Slide_1", 0.3f)), Element(Clip("Slide_2", 0.3f)), Element(Clip("Slide_3", 0.3f)));
			PageSlide.m_sequenceResetDelay = 3f;
			ChestOpen = Cue("ChestOpen", SoundCue.PlaybackType.Random, 1f, Element(Clip("ChestOpen", 1f)));
			ChestOpen.m_soundProperties.m_fadeInTime = 0.3f;
			// Each revealed item: the next rising note (a cue of its own that takes this cue's volume and group) and,
			// half the time, a sparkle a little later.
			var notes = Cue("RevealNotes", SoundCue.PlaybackType.SequentialRepeatLast, 0.8f, Enumerable.Range(1, 4).Select(i => Element(Clip("Reveal_" + i, 0.4f))).ToArray());
			notes.m_soundProperties.m_audioMixerGroup = null;
			notes.m_soundProperties.m_minRepeatTime = 0f;
			notes.m_sequenceResetDelay = 1.5f;
			ChestReveal = Cue("ChestReveal", SoundCue.PlaybackType.PlayAll, 0.5f, Element(notes), Element(Clip("Sparkle", 0.5f), 1, 0.5f, 0.1f, 0.2f));
			ChestReveal.m_soundProperties.m_minRepeatTime = 0f;

			// Units: a deploy sound with a short random delay, a hurt sound half the time (at most three at once),
			// a death sound, and marching feet that only the two newest marching units keep.
			Deploy = Cue("Deploy", SoundCue.PlaybackType.Random, 1f, Element(Clip("Deploy_A", 0.5f), 1, 1f, 0.05f, 0.15f), Element(Clip("Deploy_B", 0.5f), 1, 1f, 0.05f, 0.15f));
			Hurt = Cue("Hurt", SoundCue.PlaybackType.Random, 0.7f, Element(Clip("Hurt", 0.3f), 1, 0.5f));
			Hurt.m_soundProperties.m_throttle = 3;
			Death = Cue("Death", SoundCue.PlaybackType.Random, 0.9f, Element(Clip("Death", 0.8f)));
			March = Cue("March", SoundCue.PlaybackType.Random, 0.6f, Element(Clip("March", 1f, true)));
			March.m_soundProperties.m_throttle = 2;
			March.m_soundProperties.m_throttleType = ISound.SoundProperties.ThrottleType.KillOldest;
			March.m_soundProperties.m_minRepeatTime = 0f;
			March.m_soundProperties.m_fadeOutTime = 0.5f;
			Fanfare = Cue("Fanfare", SoundCue.PlaybackType.Random, 1f, Element(Clip("Fanfare", 2f)));
			Fanfare.m_soundProperties.m_fadeInTime = 0.5f;
			Pop = Cue("Pop", SoundCue.PlaybackType.Random, 1f, Element(Clip("Pop", 0.2f)));
			Countdown = Cue("Countdown", SoundCue.PlaybackType.Random, 1f, Element(Clip("Tick", 0.3f)));
			WinSting = Clip("WinSting", 3f);
			LoseSting = Clip("LoseSting", 3f);

			FrontEndMusic = Playlist("FrontEndMusic", MusicPlaylist.PlayOrder.Sequential, 2f, Enumerable.Range(1, 3).Select(i => Music("FrontEnd_" + i, 30f)).ToArray());
			BattleMusic = Playlist("BattleMusic", MusicPlaylist.PlayOrder.Shuffled, 1f, Enumerable.Range(1, 3).Select(i => Music("Battle_" + i, 40f)).ToArray());
			ResultsTheme = Music("Results", 12f);
		}

		/// <summary>Prints each clip as it starts or is stopped, and adds the audio command.</summary>
		internal static void RegisterCommands()
		{
			AudioSource.OnPlayChanged += (source, playing) => Console.WriteLine("[audio] " + Describe(source, playing));
			Commands.Add("audio", "- shows the clips playing now (volume, mixer group) and the mixer's group volumes", a => PrintPlaying());
		}

		static SoundClip Clip(string name, float length, bool loop = false)
		{
			var clip = ScriptableObject.CreateInstance<SoundClip>();
			clip.name = name;
			clip.m_audioClip = AudioClip.Create(name, length);
			clip.m_loop = loop;
			return clip;
		}

		static MusicCue Music(string name, float length)
		{
			var cue = ScriptableObject.CreateInstance<MusicCue>();
			cue.name = name;
			cue.m_audioClip = AudioClip.Create(name, length);
			cue.m_audioMixerGroup = MusicGroup;
			cue.m_volume = 0.8f;
			return cue;
		}

		static SoundCue Cue(string name, SoundCue.PlaybackType type, float volume, params SoundCue.SoundCueElement[] elements)
		{
			var cue = ScriptableObject.CreateInstance<SoundCue>();
			cue.name = name;
			cue.m_playbackType = type;
			cue.m_soundProperties = new ISound.SoundProperties { m_volume = new RangedFloat(volume, volume), m_audioMixerGroup = SoundGroup };
			cue.m_elements = elements.ToList();
			return cue;
		}

		static SoundCue.SoundCueElement Element(ISound sound, int weighting = 1, float chance = 1f, float minDelay = 0f, float maxDelay = 0f)
		{
			return new SoundCue.SoundCueElement { m_sound = sound, m_weighting = weighting, m_chanceToPlay = chance, m_delay = new RangedFloat(minDelay, maxDelay) };
		}

		static MusicPlaylist Playlist(string name, MusicPlaylist.PlayOrder order, float fadeTime, params MusicCue[] tracks)
		{
			var playlist = ScriptableObject.CreateInstance<MusicPlaylist>();
			playlist.name = name;
			playlist.m_playOrder = order;
			playlist.m_loopType = MusicPlaylist.LoopType.LoopPlaylist;
			playlist.m_fadeInTime = playlist.m_fadeOutTime = fadeTime;
			playlist.m_crossfade = true;
			playlist.m_tracks = tracks.ToList();
			return playlist;
		}

		/// <summary>"Click_A plays (volume 0.80, Sound)", with the start delay and a muted group noted.</summary>
		static string Describe(AudioSource source, bool playing)
		{
			string clip = source.clip != null ? source.clip.name : "(no clip)";
			if (!playing) return clip + " stops";
			var group = source.outputAudioMixerGroup;
			string delay = source.Delay > 0f ? string.Format(" in {0:0.00} s", source.Delay) : "";
			return string.Format("{0} plays{1} (volume {2:0.00}{3})", clip, delay, source.volume, group != null ? ", " + group.name + (Muted(group) ? " muted" : "") : "");
		}

		static bool Muted(AudioMixerGroup group)
		{
			float volume;
			return group.audioMixer.GetFloat(group.name, out volume) && volume <= -80f;
		}

		static void PrintPlaying()
		{
			var playing = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToList();
			if (playing.Count == 0) Console.WriteLine("[audio] nothing playing");
			foreach (var source in playing)
			{
				Console.WriteLine(string.Format("[audio] {0} at {1:0.0}/{2:0.0} s{3}", Describe(source, true), source.time, source.clip.length, source.loop ? " (looping)" : ""));
			}
			Console.WriteLine("[audio] mixer " + Mixer.name + ": " + string.Join(", ", new[] { MusicGroup, SoundGroup }.Select(g => { float v; Mixer.GetFloat(g.name, out v); return g.name + " " + v + " dB"; })));
		}
	}
}
