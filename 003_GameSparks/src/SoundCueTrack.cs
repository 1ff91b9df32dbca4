/*
 * Timeline track that accepts SoundCue clips and, whenever its mixer is built, renames each clip
 * after the cue it holds before returning an empty SoundCueMixer.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(1.0f, 0.7f, 0.2f)]
[TrackClipType(typeof(SoundCuePlayableAsset))]
public class SoundCueTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        foreach (TimelineClip clip in GetClips())
        {
            SoundCuePlayableAsset asset = clip.asset as SoundCuePlayableAsset;
            if (asset != null)
            {
                // Set first as a fallback, so clips without a template or cue still get a name.
                clip.displayName = "SoundCuePlayableAsset";
                if (asset.m_Template != null && asset.m_Template.m_SoundCue != null)
                {
                    clip.displayName = asset.m_Template.m_SoundCue.name;
                }
            }
        }

        // The mixer gets one input per clip, but since it is empty, each clip's behaviour plays on
        // its own.
        return ScriptPlayable<SoundCueMixer>.Create(graph, inputCount);
    }
}
