/*
 * Gives a boss that gets its movement, animator and attack state from BossNpcController two more
 * attacks. Each StartAttack method stops the NavMeshAgent, clears the animator flags, sets the
 * Attack bool with an AttackType of 0, 1 or 2 and that attack's animator speed, then plays a
 * sound. LookAtPlayer turns the boss toward the player and then ends the attack once the player is
 * out of range.
 */
using UnityEngine;
using System;

public class Boss2Controller : BossNpcController
{
    public float minAttack2Distance = 1.8f;
    public float attack2AnimatorSpeed = 1f;
    public float attack2PlayTime = 0.5f;
    public float attack2CoolDown = 0.5f;
    [HideInInspector]
    public DateTime lastAttack2Time;

    public float minAttack3Distance = 1.8f;
    public float attack3AnimatorSpeed = 1f;
    public float attack3PlayTime = 0.5f;
    public float attack3CoolDown = 0.5f;
    [HideInInspector]
    public DateTime lastAttack3Time;

    public float playerBezerkHealthTheshold = 0.5f;

    public override void StartAttack()
    {
        isAttacking = true;
        // Velocity is zeroed as well as stopping the agent, so no leftover motion carries into the
        // attack animation.
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 0);
        animator.speed = attack1AnimatorSpeed;
        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss2kick);
    }

    public void StartAttack2()
    {
        isAttacking = true;
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 1);
        animator.speed = attack2AnimatorSpeed;
        //play sound effect
        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss2punch);
    }

    public void StartAttack3()
    {
        isAttacking = true;
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 2);
        animator.speed = attack3AnimatorSpeed;
        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss2jumpKick);
    }

    public void LookAtPlayer()
    {
        // The boss turns before the range check, so it faces the player even on the call that ends
        // the attack.
        transform.LookAt(GSM.playerState.playerTransform.position);
        CheckForExit();
    }

    private void CheckForExit()
    {
        // The range test uses minAttack1Distance whichever attack is playing; with the default
        // 1.8, a player 2.0 units away ends the attack.
        if (Vector3.Distance(transform.position, GSM.playerState.playerTransform.position) > minAttack1Distance)
        {
            //Did this to reset animator, for some reason animator is bugged and will not update when states exit
            animator.enabled = false;
            animator.enabled = true;
            CompleteAttack();
        }
    }
}
