/*
 * Cooldown progress as a fraction: Fire resets it to 0, and each IncrementElapsedTime raises it
 * toward 1. For example, 0.2 s into a 0.5 s cooldown gives 0.4.
 */
using UnityEngine;

public class WeaponCooldown
{
    public float elapsedCycle { get; private set; }

    private float elapsedTime;
    private float cooldownTime;

    public WeaponCooldown(float cooldownTime)
    {
        this.cooldownTime = cooldownTime;
        elapsedTime = 0.0f;
        // Starts at 1, so a new weapon is ready at once.
        elapsedCycle = 1.0f;
    }

    public void IncrementElapsedTime(float deltaTime)
    {
        if (elapsedCycle < 1.0f)
        {
            elapsedTime += deltaTime;
            elapsedCycle = Mathf.Min(1.0f, elapsedTime / cooldownTime);
        }
    }

    public bool IsReady()
    {
        return elapsedCycle >= 1.0f;
    }

    public void Fire()
    {
        elapsedTime = 0.0f;
        elapsedCycle = 0.0f;
    }
}
