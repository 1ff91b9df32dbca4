/*
 * Pins the object's world height to 0.1 every frame, leaving x and z free.
 */
using UnityEngine;

public class DropShadowBehaviour : MonoBehaviour {

	void Update () 
	{
		var tempPos = transform.position;
		tempPos.y = 0.1f;
		transform.position = tempPos;
	}
}
