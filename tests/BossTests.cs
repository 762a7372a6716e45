/*
 * Drives the game's boss fights end to end through the Play helpers. Each test starts a new game
 * or a later level and places the player relative to a boss. It then advances time until the
 * boss's state machine, read as the type of currentState, reaches the expected state. Bosses are
 * hurt directly through their Health component rather than through combat. Results are checked on
 * the player's health, sound sources, animator parameters, the NavMeshAgent destination and UI
 * objects. Timing fields such as timeBetweenHitEvents, rangedCooldownTime and targetResetTime are
 * set before the fight so the awaited states come within each wait's limit.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Play;
using BossAI = CalviVex.EnemyBossAI;
using Boss3AI = CalviVex.EnemyBoss3AI;

public class BossTests
{
    [Fact]
    public void BossOneWakesChasesAttacksAndItsDeathEndsTheLevel()
    {
        NewGame();
        var boss = Find<BossNpcController>("Boss");
        boss.timeBetweenHitEvents = 0;
        Seconds(0.2f);
        Assert.IsType<BossAI.Idle>(boss.currentState);
        // Four metres from the boss along minus z is close enough for the boss to leave Idle and
        // chase.
        Player.position = boss.transform.position + new Vector3(0, 0, -4);
        Until(() => boss.currentState is BossAI.Chase, 2);
        // The chase re-aims at its target only once per targetResetTime.
        var agent = boss.GetComponent<UnityEngine.AI.NavMeshAgent>();
        Until(() => Vector3.Distance(agent.destination, Player.position) < 0.01f, 4);
        var target = agent.destination;
        // After the destination has matched, the player steps 0.5 m sideways, but three frames
        // later the agent must still hold the old point because the re-aim interval has not
        // passed.
        Player.position += new Vector3(0.5f, 0, 0);
        Frames(3);
        Assert.Equal(target, agent.destination);
        Until(() => boss.currentState is BossAI.Attack && boss.isAttacking, 3);
        // An exact value, so a second hit landing before the check would fail the test.
        Until(() => GSM.playerState.health.currentHealth == 190, 2);

        // Taking 100 leaves a 2/3 bar, which implies 300 maximum health, and the next 200 brings
        // it to zero and so to Die.
        boss.GetComponent<Health>().Damage(100);
        Assert.IsType<BossAI.Hit>(boss.currentState);
        Assert.True(boss.isAggitated);
        // The health bar is read one frame after the damage, not in the same frame.
        Frames();
        Assert.True(boss.healthBar.gameObject.activeSelf);
        Assert.Equal(2 / 3f, boss.healthBar.value, 3);
        boss.GetComponent<Health>().Damage(200);
        Assert.IsType<BossAI.Die>(boss.currentState);
        Until(() => UI.sceneOver1.activeSelf, 4);
        boss.TransitionToZombie();
        Assert.IsType<BossAI.GlobalTransition>(boss.currentState);
    }

    [Fact]
    public void BossTwoUsesItsThreeAttacks()
    {
        ReachLevel(1);
        var boss = Find<Boss2Controller>("Boss");
        boss.timeBetweenHitEvents = 0;
        // At 1.5 m the player is already in melee range, so the boss goes straight to attacking.
        Player.position = boss.transform.position + new Vector3(0, 0, -1.5f);
        Until(() => boss.currentState is BossAI.Attack && boss.isAttacking, 3);
        var animator = boss.GetComponent<Animator>();
        // Type 0 pairs with the kick sound and type 1 with the punch sound, as the sound names
        // below check.
        int type = animator.GetInteger("AttackType");
        Assert.Contains(type, new[] { 0, 1 });
        Assert.True(GSM.soundManager.sounds.First(s => s.name == (type == 0 ? "boss2kick" : "boss2punch")).source.isPlaying);
        var other = GSM.soundManager.sounds.First(s => s.name == (type == 0 ? "boss2punch" : "boss2kick")).source;
        // Until the attack ends, the attack type must stay fixed and the other move's sound must
        // never start.
        Until(() =>
        {
            Assert.Equal((type, false), (animator.GetInteger("AttackType"), other.isPlaying));
            return !boss.isAttacking;
        }, 2);
        Until(() => GSM.playerState.health.currentHealth < 200, 2);

        boss.GetComponent<Health>().Damage(10);
        // After taking a hit, the next attack must be type 2, the jump kick.
        Until(() => boss.currentState is BossAI.Attack && boss.GetComponent<Animator>().GetInteger("AttackType") == 2, 3);
        Assert.True(GSM.soundManager.sounds.First(s => s.name == "boss2jumpKick").source.isPlaying);

        boss.GetComponent<Health>().Damage(400);
        Until(() => UI.sceneOver2.activeSelf, 4);
    }

    [Fact]
    public void BossThreeBreathesFireOnItsCooldownFightsUpCloseAndEvades()
    {
        ReachLevel(2);
        var boss = Find<Boss3Controller>("BossA");
        // Only BossA is fought, so the second final boss cannot interfere.
        Find<Boss3Controller>("BossB").gameObject.SetActive(false);
        boss.rangedCooldownTime = 0;
        boss.targetResetTime = 1;
        // Four metres away on minus x; with no cooldown, the boss must pick the fire breath from
        // there.
        Player.position = boss.transform.position + new Vector3(-4, 0, 0);
        Until(() => boss.currentState is Boss3AI.Wander || boss.currentState is Boss3AI.Chase, 2);
        Until(() => boss.currentState is Boss3AI.RangedAttack, 3);
        Until(() => GameObject.Find("FireBreath(Clone)") != null, 2);
        Until(() => boss.currentState is Boss3AI.Evade, 2);

        // A 60-second cooldown rules out the breath, and 1.2 m puts the player in melee range.
        boss.rangedCooldownTime = 60;
        Player.position = boss.transform.position + new Vector3(-1.2f, 0, 0);
        int before = GSM.playerState.health.currentHealth;
        Until(() => boss.currentState is Boss3AI.Attack && boss.isAttacking, 3);
        Until(() => GSM.playerState.health.currentHealth < before, 2);
        Until(() => boss.currentState is Boss3AI.Evade, 2);

        // A fire breath a minute ago is past a ten-second cooldown. Then it flees to the point
        // farthest from the player: 9 m on along the player's aim.
        boss.rangedCooldownTime = 10;
        // The cooldown is measured against the wall clock through DateTime.Now, not against game
        // time.
        boss.lastRangedAttackTime = System.DateTime.Now.AddSeconds(-61);
        Player.position = boss.transform.position + new Vector3(-4, 0, 0);
        Aim(boss.transform.position);
        Until(() => boss.currentState is Boss3AI.RangedAttack, 3);
        Until(() => boss.currentState is Boss3AI.Evade, 2);
        Frames();
        // The player stands 4 m from the boss and aims at it, so a point 9 m beyond the boss lies
        // 4 + 9 = 13 m from the player, compared here to one decimal place.
        Assert.Equal(13, Vector3.Distance(boss.GetComponent<UnityEngine.AI.NavMeshAgent>().destination, Player.position), 1);
        boss.TransitionToZombie();
        Assert.IsType<Boss3AI.GlobalTransition>(boss.currentState);
    }

    [Fact]
    public void KillingBothFinalBossesWinsTheGame()
    {
        ReachLevel(2);
        var first = Find<Boss3Controller>("BossA");
        var second = Find<Boss3Controller>("BossB");
        first.GetComponent<Health>().Damage(300);
        Assert.IsType<Boss3AI.Die>(first.currentState);
        // Two seconds after the first final boss dies the game is not over, because both must
        // fall.
        Seconds(2);
        Assert.False(GSM.gameState.isGameOver);
        second.GetComponent<Health>().Damage(300);
        Seconds(1.2f);
        Assert.True(GSM.gameState.isGameOver);
        Assert.True(Player.GetComponent<Animator>().GetBool("winDance"));
        // The win dance starts at once, but the ending screen shows only several seconds later.
        Seconds(7);
        Assert.True(UI.level3Ending.activeSelf);
    }

    [Fact]
    public void BossTriggersSwitchTheMusicAndBossOneDropsTheKeycard()
    {
        NewGame();
        Player.position = GameObject.Find("Boss1Music").transform.position;
        // Two frames let the trigger volume register the player before the music is read.
        Frames(2);
        Assert.Equal("bossFight1Music", GSM.soundManager.currentMusicTrack.name);
        Player.position = GameObject.Find("Boss1Exit").transform.position;
        Frames(2);
        Assert.Equal("level1Music", GSM.soundManager.currentMusicTrack.name);

        var boss = Find<BossNpcController>("Boss");
        // The boss is moved to a known point so the dropped keycard's position can be matched to
        // it.
        boss.transform.position = new Vector3(30, 0, 8);
        boss.GetComponent<Health>().Damage(300);
        var keycard = GameObject.FindObjectsOfType<KeycardPickup>(); 
        // Exactly one keycard must exist, so the scene held none before the boss died.
        Assert.Single(keycard);
        Assert.Equal(new Vector3(30, 0, 8), keycard[0].transform.position);
    }

    [Fact]
    public void TheQuestZombiesDeathShowsTheMedkitHint()
    {
        NewGame();
        Find<Health>("Zombie1").Damage(100);
        var hud = UI.HUD.GetComponent<HudController>();
        Assert.True(hud.messageCenter.activeSelf);
        Assert.StartsWith("Phew, that was close!", hud.messageText.text);
        // The hint appears at once and has closed 6.5 seconds later.
        Seconds(6.5f);
        Assert.False(hud.messageCenter.activeSelf);
    }
}
