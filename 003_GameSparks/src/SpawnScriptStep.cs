/*
 * Only stores a script name and its parameters; both step methods keep the base behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnScriptStep : TutorialStep {

	public string ScriptName;
	public List<string> Params;
}
