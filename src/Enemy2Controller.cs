/*
 * Gives an enemy a thrown particle attack on top of EnemyNpcControllerBase and can hold its facing
 * still while the attack effect plays. DisableRotation and EnableRotation set the flag that
 * StartAttack checks.
 */
using System;

using CalviVex.EnemyBossAI;
using UnityEngine.AI;

using UnityEngine;

using UnityEngine.Animations.Rigging;






public class Enemy2Controller : EnemyNpcControllerBase
{
    #region generalVariables
    public ParticleSystem attackParticle;

    // Variables to track attack timing
    public float attackCooldown = 2; // Cooldown between attacks
    private DateTime lastAttack; // Time of the last attack
    private float agentVelocity = 0f;
    private float agentRotationalVelocity = 0f;
    #endregion

    protected SoundEffect thrower = SoundEffect.Thrower;

    public GameObject greenWeaponAttack;

    public Transform greenWeaponSpawnPoint;

    [HideInInspector]
    public bool isPlayingEffect;

    /// <summary>
    /// Rotation saved when an attack starts, restored on each later StartAttack call while
    /// isPlayingEffect is set.
    /// </summary>
    Quaternion currentRotation;

    public void PlayAttackParticle()
    {
        // The effect is parented to the enemy's parent rather than the enemy, so it does not
        // follow the enemy; it faces opposite the spawn point and is destroyed after 5 seconds.
        GameObject greenWeaponObject = Instantiate(greenWeaponAttack, greenWeaponSpawnPoint.position, Quaternion.identity, this.transform.parent);
        greenWeaponObject.transform.forward = -greenWeaponSpawnPoint.forward;
        ParticleSystem greenParticle = greenWeaponObject.GetComponent<ParticleSystem>();
        greenParticle.Play();
        Destroy(greenWeaponObject, 5);

        GSM = FindObjectOfType<GameSystemManager>();
        GSM.soundManager.PlaySoundEffect(thrower);
    }

    public override void StartAttack()
    {
        // Only a call made while no effect is playing starts the attack animation and saves the
        // rotation; calls made while an effect is playing snap back to the saved rotation.
        if (!isPlayingEffect)
        {
            agent.isStopped = true;
            ResetAnimator();

            animator.SetBool("Attack", true);
            animator.speed = attackAnimatorSpeed;

            currentRotation = this.transform.rotation;
        }
        else
        {
            this.transform.rotation = currentRotation;
            Debug.Log(this.transform.rotation);
        }
      
    }


    public void DisableRotation()
    {
        isPlayingEffect = true;
    }

    public void EnableRotation()
    {
        isPlayingEffect = false;
    }


}
