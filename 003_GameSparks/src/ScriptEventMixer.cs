using System;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// This class is required but can be left blank.
/// This will contain any extra logic if required t support ease-in & ease-out.
/// </summary>
[Serializable]
class ScriptEventMixer : PlayableBehaviour
{
}
