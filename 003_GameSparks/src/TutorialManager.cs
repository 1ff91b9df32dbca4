/*
 * Keeps a process-wide map from tutorial name to completed flag. The map is loaded from a file
 * under Application.persistentDataPath when the singleton is first used and rewritten in full on
 * every change. Each line of the file holds the flag, a tab, then the name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
class TutorialState {
    Dictionary<string, bool> Completed;
}

public class TutorialManager  {
    private static readonly TutorialManager s_instance = new TutorialManager();
    public static TutorialManager Instance { get { return s_instance; } }

    const string s_fileName = "tutorial_states";
    string m_filePath;

    Dictionary<string, bool> m_completed;

    /// <summary>
    /// When true, IsComplete reports every tutorial complete without changing the stored map.
    /// </summary>
    public bool SkipAll;

    private TutorialManager() {
        m_filePath = Path.Combine(Application.persistentDataPath, s_fileName);
        Loadstate();
    }

    public void ResetAll() {
        m_completed = new Dictionary<string, bool>();
        SaveState();
    }

    public bool IsComplete(string tutorialName) {
        if(SkipAll) {
            return true;
        }

        bool isComplete;
        if (m_completed.TryGetValue(tutorialName, out isComplete)) {
            return isComplete;
        }
        return false;
    }

    public void SetComplete(string tutorialName, bool complete) {
        m_completed[tutorialName] = complete;
        SaveState();
    }

    void Loadstate() {
        if(!File.Exists(m_filePath)) {
            m_completed = new Dictionary<string, bool>();
            return;
        }

        try {
            m_completed = new Dictionary<string, bool>();
            foreach (string line in File.ReadAllLines(m_filePath)) {
                // Splitting at the first tab lets names containing tabs round-trip, since the flag
                // never contains one; e.g. "True\tBasics" sets Basics to true, and a later
                // duplicate line wins.
                int separator = line.IndexOf('\t');
                if (separator < 0) {
                    continue;
                }
                bool complete;
                if (bool.TryParse(line.Substring(0, separator), out complete)) {
                    m_completed[line.Substring(separator + 1)] = complete;
                }
            }
        } catch (Exception e) {
            // A read failure is logged and leaves an empty map, so every tutorial counts as
            // incomplete.
            Debug.LogErrorFormat("Unable to load tutorial state: {0}", e);
            m_completed = new Dictionary<string, bool>();
        }
    }

    void SaveState() {
        try {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, bool> entry in m_completed) {
                lines.Add(entry.Value + "\t" + entry.Key);
            }
            File.WriteAllLines(m_filePath, lines.ToArray());
        } catch(Exception e) {
            // Save errors are only logged; the in-memory map stays changed.
            Debug.LogErrorFormat("Unable to save tutorial state: {0}", e);
        }
    }
}
