/*
 * Serializable holder of the player's kill and heal counters.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class PlayerPerformanceStats
{
    public int zombiesKilled { get; set; }
    public int humansKilled { get; set; }
    public int humansHealed { get; set; }
}
