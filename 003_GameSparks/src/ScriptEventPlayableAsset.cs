using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// This is a ScriptableObject that represents the clip when it is on the Timeline.
/// This contains the logic for creating the ScriptEventPlayable
/// </summary>
[Serializable]
public class ScriptEventPlayableAsset : PlayableAsset, ITimelineClipAsset
{
	/// <summary>
	/// Defines what features the timeline Clip supports.
	/// </summary>
	public ClipCaps clipCaps
	{
		// Only clip-in is supported; blending, looping and speed changes are not offered for these
		// clips.
		get { return ClipCaps.ClipIn; }
	}

	/// <summary>
	/// Creates the actual Playable that represents the clip being played.
	/// </summary>
	/// <param name="graph">The PlayableGraph that will own this playable.</param>
	/// <param name="go">The GameObject that triggered the graph.</param>
	/// <returns>Returns a ScriptPlayable of type ScriptEventPlayable.</returns>
	public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
	{
		// Each playable is created from the template, so the event name set on the asset carries
		// into the runtime behaviour.
		return ScriptPlayable<ScriptEventPlayable>.Create(graph, m_Template);
	}

	/// <summary>
	/// This template is used as a reference for creating the ScriptEventPlayable instance.
	/// </summary>
	public ScriptEventPlayable m_Template = new ScriptEventPlayable();
}
