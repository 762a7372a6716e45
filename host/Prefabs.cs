// Host, the stand-in for the Unity player: the prefab assets the scene files reference.
using System;
using System.Collections.Generic;
using CalviVex.SavingSystem;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    /// <summary>The project's prefab assets, built once per start of the player.</summary>
    public static class Prefabs
    {
        /// <summary>
        /// Prefabs keyed only by name, holding everything built since the last Clear.
        /// </summary>
        static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        /// <summary>
        /// After Clear, the next access to any prefab builds it again.
        /// </summary>
        internal static void Clear() => cache.Clear();

        /// <summary>
        /// Builds only when the name is absent, so the first build for a name wins.
        /// Bullet("PistolBullet", 10) followed by Bullet("PistolBullet", 50) returns the damage-10
        /// prefab both times. Gets nested inside a build store their own names first, and the outer
        /// name is stored only after its build returns.
        /// </summary>
        static GameObject Get(string name, Action<GameObject> build)
        {
            if (!cache.TryGetValue(name, out var prefab)) cache[name] = prefab = Prefab(name, build);
            return prefab;
        }

        public static GameObject GameSystemManager => Get("GameSystemManager", GameSystem.Build);

        // ---- attacks and effects --------------------------------------------------------------

        public static Attacker Bullet(string name, int damage, bool medicine = false) => Get(name, go =>
        {
            // A player projectile: a trigger sphere of radius 0.15 on a non-kinematic body without
            // gravity, moving at speed 30.
            go.layer = LayerMask.NameToLayer("PlayerAttack");
            go.Add<SphereCollider>(c => { c.radius = 0.15f; c.isTrigger = true; });
            go.Body(false);
            go.Add<Attacker>(a => { a.projectileSpeed = 30; a.damagePoints = damage; a.isMedicineBullet = medicine; a.selfDestructDelay = 0; });
        }).GetComponent<Attacker>();

        /// <summary>
        /// The caller picks the layer. The trigger sphere has radius 1 and is centred 1 up and 0.8
        /// forward on a kinematic body, with a 0.1 self-destruct delay.
        /// </summary>
        public static Attacker Punch(string name, string layer, int damage) => Get(name, go =>
        {
            go.layer = LayerMask.NameToLayer(layer);
            go.Add<SphereCollider>(c => { c.radius = 1f; c.center = new Vector3(0, 1, 0.8f); c.isTrigger = true; });
            go.Body(true);
            go.Add<Attacker>(a => { a.damagePoints = damage; a.selfDestructDelay = 0.1f; });
        }).GetComponent<Attacker>();

        public static Attacker NoiseMaker => Get("NoiseMaker", go =>
        {
            go.layer = LayerMask.NameToLayer("PlayerAttack");
            go.Add<SphereCollider>(c => { c.radius = 0.2f; c.isTrigger = true; });
            // Unlike bullets, the noise maker falls under gravity.
            go.Body(false, gravity: true);
            go.Add<ChainAttacker>(a =>
            {
                a.rotationDegsPerSec = 360;
                a.selfDestructDelay = 0;
                // The blast and its effect are separate cached prefabs, built the first time
                // NoiseMaker is built.
                a.blastAttacker = Get("NoiseMakerBlast", blast =>
                {
                    blast.layer = LayerMask.NameToLayer("PlayerAttack");
                    // The blast trigger radius is 3, matching the effect's guiRadius of 3. The
                    // attraction reaches 15 and lasts 5.
                    blast.Add<SphereCollider>(c => { c.radius = 3; c.isTrigger = true; });
                    blast.Body(true);
                    blast.Add<BlastAttacker>(b => { b.zombiesAttract = true; b.attractRadius = 15; b.attractDuration = 5; b.selfDestructDelay = 0.2f; });
                }).GetComponent<BlastAttacker>();
                a.blastEffect = Get("NoiseMakerBlastEffect", effect =>
                {
                    var graphic = New("Graphic", effect);
                    // One Graphic child serves as both the graphic and its spinner.
                    effect.Add<NoiseMakerBlastEffect>(e => { e.graphic = graphic; e.graphicSpinner = graphic; e.rotationDegsPerSec = 180; e.guiRadius = 3; });
                }).GetComponent<BlastEffect>();
            });
        }).GetComponent<Attacker>();

        public static MuzzleFlash MuzzleFlash => Get("MuzzleFlash", go => go.Add<MuzzleFlash>()).GetComponent<MuzzleFlash>();

        /// <summary>
        /// Prefabs with the same name share one object, such as ZombieHit for every zombie and
        /// boss.
        /// </summary>
        public static ParticleSystem Particles(string name) => Get(name, go => go.Add<ParticleSystem>()).GetComponent<ParticleSystem>();

        /// <summary>A particle cloud; the box stands for the volume its particles fly through.</summary>
        public static GameObject Cloud(string name) => Get(name, go =>
        {
            // A 2 by 2 by 6 box centred at (0, 1, 3) spans x from -1 to 1, y from 0 to 2 and z
            // from 0 to 6. The volume therefore starts at the object's origin and reaches 6 units
            // forward.
            go.Box(new Vector3(2, 2, 6), trigger: true, center: new Vector3(0, 1, 3));
            go.Add<ParticleSystem>();
        });

        // ---- characters ------------------------------------------------------------------------

        static void Character(GameObject go, string layer, string tag, int health)
        {
            // Common character setup: a kinematic body, a capsule of radius 0.4 centred 1 up, a
            // NavMeshAgent and full health. Components added later, such as ParticleDamageHandler,
            // find this Health.
            go.layer = LayerMask.NameToLayer(layer);
            go.tag = tag;
            go.Body(true);
            go.Add<CapsuleCollider>(c => { c.center = new Vector3(0, 1, 0); c.radius = 0.4f; });
            go.Add<NavMeshAgent>();
            go.Add<Health>(h => { h.maxHealth = health; h.currentHealth = health; });
        }

        static Slider HealthBar(GameObject go)
        {
            // The bar sits 2.3 above the character's origin and carries ForwardFacing.
            var bar = New("HealthBar", go, new Vector3(0, 2.3f, 0));
            bar.Add<ForwardFacing>();
            return bar.Add<Slider>();
        }

        /// <summary>
        /// Every saveable character gets both SaveableEntity and NpcSave.
        /// </summary>
        static void Saveable(GameObject go) { go.Add<SaveableEntity>(); go.Add<NpcSave>(); }

        public static GameObject Zombie(int variant) => Get("zombie" + variant, go =>
        {
            // The cache key and the tag are both "zombie" plus the variant, so Zombie(2) is
            // "zombie2".
            Character(go, "Zombie", "zombie" + variant, 100);
            go.Add<Food>(f => { f.maxFood = 100; f.currentFood = 100; });
            go.Add<Animator>().AddClipEvent("Attack", "HitPlayer", 0.5f).AddClipEvent("Attack", "CompleteAttack", 1f);
            var bar = HealthBar(go);
            go.Add<Enemy1Controller>(z => { z.healthBar = bar; z.hitParticle = Particles("ZombieHit"); z.dieParticle = Particles("ZombieDie"); });
            Saveable(go);
        });

        public static GameObject RangedZombie => Get("RangedZombie", go =>
        {
            // Shares the tag "zombie3" with Zombie(3) but is a separate prefab cached as
            // RangedZombie.
            Character(go, "Zombie", "zombie3", 100);
            go.Add<Food>(f => { f.maxFood = 100; f.currentFood = 100; });
            // The Attack clip fires its events in this order: DisableRotation at 0.1,
            // PlayAttackParticle at 0.3, EnableRotation at 0.7 and CompleteAttack at 1.
            go.Add<Animator>().AddClipEvent("Attack", "DisableRotation", 0.1f).AddClipEvent("Attack", "PlayAttackParticle", 0.3f)
                .AddClipEvent("Attack", "EnableRotation", 0.7f).AddClipEvent("Attack", "CompleteAttack", 1f);
            var bar = HealthBar(go);
            // The mouth sits 1.5 up and 0.5 forward, rotated 180 degrees about Y.
            var mouth = New("SpawnPoint", go, new Vector3(0, 1.5f, 0.5f));
            mouth.transform.localRotation = Quaternion.Euler(0, 180, 0);
            go.Add<Enemy2Controller>(z =>
            {
                z.healthBar = bar; z.hitParticle = Particles("ZombieHit"); z.dieParticle = Particles("ZombieDie");
                z.minAttackDistance = 6; z.greenWeaponAttack = Cloud("ZombieCough"); z.greenWeaponSpawnPoint = mouth.transform;
            });
            Saveable(go);
        });

        public static GameObject Human(int variant) => Get("friendly" + variant, go =>
        {
            Character(go, "HumanNPC", "friendly" + variant, 100);
            go.Add<Animator>();
            var mesh = New("Mesh", go);
            var skin = mesh.Add<SkinnedMeshRenderer>(r => r.sharedMaterials = new[] { Material("Clothes", Color.gray), Material("Skin", Color.white) });
            var fumes = New("GreenFumes", go).Add<ParticleSystem>();
            var bar = HealthBar(go);
            go.Add<FriendlyNpcController>(h =>
            {
                h.friendlyMesh = mesh; h.skin = skin; h.greenFumes = fumes; h.healthBar = bar; h.friendlyVarient = 1;
                // Zombie(1) is built here if it is not already cached.
                h.enemyPrefab = Zombie(1); h.greenSmoke = Particles("GreenSmoke").gameObject;
            });
            // Runs after Character has added Health, so GetComponent finds it.
            go.Add<ParticleDamageHandler>(p => p.health = go.GetComponent<Health>());
            Saveable(go);
        });

        public static GameObject Civilian => Get("Civilian", go =>
        {
            // Unlike Character, the civilian has no tag and a non-kinematic body. It carries no
            // SaveableEntity and is not listed in Saveables.
            go.layer = LayerMask.NameToLayer("HumanNPC");
            go.Body(false);
            go.Add<CapsuleCollider>(c => { c.center = new Vector3(0, 1, 0); c.radius = 0.4f; });
            go.Add<NavMeshAgent>();
            go.Add<Animator>();
            go.Add<Health>(h => { h.maxHealth = 100; h.currentHealth = 100; });
            go.Add<TransitionController>(t => { t.zombiePrefab = Zombie(2); t.smokeEffect = Particles("GreenSmoke").gameObject; });
            go.Add<HealthyNpcController>();
        });

        static void Boss(GameObject go, string tag, int health)
        {
            // The boss setup is exactly the Character setup on the Zombie layer with the given tag
            // and health.
            Character(go, "Zombie", tag, health);
        }

        public static GameObject Boss1 => Get("Boss1", go =>
        {
            Boss(go, "zombieBoss1", 300);
            go.Add<Animator>().AddClipEvent("Attack", "HitPlayer", 0.5f).AddClipEvent("Attack", "CompleteAttack", 1f);
            var bar = HealthBar(go);
            go.Add<BossNpcController>(b => { b.bossType = 0; b.healthBar = bar; b.hitParticle = Particles("ZombieHit"); b.dieParticle = Particles("ZombieDie"); });
            Saveable(go);
        });

        public static GameObject Boss2 => Get("Boss2", go =>
        {
            Boss(go, "zombieBoss2", 400);
            go.Add<Animator>().AddClipEvent("Attack", "LookAtPlayer", 0.25f).AddClipEvent("Attack", "HitPlayer", 0.5f).AddClipEvent("Attack", "CompleteAttack", 1f);
            var bar = HealthBar(go);
            go.Add<Boss2Controller>(b => { b.bossType = 1; b.healthBar = bar; b.hitParticle = Particles("ZombieHit"); b.dieParticle = Particles("ZombieDie"); });
            Saveable(go);
        });

        /// <summary>
        /// Keyed per bossType as "Boss3-" plus the type, so Boss3(1) is cached as "Boss3-1".
        /// </summary>
        public static GameObject Boss3(int bossType) => Get("Boss3-" + bossType, go =>
        {
            Boss(go, "zombieBoss3", 300);
            var animator = go.Add<Animator>().AddClipEvent("Attack", "CompleteAttack", 1f).AddClipEvent("AttackType", "FireSmokeWeapon", 0.3f, 3);
            // HitPlayer is added at 0.5 for values 0, 1 and 2, while FireSmokeWeapon at 0.3
            // carries value 3.
            for (int type = 0; type < 3; type++) animator.AddClipEvent("AttackType", "HitPlayer", 0.5f, type);
            var bar = HealthBar(go);
            var mouth = New("SpawnPoint", go, new Vector3(0, 1.8f, 0.5f));
            mouth.transform.localRotation = Quaternion.Euler(0, 180, 0);
            go.Add<Boss3Controller>(b =>
            {
                b.bossType = bossType; b.healthBar = bar; b.hitParticle = Particles("ZombieHit"); b.dieParticle = Particles("ZombieDie");
                b.greenWeaponAttack = Cloud("FireBreath"); b.greenWeaponSpawnPoint = mouth.transform;
            });
            Saveable(go);
        });

        /// <summary>The saveable characters in the order the saving systems index them.</summary>
        public static List<GameObject> Saveables => new List<GameObject>
        {
            Human(1), Human(2), Human(3), Human(4), Human(5), Human(6), Zombie(1), Zombie(2), Zombie(3), Boss1, Human(7),
        };

        // ---- pickups and props ------------------------------------------------------------------

        static GameObject Pickup<T>(string name, Action<T> init) where T : Component => Get(name, go =>
        {
            // Every pickup gets the Trigger layer, a unit trigger box and a PickupFloater, and
            // then its typed component is added and initialised.
            go.layer = LayerMask.NameToLayer("Trigger");
            go.Box(Vector3.one, trigger: true);
            go.Add<PickupFloater>();
            init(go.Add<T>());
        });

        /// <summary>
        /// Keyed by the type's name, so the first call fixes the ammo for every later call with the
        /// same type.
        /// </summary>
        public static GameObject Weapon<T>(int ammo) where T : WeaponPickup => Pickup<T>(typeof(T).Name, p => p.ammo = ammo);
        public static GameObject HealthPack => Pickup<HealthPickup>("HealthPickup", p => p.healthCount = 50);
        /// <summary>
        /// The keycard needs no fields, so its init does nothing.
        /// </summary>
        public static GameObject Keycard => Pickup<KeycardPickup>("Keycard", k => { });
        public static GameObject RespawningHealthPack => Pickup<HealthPickupWithRespawn>("HealthPickupWithRespawn", p => p.healthCount = 50);

        static GameObject Model(GameObject parent, string name, bool active = true)
        {
            var model = New(name, parent, active: active);
            // Each model gets its own newly created Wood material.
            model.Add<MeshRenderer>(r => r.sharedMaterial = Material("Wood", Color.white));
            return model;
        }

        /// <summary>
        /// Crate2 is a cached prefab with fixed pickups; Crate below builds a new object on every
        /// call.
        /// </summary>
        public static GameObject Crate2 => Get("Crate2", go =>
        {
            var unbroken = Model(go, "Unbroken");
            unbroken.layer = LayerMask.NameToLayer("Environment");
            unbroken.Box(Vector3.one, center: new Vector3(0, 0.5f, 0));
            // Health and the collider sit on the unbroken child, not on the root. The box is
            // centred 0.5 up, so its base rests at the origin.
            unbroken.Add<Health>(h => { h.maxHealth = 20; h.currentHealth = 20; });
            var broken = Model(go, "Broken");
            go.Add<BreakableProp2>(b =>
            {
                // The linear curve from (0, 0) to (1, 1) returns its input on that range, so 0.25
                // evaluates to 0.25.
                b.unbroken = unbroken; b.broken = broken; b.dropRate = AnimationCurve.Linear(0, 0, 1, 1);
                b.pickups = new List<GameObject> { Weapon<PistolPickup>(12), HealthPack };
            });
        });

        /// <summary>A crate with the pickups it may drop, placed in a scene.</summary>
        public static BreakableProp Crate(GameObject parent, Vector3 at, params GameObject[] pickups)
        {
            // Placed under the parent at the given position. The pickups are copied into a new
            // list, so later changes to the caller's array do not reach the crate.
            var go = New("Crate", parent, at);
            var unbroken = Model(go, "Unbroken");
            unbroken.layer = LayerMask.NameToLayer("Environment");
            unbroken.Box(Vector3.one, center: new Vector3(0, 0.5f, 0));
            unbroken.Add<Health>(h => { h.maxHealth = 20; h.currentHealth = 20; });
            var broken = Model(go, "Broken");
            return go.Add<BreakableProp>(b =>
            {
                b.unbroken = unbroken; b.broken = broken; b.dropRate = AnimationCurve.Linear(0, 0, 1, 1);
                b.pickups = new List<GameObject>(pickups);
            });
        }
    }
}
