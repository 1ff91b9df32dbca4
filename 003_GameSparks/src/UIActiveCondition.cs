/*
 * Tutorial condition that holds when every listed GameObject is active by its own flag
 * (activeSelf, ignoring parents); an empty list counts as satisfied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIActiveCondition : TutorialCondition
{
	public List<GameObject> ActiveObjects = new List<GameObject>();

    protected override bool IsSatisfied
    {
        get
        {
			foreach (GameObject activeObject in ActiveObjects)
			{
				if (activeObject.activeSelf == false)
				{
					return false;
				}
			}
			return true;
        }
    }
}
