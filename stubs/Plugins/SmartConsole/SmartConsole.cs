// Stand-in for the SmartConsole plug-in (global namespace), as the game calls it: a MonoBehaviour
// found with FindObjectOfType, and the statics RegisterCommand(name, handler) for debug commands,
// ExecuteLine(line) for commands sent by the backend, IsOpen() and Close().
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The debug console. There is no console window here: IsOpen() is always false and Close() has
/// nothing to close. ExecuteLine takes "name args...", finds the command registered under the
/// first word and calls it with the whole line, its words joined by single spaces (handlers split it
/// on ' ' and read their arguments from index 1). An unknown command logs an error; registering a name again
/// replaces the earlier handler.
/// </summary>
public class SmartConsole : MonoBehaviour
{
	public delegate void Command(string parameters);

	static readonly Dictionary<string, Command> s_Commands = new Dictionary<string, Command>(StringComparer.Ordinal);
	static readonly object s_Lock = new object();

	public static void RegisterCommand(string name, Command callback)
	{
		if (string.IsNullOrEmpty(name) || callback == null)
		{
			Debug.LogError("SmartConsole.RegisterCommand: a command needs a name and a handler");
			return;
		}
		lock (s_Lock)
		{
			s_Commands[name] = callback;
		}
	}

	public static void ExecuteLine(string inputLine)
	{
		string[] words = (inputLine ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		string name = words[0];
		string line = string.Join(" ", words);
		Command command;
		lock (s_Lock)
		{
			s_Commands.TryGetValue(name, out command);
		}
		Debug.Log("> " + line);
		if (command == null)
		{
			Debug.LogError("SmartConsole: unknown command '" + name + "'");
			return;
		}
		command(line);
	}

	public static bool IsOpen()
	{
		return false;
	}

	public static void Close()
	{
	}
}
