using UnityEngine;

/// <summary>
/// Just put on an object. When that object is found by the ScriptEventPlayable it will be sent the message.
/// </summary>
public class ScriptEventListener : MonoBehaviour
{

}
