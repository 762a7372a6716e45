/*
 * Holds the level's three counters; each Add method increments one by one and then raises
 * onScoreChange, whose handlers read the public fields.
 */
using System;
using UnityEngine;

public class Score : MonoBehaviour
{
    public int humansHealed;
    public int humansKilled;
    public int zombiesKilled;

    public event Action onScoreChange;
    public void AddHumanHealed() {
        humansHealed += 1;
        DispatchScoreChange();
    }
    public void AddHumanKilled() {
        humansKilled += 1;
        DispatchScoreChange();
    }
    public void AddZombieKilled() {
        zombiesKilled += 1;
        DispatchScoreChange();
    }
    public void DispatchScoreChange() {
        onScoreChange?.Invoke();
    }
}
