// Stand-in for the engine's Timeline (UnityEngine.Timeline): written from the game's calls. A timeline is a list
// of tracks, a track a list of clips; the PlayableDirector (Playables.cs) plays them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	/// <summary>What a clip supports on the timeline.</summary>
	[Flags]
	public enum ClipCaps { None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, All = 31 }

	/// <summary>A clip's asset that tells the timeline what the clip supports.</summary>
	public interface ITimelineClipAsset
	{
		ClipCaps clipCaps { get; }
	}

	/// <summary>A span of a track that plays its asset's playable.</summary>
	[Serializable]
	public class TimelineClip
	{
		public double start { get; set; }
		public double duration { get; set; }
		public double end { get { return start + duration; } }
		public Object asset { get; set; }
		public string displayName { get; set; }
	}

	/// <summary>A track of clips; its mixer is created when the director builds the graph.</summary>
	public abstract class TrackAsset : PlayableAsset
	{
		[SerializeField] protected List<TimelineClip> m_Clips = new List<TimelineClip>();

		public IEnumerable<TimelineClip> GetClips() { return m_Clips.ToArray(); }

		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) { return Playable.Null; }
		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return CreateTrackMixer(graph, owner, m_Clips.Count); }
		public override double duration { get { return m_Clips.Count == 0 ? 0 : m_Clips.Max(c => c.end); } }

		/// <summary>Adds a clip playing the asset from start for duration seconds (what the timeline editor saves).</summary>
		internal TimelineClip AddClip(PlayableAsset asset, double start, double duration)
		{
			var clip = new TimelineClip { asset = asset, start = start, duration = duration, displayName = asset != null ? asset.name : "" };
			m_Clips.Add(clip);
			return clip;
		}
	}

	/// <summary>A timeline: its output tracks; its duration is the end of the last clip.</summary>
	public class TimelineAsset : PlayableAsset
	{
		[SerializeField] List<TrackAsset> m_Tracks = new List<TrackAsset>();

		public IEnumerable<TrackAsset> GetOutputTracks() { return m_Tracks.ToArray(); }
		public override double duration { get { return m_Tracks.Count == 0 ? 0 : m_Tracks.Max(t => t.duration); } }
		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Null; }

		/// <summary>Adds a new track of type T (what the timeline editor saves).</summary>
		internal T AddTrack<T>() where T : TrackAsset
		{
			var track = CreateInstance<T>();
			m_Tracks.Add(track);
			return track;
		}
	}

	/// <summary>The colour a track shows in the timeline editor.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TrackColorAttribute : Attribute
	{
		public Color color { get; private set; }
		public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
	}

	/// <summary>The clip asset type a track accepts.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TrackClipTypeAttribute : Attribute
	{
		public readonly Type inspectedType;
		public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
	}
}
