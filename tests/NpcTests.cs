/*
 * Tests zombie and human AI: room tracking and waking, zombie states from idle through chasing,
 * attacking, eating and dancing, and the ranged zombie's cough. They also cover human wandering
 * and fleeing, infection, and the civilian's own controller. Each test finds NPCs by name, moves
 * them or the player, then checks state types, flags and room counts. The Friendly alias keeps
 * friendly states apart from enemy states with the same names, such as Wander and Hit.
 */
using System.Linq;
using CalviVex.EnemyAI;
using UnityEngine;
using Xunit;
using static Play;
using Friendly = CalviVex.FriendlyAI;

public class NpcTests
{
    static RoomManager Rooms => GameObject.FindObjectOfType<RoomManager>();
    static Room Room(int n) => Find<Room>("Room" + n);

    [Fact]
    public void RoomsTrackWhoIsInsideAndWakeThemWhenThePlayerEnters()
    {
        NewGame();
        // Level one starts with three humans and three zombies.
        Assert.Equal((3, 3), (Rooms.GetHumanNPCCount(), Rooms.GetZombieCount()));
        var zombie = Find<EnemyNpcControllerBase>("Zombie1");
        Assert.Equal(new[] { Room(2) }, Rooms.GetMyRooms(zombie.gameObject));
        // The zombie's own room comes first, then its neighbours.
        Assert.Equal(new[] { Room(2), Room(1), Room(3) }, Rooms.GetMyRoomsAndNeighbors(zombie.gameObject));
        // Only the player's starting room is active; Zombie1 stays Idle until the player enters
        // room 2 at (20, 0, -14).
        Assert.True(Room(1).isActive);
        Assert.False(Room(2).isActive || zombie.isActivated);
        Assert.IsType<Idle>(zombie.currentState);

        Player.position = new Vector3(20, 0, -14);
        Frames(2);
        Assert.True(Room(2).isActive && zombie.isActivated);
        Assert.IsType<Wander>(zombie.currentState);
        Assert.Equal(new[] { Room(2) }, Rooms.GetMyRooms(Player.gameObject));
    }

    [Fact]
    public void AZombieChasesAttacksReactsAndDiesIntoFood()
    {
        NewGame();
        var zombie = Find<EnemyNpcControllerBase>("Zombie1");
        // Zero delay between hit events lets the first attack land at once, taking 10 from the
        // player's 200.
        zombie.timeBetweenHitEvents = 0;
        Player.position = zombie.transform.position + new Vector3(0, 0, -4);
        Until(() => zombie.currentState is Chase, 2);
        Until(() => zombie.currentState is Attack && zombie.isAttacking, 2);
        Until(() => GSM.playerState.health.currentHealth == 190, 2);

        var health = zombie.GetComponent<Health>();
        // 30 damage puts the zombie in Hit and makes it agitated and hungry; 70 more brings the
        // total to 100 and kills it. A dead zombie moves to layer 15 and counts as food in room 2.
        health.Damage(30);
        Assert.IsType<Hit>(zombie.currentState);
        Assert.True(zombie.isAggitated && zombie.isHungry);
        health.Damage(70);
        Frames(2);
        Assert.True(zombie.isDead);
        Assert.IsType<ZombieFood>(zombie.currentState);
        Assert.Equal(15, zombie.gameObject.layer);
        Assert.Contains(zombie.gameObject, Rooms.GetFoodInRooms(new[] { Room(2) }.ToList()));
        Assert.Equal(1, GameObject.FindObjectOfType<LevelSystemManager>().score.zombiesKilled);
    }

    [Fact]
    public void AHungryZombieEatsACorpse()
    {
        NewGame();
        var corpse = Find<Food>("Zombie2");
        corpse.transform.position += new Vector3(2.5f, 0, 2.5f);
        corpse.GetComponent<Health>().Damage(100);
        var zombie = Find<EnemyNpcControllerBase>("Zombie1");
        // At 50 health Zombie1 goes for the corpse; eating is expected to raise it to 70 and leave
        // the corpse at 80 food.
        zombie.GetComponent<Health>().currentHealth = 50;
        Player.position = new Vector3(28, 0, 14);
        Until(() => zombie.currentState is ChaseFood, 3);
        Until(() => zombie.currentState is Eat && zombie.GetHealth() == 70, 5);
        Assert.Equal(80, corpse.currentFood);
    }

    [Fact]
    public void ZombiesEatTheDeadPlayerAndDanceWhenTheGameIsWon()
    {
        NewGame();
        var zombie = Find<EnemyNpcControllerBase>("Zombie1");
        // The player stands at this spot before dying so that Zombie1 switches to EatPlayer.
        Player.position = new Vector3(16, 0, -10);
        Frames(2);
        GSM.playerState.health.Damage(500);
        Frames();
        Assert.IsType<EatPlayer>(zombie.currentState);
        Until(() => zombie.GetComponent<Animator>().GetBool("Eat"), 5);
        // A zombie placed with no health lies dead and has no states; the win still goes out.
        Engine.Build(() => Object.Instantiate(Host.Prefabs.Zombie(2), new Vector3(10, 0, 10), Quaternion.identity).GetComponent<Health>().currentHealth = 0);
        Frames(2);

        GSM.GameWon();
        Seconds(1.5f);
        // After the win the zombie's DanceType is 0 or 1.
        Assert.Contains(zombie.GetComponent<Animator>().GetInteger("DanceType"), new[] { 0, 1 });
        Assert.True(zombie.isDead && !zombie.agent.enabled);
    }

    [Fact]
    public void TheRangedZombieCoughsAtThePlayer()
    {
        ReachLevel(1);
        var zombie = Find<Enemy2Controller>("RangedZombie");
        // A zero interval lets the first cough particles do damage.
        Player.GetComponent<ZombieCoughCollider>().timeBetweenParticleEffectDamage = 0;
        Player.position = zombie.transform.position + new Vector3(0, 0, 4);
        Until(() => GameObject.Find("ZombieCough(Clone)") != null, 3);
        Assert.True(GameObject.Find("ZombieCough(Clone)").GetComponent<ParticleSystem>().isPlaying);
        Until(() => GSM.playerState.health.currentHealth < 200, 2);
    }

    [Fact]
    public void HumansWanderAndFleeFromZombies()
    {
        NewGame();
        var human = Find<FriendlyNpcController>("Human2");
        Assert.IsType<Friendly.Wander>(human.currentState);
        // Put back at its spawn in the first room, wherever it wandered: it flees to the second
        // room, and the zombie moved there sends it back to the first, away from both zombies.
        human.transform.position = new Vector3(6, 0, -6);
        var zombie = Find<Transform>("Zombie1");
        zombie.position = human.transform.position + new Vector3(3, 0, 0);
        Frames(3);
        Assert.IsType<Friendly.Flee>(human.currentState);
        Seconds(1);
        Assert.True(Vector3.Distance(human.transform.position, zombie.position) > 5);
        // A zombie near the point it reaches keeps it fleeing, on to a new point.
        var agent = human.GetComponent<UnityEngine.AI.NavMeshAgent>();
        var first = agent.destination;
        zombie.position = first + new Vector3(3, 0, 0);
        Until(() => agent.destination != first || !(human.currentState is Friendly.Flee), 3);
        Assert.IsType<Friendly.Flee>(human.currentState);
        Until(() => human.ReachedDestination(), 3);
    }

    [Fact]
    public void AnInfectedHumanTurnsIntoAZombieAndSerumRestoresSkin()
    {
        NewGame();
        var human = Find<FriendlyNpcController>("Human2");
        var skin = human.skin.materials[1];
        human.GetComponent<Health>().Damage(50);
        Assert.IsType<Friendly.Hit>(human.currentState);
        // Damage tints the skin material and puts the human in Hit, then Flee on the next frame.
        // Healing 45 of the 50 restores white.
        Assert.NotEqual(Color.white, skin.color);
        Frames();
        Assert.IsType<Friendly.Flee>(human.currentState);
        human.GetComponent<Health>().Heal(45);
        Assert.Equal(Color.white, skin.color);

        var at = human.transform.position;
        // Killing the human drops the count at once. Within 4.6 s a risen zombie stands within a
        // unit of where it fell, and a second later the human object is gone.
        human.GetComponent<Health>().Damage(100);
        Assert.Equal(2, Rooms.GetHumanNPCCount());
        Seconds(4.6f);
        var risen = GameObject.FindObjectsOfType<Enemy1Controller>().Single(z => z.isTransitioned);
        Assert.True(Vector3.Distance(at, risen.transform.position) < 1);
        Seconds(1);
        Assert.Null(GameObject.Find("Human2"));
        Assert.Equal(1, GameObject.FindObjectOfType<LevelSystemManager>().score.humansKilled);
    }

    [Fact]
    public void TheCivilianWandersFleesAndTurnsWhenKilled()
    {
        NewGame();
        var civilian = Find<HealthyNpcController>("Civilian");
        var start = civilian.transform.position;
        Seconds(1);
        // Left alone for a second, the civilian stays Normal and moves more than half a unit.
        Assert.Equal(HealthyNpcController.CharacterState.Normal, civilian.currentCharacterState);
        Assert.True(Vector3.Distance(start, civilian.transform.position) > 0.5f);
        // A wall ahead and to the right turns it left.
        civilian.transform.rotation = Quaternion.identity;
        var wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Environment") };
        wall.AddComponent<BoxCollider>().size = new Vector3(3, 2, 1);
        wall.transform.position = civilian.transform.position + new Vector3(1.3f, 0.5f, 5);
        Frames();
        Assert.True(civilian.transform.forward.x < 0);
        GameObject.Destroy(wall);

        // A zombie four units to the side scares it. After two real seconds it is still on the
        // ground and still counted among the three humans.
        Find<Transform>("Zombie1").position = civilian.transform.position + new Vector3(4, 0, 0);
        Frames(3);
        Assert.Equal(HealthyNpcController.CharacterState.Scared, civilian.currentCharacterState);
        RealSeconds(2);
        Assert.Equal((0, 3), (civilian.transform.position.y, Rooms.GetHumanNPCCount()));
        // It faces the flee point, which lies along an axis from where it picked it.
        var facing = civilian.transform.forward;
        Assert.True(System.Math.Abs(facing.x) > 0.999f || System.Math.Abs(facing.z) > 0.999f);

        civilian.GetComponent<Health>().Damage(100);
        // Death sets Dead at once. After 5.2 s the civilian is replaced by a zombie2 clone marked
        // as transitioned.
        Assert.Equal(HealthyNpcController.CharacterState.Dead, civilian.currentCharacterState);
        Seconds(5.2f);
        Assert.Null(GameObject.Find("Civilian"));
        Assert.Contains(GameObject.FindObjectsOfType<Enemy1Controller>(), z => z.isTransitioned && z.name == "zombie2(Clone)");
    }

    [Fact]
    public void TheFinalFightSpawnsHumansForTheWanderPoints()
    {
        ReachLevel(2);
        int before = Rooms.GetHumanNPCCount();
        Player.position = GameObject.Find("ActivateFinalFight").transform.position;
        Frames(2);
        // Real and game time both pass before the clones are counted: two spawn, each with 80 to
        // 99 health, and the room count rises by two.
        RealSeconds(1.5f);
        Seconds(0.5f);
        var spawned = GameObject.FindObjectsOfType<FriendlyNpcController>().Where(h => h.name.EndsWith("(Clone)")).ToList();
        Assert.Equal(2, spawned.Count);
        Assert.All(spawned, h => Assert.InRange(h.GetCurrentHealth(), 80, 99));
        Assert.Equal(before + 2, Rooms.GetHumanNPCCount());
    }
}
