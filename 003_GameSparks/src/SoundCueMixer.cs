/*
 * Empty mixer behaviour that SoundCueTrack creates for its clips; it adds no mixing logic.
 */
using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
class SoundCueMixer : PlayableBehaviour
{
}
