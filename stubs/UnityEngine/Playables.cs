// Stand-in for the engine's Playables (UnityEngine.Playables): written from the game's calls. A graph is a
// list of script playables; the PlayableDirector plays its timeline's clips in time order from the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
	/// <summary>What a playable is told each frame.</summary>
	public struct FrameData
	{
		public float deltaTime { get; internal set; }
		public float weight { get; internal set; }
	}

	/// <summary>One node of a graph: a script behaviour and its input count.</summary>
	internal sealed class PlayableNode
	{
		internal PlayableBehaviour m_Behaviour;
		internal int m_InputCount;
	}

	/// <summary>A handle to a node of a PlayableGraph.</summary>
	public struct Playable
	{
		internal PlayableNode m_Node;
		internal Playable(PlayableNode node) { m_Node = node; }
		public static Playable Null { get { return default(Playable); } }
		public bool IsValid() { return m_Node != null; }
	}

	/// <summary>The graph of playables a director builds for one run of its timeline.</summary>
	public struct PlayableGraph
	{
		internal GraphData m_Data;
		internal PlayableGraph(GraphData data) { m_Data = data; }
		public bool IsValid() { return m_Data != null; }
	}

	/// <summary>The nodes of a graph, in creation order.</summary>
	internal sealed class GraphData
	{
		internal readonly List<PlayableNode> m_Nodes = new List<PlayableNode>();
	}

	/// <summary>Base of the game's playable scripts; the director calls these hooks.</summary>
	public abstract class PlayableBehaviour
	{
		public virtual void OnGraphStart(Playable playable) { }
		public virtual void OnGraphStop(Playable playable) { }
		public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
		public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
		public virtual void PrepareFrame(Playable playable, FrameData info) { }
		public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
	}

	/// <summary>A playable that runs a behaviour of type T (a new one, or a copy of a template's serialised fields).</summary>
	public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
	{
		readonly PlayableNode m_Node;
		ScriptPlayable(PlayableNode node) { m_Node = node; }

		public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) { return Create(graph, null, inputCount); }
		public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
		{
			T behaviour = new T();
			if (template != null) ObjectCloner.CopySerialized(template, behaviour, new Dictionary<object, object>());
			var node = new PlayableNode { m_Behaviour = behaviour, m_InputCount = inputCount };
			if (graph.m_Data != null) graph.m_Data.m_Nodes.Add(node);
			return new ScriptPlayable<T>(node);
		}

		public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.m_Node); }
	}

	/// <summary>An asset that creates a playable (a timeline, a track, a clip's asset).</summary>
	public abstract class PlayableAsset : ScriptableObject
	{
		public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
		public virtual double duration { get { return 0; } }
	}

	public enum PlayState { Paused, Playing }

	/// <summary>Plays a timeline: advanced by the player loop, entering and leaving its clips in time order.</summary>
	public class PlayableDirector : Behaviour
	{
		static readonly List<PlayableDirector> s_Enabled = new List<PlayableDirector>();

		public PlayableAsset playableAsset;
		public bool playOnAwake = true;
		[NonSerialized] double m_Time;
		[NonSerialized] PlayState m_State;
		[NonSerialized] PlayableGraph m_Graph;
		[NonSerialized] PlayableAsset m_GraphAsset;
		[NonSerialized] List<ClipRun> m_Clips;
		[NonSerialized] List<Playable> m_Mixers;

		/// <summary>A clip of the running graph: its playable once entered, and whether time is inside it.</summary>
		sealed class ClipRun
		{
			public TimelineClip Clip;
			public Playable Playable;
			public bool Active;
		}

		static PlayableDirector() { EngineLoop.OnLateTick += TickAll; }

		public double time { get { return m_Time; } set { m_Time = Math.Max(0, value); } }
		public double duration { get { return playableAsset != null ? playableAsset.duration : 0; } }
		public PlayState state { get { return m_State; } }

		/// <summary>Starts the timeline (builds its graph), or resumes it when paused.</summary>
		public void Play()
		{
			if (m_Graph.IsValid() && m_GraphAsset != playableAsset) Stop();
			if (m_Graph.IsValid()) { Resume(); return; }
			if (playableAsset == null) return;
			BuildGraph();
			m_State = PlayState.Playing;
		}

		public void Pause()
		{
			if (m_State == PlayState.Paused) return;
			m_State = PlayState.Paused;
			if (m_Clips == null) return;
			foreach (var run in m_Clips.Where(r => r.Active).ToArray()) Call(() => Behaviour(run.Playable).OnBehaviourPause(run.Playable, Frame(0)));
		}

		public void Resume()
		{
			if (!m_Graph.IsValid() || m_GraphAsset != playableAsset) { Play(); return; }
			if (m_State == PlayState.Playing) return;
			m_State = PlayState.Playing;
			foreach (var run in m_Clips.Where(r => r.Active).ToArray()) Call(() => Behaviour(run.Playable).OnBehaviourPlay(run.Playable, Frame(0)));
		}

		/// <summary>Leaves the active clips, stops the graph (OnGraphStop on every behaviour) and rewinds.</summary>
		public void Stop()
		{
			if (!m_Graph.IsValid()) { m_Time = 0; return; }
			bool wasPlaying = m_State == PlayState.Playing;
			m_State = PlayState.Paused;
			var clips = m_Clips;
			var mixers = m_Mixers;
			m_Graph = default(PlayableGraph);
			m_Clips = null;
			m_Mixers = null;
			m_Time = 0;
			foreach (var run in clips.Where(r => r.Active))
			{
				run.Active = false;
				if (wasPlaying) Call(() => Behaviour(run.Playable).OnBehaviourPause(run.Playable, Frame(0)));
			}
			foreach (var p in clips.Where(r => r.Playable.IsValid()).Select(r => r.Playable).Concat(mixers))
			{
				Call(() => Behaviour(p).OnGraphStop(p));
			}
		}

		void BuildGraph()
		{
			m_Graph = new PlayableGraph(new GraphData());
			m_GraphAsset = playableAsset;
			m_Clips = new List<ClipRun>();
			m_Mixers = new List<Playable>();
			var timeline = playableAsset as TimelineAsset;
			if (timeline == null) return;
			foreach (var track in timeline.GetOutputTracks())
			{
				var clips = track.GetClips().ToList();
				Playable mixer = Playable.Null;
				Call(() => mixer = track.CreateTrackMixer(m_Graph, gameObject, clips.Count));
				if (mixer.IsValid()) m_Mixers.Add(mixer);
				m_Clips.AddRange(clips.Select(c => new ClipRun { Clip = c }));
			}
			m_Clips = m_Clips.OrderBy(r => r.Clip.start).ToList();
			foreach (var p in m_Mixers) Call(() => Behaviour(p).OnGraphStart(p));
		}

		static void TickAll()
		{
			s_Enabled.RemoveAll(d => d.m_Destroyed);
			foreach (var d in s_Enabled.ToArray())
			{
				if (d.isActiveAndEnabled && d.m_State == PlayState.Playing && d.m_Graph.IsValid()) Call(() => d.Advance(Time.deltaTime));
			}
		}

		/// <summary>Moves time on by dt: every clip the interval touches is entered, processed and (if passed) left,
		/// in start order. A clip callback that pauses or stops the director holds time at that clip.</summary>
		void Advance(float dt)
		{
			var graph = m_Graph;
			double from = m_Time, to = m_Time + dt;
			var frame = Frame(dt);
			foreach (var run in m_Clips.Where(r => r.Active && (r.Clip.end <= from || r.Clip.start > to)).ToArray())
			{
				run.Active = false;
				Call(() => Behaviour(run.Playable).OnBehaviourPause(run.Playable, frame));
			}
			m_Time = to;
			foreach (var run in m_Clips.ToArray())
			{
				var clip = run.Clip;
				if (clip.start > to || clip.end <= from) continue;
				if (!run.Playable.IsValid()) Call(() => run.Playable = clip.asset is PlayableAsset pa ? pa.CreatePlayable(m_Graph, gameObject) : Playable.Null);
				if (!run.Playable.IsValid()) continue;
				if (!run.Active)
				{
					run.Active = true;
					Call(() => Behaviour(run.Playable).OnBehaviourPlay(run.Playable, frame));
				}
				if (!Running(graph)) { HoldAt(graph, clip, from, to); return; }
				Call(() => Behaviour(run.Playable).PrepareFrame(run.Playable, frame));
				Call(() => Behaviour(run.Playable).ProcessFrame(run.Playable, frame, null));
				if (!Running(graph)) { HoldAt(graph, clip, from, to); return; }
				if (clip.end <= to)
				{
					run.Active = false;
					Call(() => Behaviour(run.Playable).OnBehaviourPause(run.Playable, frame));
				}
			}
			foreach (var p in m_Mixers) Call(() => Behaviour(p).ProcessFrame(p, frame, null));
			if (Running(graph) && m_Time >= duration) Stop();
		}

		bool Running(PlayableGraph graph) { return m_State == PlayState.Playing && m_Graph.m_Data == graph.m_Data; }

		void HoldAt(PlayableGraph graph, TimelineClip clip, double from, double to)
		{
			if (m_Graph.m_Data == graph.m_Data && m_Time == to) m_Time = Math.Max(from, clip.start);
		}

		static PlayableBehaviour Behaviour(Playable p) { return p.m_Node.m_Behaviour; }
		static FrameData Frame(float dt) { return new FrameData { deltaTime = dt, weight = 1f }; }

		static void Call(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		void OnEnable()
		{
			if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
			if (playOnAwake && !m_Graph.IsValid()) Play();
		}

		void OnDisable()
		{
			Stop();
			s_Enabled.Remove(this);
		}
	}
}
