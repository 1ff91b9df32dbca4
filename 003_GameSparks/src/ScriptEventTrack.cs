using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// This Track can be added to the Timeline by the UnityEditor.
/// It is linked against the ScriptEventPlayableAsset and will create a ScriptEventMixer.
/// </summary>
[TrackColor(0.5f, 0.2f, 0.5f)]
[TrackClipType(typeof(ScriptEventPlayableAsset))]
public class ScriptEventTrack : TrackAsset
{
    /// <summary>
    /// Callback when a clip is created or duplicated. 
    /// Used here to set the cliped the new name to the event name it represents
    /// </summary>
    /// <param name="graph">The PlayableGraph that will own the mixer of this track.</param>
    /// <param name="go">The GameObject that triggered the graph.</param>
    /// <param name="inputCount">The number of play jobs or clips for time.</param>
    /// <returns>Returns a ScriptPlayable of ScriptEventMixer</returns>
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        // Populate the displayName of the clips to match their event names.
        foreach (TimelineClip timeLineClip in m_Clips)
        {
            ScriptEventPlayableAsset eventAsset = timeLineClip.asset as ScriptEventPlayableAsset;
            if (eventAsset != null)
            {
                // Default label for clips with no event name, so a clip whose name was cleared
                // does not keep a stale label.
                timeLineClip.displayName = "ScriptEventPlayableAsset";
				if (eventAsset.m_Template != null && !string.IsNullOrEmpty(eventAsset.m_Template.m_EventName))
                {
					timeLineClip.displayName = eventAsset.m_Template.m_EventName;
                }
            }
        }

        // The mixer holds no logic; it exists only because the track must return a playable with
        // one input per clip.
        return ScriptPlayable<ScriptEventMixer>.Create(graph, inputCount);
    }
}
