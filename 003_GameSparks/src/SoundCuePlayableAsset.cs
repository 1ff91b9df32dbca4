/*
 * Timeline clip asset that holds a SoundCuePlayable template; each playable made from it gets its
 * own copy of that template.
 */
using UnityEngine;
using UnityEngine.Timeline;   
using UnityEngine.Playables;

[System.Serializable]
public class SoundCuePlayableAsset : PlayableAsset, ITimelineClipAsset
{
    public SoundCuePlayable m_Template = new SoundCuePlayable();

    public ClipCaps clipCaps
    {
        // Only clip-in is supported, so other clip features such as blending or looping are not
        // offered.
        get { return ClipCaps.ClipIn; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        // The template is cloned into the graph, so m_Playing is tracked per playable and not
        // shared through the asset.
        return ScriptPlayable<SoundCuePlayable>.Create(graph, m_Template, 0);
    }
}
