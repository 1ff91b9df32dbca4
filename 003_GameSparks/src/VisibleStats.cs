/*
 * Serializable holder for a list of CardStat entries; the default constructor starts it empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VisibleStats
{
    public List<CardStat> Stats;
    
    public VisibleStats()
    {
        Stats = new List<CardStat>();
    }

    public VisibleStats(List<CardStat> stats)
    {
        Stats = stats;
    }
}
