/*
 * Marks an object by Name so WaitForButtonClick can find a button under it.
 */
using UnityEngine;

public class TutorialTarget : MonoBehaviour {
    public string Name = string.Empty;
}
