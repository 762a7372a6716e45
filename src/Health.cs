/*
 * Holds hit points between 0 and maxHealth, changed by Heal and Damage or by DeliverPayload, which
 * routes an attacker's points to one of them, and announces each change through events. Both are
 * ignored once the game state reports game over, and both read GSM, which is only set in Start.
 * Healing a HumanNPC also adds to the level score.
 */
using System;
using UnityEngine;

public interface IHealth
{
    void Heal (int points);
    void Damage (int points);

    event Action onActionHeal;
    event Action onActionDamage;
    event Action onActionDie;
    event Action onActionRez;

    void DeliverPayload(Attacker attacker, LayerMask recipientLayer);
    bool IsDead();
}

public class Health : MonoBehaviour, IHealth
{
    public int maxHealth;
    public int currentHealth;
    private GameSystemManager GSM;

    public event Action onActionDamage;
    public event Action onActionHeal;
    public event Action onActionDie;
    public event Action onActionRez;

    public bool IsDead ()
    {
        return currentHealth == 0;
    }

    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    public void DeliverPayload (Attacker attacker, LayerMask recipientLayer)
    {
        if (attacker.isMedicineBullet) // if the bullet was a medicine bullet, make sure the recipient layer is zombie or humanNPC
        {
            // A medicine bullet damages zombies and heals human NPCs; on any other layer it does
            // nothing.
            if (recipientLayer == RoomConstants.zombieLayer)
            {
                Damage(attacker.damagePoints);
            }
            else if (recipientLayer == RoomConstants.humanNPCLayer)
            {
                Heal(attacker.damagePoints);
            }
        }
        else
        {
            // Other attackers damage with positive points and heal by the size of negative ones;
            // zero does nothing.
            if (attacker.damagePoints > 0)
            {
                Damage(attacker.damagePoints);
            }
            else if (attacker.damagePoints < 0)
            {
                Heal(-attacker.damagePoints);
            }
        }
    }

    public void Heal (int points)
    {
        if (!GSM.gameState.isGameOver)
        {
            int initialHealth = currentHealth;
            // Clamps at maxHealth: at 8 of 10, healing 5 gives 10, and healing at full health
            // raises no event and adds no score.
            currentHealth = Mathf.Min(currentHealth + points, maxHealth);

            if (initialHealth < currentHealth)
            {
                if (gameObject.layer == RoomConstants.humanNPCLayer)
                {
                    // Only track heals of HumanNPCs for the score
                    FindObjectOfType<LevelSystemManager>().score.AddHumanHealed();
                }
                DispatchHeal();
            }
        }
    }

    public void Damage(int points)
    {
        if (!GSM.gameState.isGameOver)
        {
            // Clamps at 0; because zero health dispatches death, damaging an object that is
            // already at 0 raises onActionDie again.
            currentHealth = Mathf.Max(currentHealth - points, 0);

            if (currentHealth > 0)
            {
                DispatchDamage();
            }
            else
            {
                DispatchDie();
            }
        }
    }

    private void DispatchDamage()
    {
        // The null check skips raising an event that has no subscribers.
        if (null != onActionDamage)
        {
            onActionDamage();
        }
    }

    private void DispatchHeal()
    {
        if (null != onActionHeal)
        {
            onActionHeal();
        }
    }

    private void DispatchDie()
    {
        if (null != onActionDie)
        {
            onActionDie();
        }
    }

    private void DispatchRez()
    {
        if (null != onActionRez)
        {
            onActionRez();
        }
    }
}
