/*
 * Holds a Unity Coroutine handle behind the ICoroutineWrapper interface.
 */
using UnityEngine;

public class CoroutineWrapperEngine : ICoroutineWrapper
{
	public Coroutine Coroutine
	{
		get;
		set;
	}
}
