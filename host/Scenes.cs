// Host, the stand-in for the Unity player: what the scene files hold.
using System;
using System.Collections.Generic;
using System.Linq;
using CalviVex.SavingSystem;
using CalviVex.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// What the project's scene files hold: the three levels in build order, and the prototype scenes
    /// the code loads by name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Level origin per build index: Level reads Spawns[index], so each level scene needs an
        /// entry here. Every room, ground, player and camera position in that level is an offset
        /// from it.
        /// </summary>
        public static readonly Vector3[] Spawns = { Vector3.zero, new Vector3(96, 0, 10), new Vector3(285, 0, 47) };

        /// <summary>
        /// Indexes 0 to 2 are the levels in build order, each wrapping Level around its own content
        /// builder, so the shared setup runs before the level-specific objects. Indexes 3 to 5 are
        /// the menu scenes.
        /// </summary>
        internal static void Register()
        {
            Engine.RegisterScene(0, "Team/level_1_ROUGH", () => Level(0, Level1));
            Engine.RegisterScene(1, "Team/level_2_ROUGH", () => Level(1, Level2));
            Engine.RegisterScene(2, "Team/level_3_ROUGH", () => Level(2, Level3));
            Engine.RegisterScene(3, "Starter", Starter);
            Engine.RegisterScene(4, "LevelSelect", LevelSelect);
            Engine.RegisterScene(5, "Setting", Setting);
        }

        // ---- levels ------------------------------------------------------------------------------

        static void Level(int index, Action<Vector3, GameObject> content)
        {
            Vector3 o = Spawns[index];
            // The spawner is handed the GameSystemManager prefab.
            New("PerpertualSpawner").Add<PerpertualSpawner>(p => p.gameSystemManager = Prefabs.GameSystemManager);

            // One object carries the level manager, the combat prefab table and Score;
            // ThrowingPhysics sits under it as a child.
            var lsm = New("LevelSystemManager");
            lsm.Add<LevelSystemManager>();
            lsm.Add<AttackerSystem>(a =>
            {
                // Chained assignment puts the same prefab into both the normal and the Self
                // fields.
                a.playerPunch = a.playerPunchSelf = Prefabs.Punch("PlayerPunch", "PlayerAttack", 20);
                a.zombiePunch = a.zombiePunchSelf = Prefabs.Punch("ZombiePunch", "ZombieAttack", 10);
                a.playerPistolBullet = Prefabs.Bullet("PistolBullet", 25);
                a.playerRifleBullet = Prefabs.Bullet("RifleBullet", 15);
                a.playerShotgunBullet = Prefabs.Bullet("ShotgunBullet", 12);
                // The chemical slot and the pistol medicine slot share one SerumBullet prefab,
                // flagged as medicine.
                a.playerChemicalBullet = a.playerPistolBulletMed = Prefabs.Bullet("SerumBullet", 25, medicine: true);
                a.playerRifleBulletMed = Prefabs.Bullet("RifleSerumBullet", 15, medicine: true);
                a.playerGrenade = Prefabs.NoiseMaker;
                a.muzzleFlashPrefab = Prefabs.MuzzleFlash;
            });
            lsm.Add<Score>();
            New("ThrowingPhysics", lsm).Add<ThrowingPhysics>();

            var rooms = New("RoomManager");
            rooms.Add<RoomManager>();
            // Three rooms 20 units apart along x: centres at x 0, 20 and 40 from the origin. Each
            // room is 20 wide, so together they cover x -10 to 50. Their trigger boxes are raised
            // by 2, so each spans y 0 to 4.
            for (int i = 0; i < 3; i++)
            {
                var room = New("Room" + (i + 1), rooms, o + new Vector3(20 * i, 0, 0), layer: "Room");
                room.Box(new Vector3(20, 4, 30), trigger: true, center: new Vector3(0, 2, 0));
                room.Add<MeshRenderer>();
                room.Add<Room>();
            }
            // Ground centred at x 17.5 and 65 wide spans x -15 to 50. It is 1 thick and centred at
            // y -0.5, so its top lies at y 0. It sits on the Environment layer, which the player's
            // layerMask looks for. Anything that leaves the level is sent back to the origin.
            New("Ground", at: o + new Vector3(17.5f, -0.5f, 0), layer: "Environment").Box(new Vector3(65, 1, 30)).gameObject
                .Add<OutOfBoundsTP>(t => t.returnPosition = o);
            // The walkable box, centred at x 20 and 60 wide, covers x -10 to 50, the same stretch
            // as the three rooms.
            UnityEngine.AI.NavMesh.AddWalkableArea(new Bounds(o + new Vector3(20, 0, 0), new Vector3(60, 4, 30)));

            // The player is built before the level content so that content builders can receive
            // it.
            var player = Player(index, o);
            var queue = New("TutorialQueue");
            queue.Add<TutorialQueue>(q => q.subtitleText = New("Subtitles", queue).Add<Text>());
            var indicator = New("ThrowingIndicator");
            // The line starts inactive and already holds 20 points.
            New("Line", indicator, active: false).Add<LineRenderer>(l => l.positionCount = 20);
            indicator.Add<ThrowingIndicator>();

            // Level-specific objects come last, after all the shared managers exist.
            content(o, player);
        }

        static GameObject Player(int index, Vector3 o)
        {
            // PlayerCore only marks the origin; its child PlayerEmpty carries every gameplay
            // component and the Player layer and tag.
            var core = New("PlayerCore", at: o);
            var player = New("PlayerEmpty", core, layer: "Player", tag: "Player");
            player.Body(false);
            player.Add<CapsuleCollider>(c => { c.center = new Vector3(0, 1, 0); c.radius = 0.4f; });
            // Current health starts equal to the maximum of 200.
            player.Add<Health>(h => { h.maxHealth = 200; h.currentHealth = 200; });
            var animator = player.Add<Animator>();
            // Parts are children of the player at height 1.2 with an optional forward offset. They
            // start inactive unless asked otherwise, so only the helmet head and the muzzles are
            // visible at first.
            GameObject Part(string name, float forward = 0, bool active = false) => New(name, player, new Vector3(0, 1.2f, forward), active: active);

            var yaw = New("CameraYaw", at: o);
            // CameraPitch must stay the first child of CameraYaw, because the player controller
            // reaches it through GetChild(0).
            New("CameraPitch", yaw);
            var marker = New("MouseMarker", at: o);
            var crosshair = New("Crosshair", at: o + new Vector3(0, 0, 2));
            // The camera sits 14 up and 8 behind the origin and is turned to look at it.
            var camera = New("Main Camera", at: o + new Vector3(0, 14, -8), tag: "MainCamera");
            camera.Add<Camera>();
            camera.transform.LookAt(o);
            camera.Add<CharacterCameraFollowController>(c => c.target = player.transform);

            player.Add<WeaponController>(w =>
            {
                w.helmetHead = Part("HelmetHead", active: true);
                w.maleHead = Part("MaleHead"); w.femaleHead = Part("FemaleHead");
                w.maleBody = Part("MaleBody"); w.femaleBody = Part("FemaleBody");
                w.pistolObject = Part("Pistol", 0.5f); w.rifleObject = Part("Rifle", 0.5f); w.grenadeObject = Part("NoiseMaker", 0.5f);
                w.chemicalGunObject = Part("SerumGun", 0.5f); w.shotgunObject = Part("Shotgun", 0.5f);
                // Each pistol and rifle muzzle object serves as both the muzzle and its offset.
                w.pistolMuzzle = w.pistolMuzzleOffset = Part("PistolMuzzle", 1, true);
                w.rifleMuzzle = w.rifleMuzzleOffset = Part("RifleMuzzle", 1, true);
                w.shotgunMuzzle = Part("ShotgunMuzzle", 1, true);
                w.chemicalGunMuzzleOffset = Part("SerumGunMuzzle", 1, true);
                w.crossHair = crosshair;
            });
            player.Add<BirdsEyePlayerController>(b =>
            {
                b.cameraYaw = yaw; b.cameraPitch = yaw.transform.GetChild(0).gameObject; b.mouseMarker = marker; b.crosshair = crosshair;
                b.anim = animator; b.layerMask = LayerMask.GetMask("Environment");
            });
            // The save identifier depends on the level index, e.g. "player-0" in the first level,
            // so each level keeps its own player save.
            player.Add<SaveableEntity>().SetUniqueIdentifier("player-" + index);
            player.Add<PlayerSave>();
            player.Add<ZombieCoughCollider>();
            return player;
        }

        /// <summary>Places an instance of a prefab in the scene, with its save identifier.</summary>
        static GameObject Place(GameObject prefab, Vector3 at, string id = null, string name = null)
        {
            // The name is reset because Instantiate would otherwise add a clone suffix. The prefab
            // must carry a SaveableEntity whenever an id is given.
            var go = UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
            go.name = name ?? prefab.name;
            if (id != null) go.GetComponent<SaveableEntity>().SetUniqueIdentifier(id);
            return go;
        }

        /// <summary>
        /// A cube trigger, 3 units a side by default, lifted so its centre is at y 1, on the
        /// Trigger layer. The added component is returned so callers can set its fields.
        /// </summary>
        static T Trigger<T>(string name, Vector3 at, float size = 3) where T : Component
        {
            var go = New(name, at: at, layer: "Trigger");
            go.Box(Vector3.one * size, trigger: true, center: new Vector3(0, 1, 0));
            return go.Add<T>();
        }

        static void People(int level, Vector3 o, params Vector3[] spots)
        {
            // Spot i gets human prefab i+1: two spots in level 0 give L0-human1 and L0-human2,
            // named Human1 and Human2.
            for (int i = 0; i < spots.Length; i++) Place(Prefabs.Human(i + 1), o + spots[i], $"L{level}-human{i + 1}", "Human" + (i + 1));
        }

        /// <summary>
        /// Pickups are placed without a save identifier.
        /// </summary>
        static GameObject Pickup(GameObject prefab, Vector3 at, string name) => Place(prefab, at, name: name);

        static void Level1(Vector3 o, GameObject player)
        {
            var birdsEye = player.GetComponent<BirdsEyePlayerController>();
            People(0, o, new Vector3(-4, 0, 6), new Vector3(6, 0, -6));
            var questZombie = Place(Prefabs.Zombie(1), o + new Vector3(18, 0, 4), "L0-zombie1", "Zombie1");
            Place(Prefabs.Zombie(2), o + new Vector3(22, 0, -4), "L0-zombie2", "Zombie2");
            // ProtectReward keeps a reference to the first zombie.
            New("ProtectReward").Add<ProtectReward>(p => p.questZombie = questZombie);
            Place(Prefabs.Civilian, o + new Vector3(-6, 0, -6), name: "Civilian");

            var boss = Place(Prefabs.Boss1, o + new Vector3(38, 0, 0), "L0-boss", "Boss");
            var door = Trigger<Door>("Door", o + new Vector3(45, 0, 0));
            New("Leaf", door).Add<Animator>();
            // The keycard sits where the boss stands, opens the door and starts hidden.
            // BossDeathScene is handed both the boss and the keycard.
            var keycard = Pickup(Prefabs.Keycard, o + new Vector3(38, 0, 0), "Keycard");
            keycard.GetComponent<KeycardPickup>().door = door;
            keycard.SetActive(false);
            New("BossDeathScene").Add<BossDeathScene>(b => { b.bossRef = boss; b.keycard = keycard; });
            // Trigger x positions rise along the level: exit 26, music 34, boss 38, door 45, end
            // 48.
            Trigger<Boss1ExitController>("Boss1Exit", o + new Vector3(26, 0, 0));
            Trigger<Boss1MusicController>("Boss1Music", o + new Vector3(34, 0, 0));
            Trigger<Level1EndTrigger>("Level1End", o + new Vector3(48, 0, 0));

            // Pickup handlers need the player's controller.
            Pickup(Prefabs.Weapon<PistolPickup>(12), o + new Vector3(3, 0, 3), "PistolPickup").Add<PistolPickupHandler>(h => h.player = birdsEye);
            Pickup(Prefabs.Weapon<RiflePickup>(60), o + new Vector3(12, 0, 6), "RiflePickup").Add<RiflePickupHandler>(h => h.player = birdsEye);
            Pickup(Prefabs.Weapon<ShotgunPickup>(10), o + new Vector3(12, 0, -6), "ShotgunPickup").Add<ShotgunPickupHandler>(h => h.player = birdsEye);
            Pickup(Prefabs.Weapon<SerumGunPickup>(12), o + new Vector3(-3, 0, -3), "SerumGunPickup");
            Pickup(Prefabs.Weapon<NoiseMakerPickup>(3), o + new Vector3(8, 0, 8), "NoiseMakerPickup");
            Pickup(Prefabs.HealthPack, o + new Vector3(-8, 0, 0), "HealthPickup");
            // Each respawner stores the prefab to recreate, and the first instance is placed at
            // its position and parented under it. The crate respawner below uses the same pattern.
            var respawn = New("HealthRespawn", at: o + new Vector3(-8, 0, 8)).Add<Respawn>(r => r.gameObject = Prefabs.RespawningHealthPack);
            Place(Prefabs.RespawningHealthPack, o + new Vector3(-8, 0, 8), name: "HealthPickupWithRespawn").transform.SetParent(respawn.transform);

            Prefabs.Crate(null, o + new Vector3(-2, 0, -8), Prefabs.Weapon<PistolPickup>(12), Prefabs.HealthPack);
            var crates = New("CrateRespawn", at: o + new Vector3(2, 0, -8)).Add<Respawn>(r => r.gameObject = Prefabs.Crate2);
            Place(Prefabs.Crate2, o + new Vector3(2, 0, -8), name: "Crate2").transform.SetParent(crates.transform);

            var pivot = New("TrashBinPivot", at: o + new Vector3(-8, 0, -8));
            var bin = New("TrashBin", pivot);
            bin.Box(new Vector3(1, 1.5f, 1), trigger: true, center: new Vector3(0, 0.75f, 0));
            bin.Add<Animator>();
            bin.Add<Health>(h => { h.maxHealth = 30; h.currentHealth = 30; });
            // The bin turns around its separate pivot object.
            bin.Add<TrashBinMovement>(t => t.parent = pivot.transform);

            var smoke = Place(Prefabs.Cloud("Smoke"), o + new Vector3(-4, 0, 3), name: "Smoke");
            // The smoke controller drives the particle system of the cloud it sits on.
            smoke.Add<SmokeController>(s => s.particles1 = smoke.GetComponent<ParticleSystem>());

            Trigger<TutorialTriggerStartHere>("TutorialStartHere", o);
            Trigger<TutorialTriggerAim>("TutorialAim", o + new Vector3(0, 0, 4));
            Trigger<TutorialTriggerPunch>("TutorialPunch", o + new Vector3(-2, 0, -5));
            Trigger<TriggerFistFight>("TriggerFistFight", o + new Vector3(2, 0, -5));
            // GameObject.Find only finds active objects by name, so this works only because the
            // pistol pickup was placed and named above.
            Trigger<TutorialTriggerPistol>("TutorialPistol", o + new Vector3(3, 0, 1)).pistol = GameObject.Find("PistolPickup");
            Trigger<TutorialTriggerSerumGun>("TutorialSerumGun", o + new Vector3(-3, 0, -1));
            Trigger<TriggerNoiseMaker>("TriggerNoiseMaker", o + new Vector3(8, 0, 5));
            Trigger<TutorialTriggerToggleWeaponType>("TutorialToggleWeapon", o + new Vector3(10, 0, 0));
            Trigger<HelpScene>("HelpScene", o + new Vector3(15, 0, 0));
            Trigger<TutorialTriggerBossWarning>("TutorialBossWarning", o + new Vector3(24, 0, 0));
            Trigger<TutorialTriggerEndHere>("TutorialEndHere", o + new Vector3(30, 0, 5));
            // The controller stays null if no GameSystemManager instance exists yet.
            Trigger<TriggerController4>("DemoOver", o + new Vector3(-13, 0, 0)).controller = GameSystemManager.Instance?.UI;
        }

        static void Level2(Vector3 o, GameObject player)
        {
            People(1, o, new Vector3(-4, 0, 6), new Vector3(6, 0, -6));
            Place(Prefabs.Zombie(1), o + new Vector3(18, 0, 4), "L1-zombie1", "Zombie1");
            Place(Prefabs.RangedZombie, o + new Vector3(22, 0, -4), "L1-zombie3", "RangedZombie");
            Place(Prefabs.Boss2, o + new Vector3(38, 0, 0), "L1-boss", "Boss");
            Trigger<Boss2ExitController>("Boss2Exit", o + new Vector3(26, 0, 0));
            Trigger<Boss2MusicController>("Boss2Music", o + new Vector3(34, 0, 0));
            Trigger<Level2EndTrigger>("Level2End", o + new Vector3(48, 0, 0));

            var clock = Pickup(Prefabs.Weapon<NoiseMakerPickup>(3), o + new Vector3(8, 0, 8), "GiftClock");
            // The gift clock starts inactive; the clock scene holds a reference to it.
            clock.SetActive(false);
            Trigger<ParkingLotClockScene>("ParkingLotClockScene", o + new Vector3(8, 0, 4)).giftClock = clock;
            Trigger<CheckpointScene>("CheckpointScene", o + new Vector3(4, 0, 0));
            Trigger<LockAndLoad>("LockAndLoad", o + new Vector3(12, 0, 0));
            Trigger<CratesExplainer>("CratesExplainer", o + new Vector3(16, 0, 6));
            Trigger<EndLevel2Scene>("EndLevel2Scene", o + new Vector3(44, 0, 6));
            Pickup(Prefabs.HealthPack, o + new Vector3(-8, 0, 0), "HealthPickup");
            Prefabs.Crate(null, o + new Vector3(16, 0, 8), Prefabs.Weapon<ShotgunPickup>(10));
        }

        static void Level3(Vector3 o, GameObject player)
        {
            People(2, o, new Vector3(-4, 0, 6), new Vector3(6, 0, -6));
            Place(Prefabs.Zombie(2), o + new Vector3(18, 0, 4), "L2-zombie2", "Zombie2");
            var first = Place(Prefabs.Boss3(0), o + new Vector3(38, 0, 4), "L2-boss-a", "BossA");
            var second = Place(Prefabs.Boss3(1), o + new Vector3(38, 0, -4), "L2-boss-b", "BossB");
            // The two final bosses are cross-linked, each holding the other in boss2.
            first.GetComponent<Boss3Controller>().boss2 = second;
            second.GetComponent<Boss3Controller>().boss2 = first;
            Trigger<Boss3ExitController>("Boss3Exit", o + new Vector3(26, 0, 0));
            Trigger<Boss3MusicController>("Boss3Music", o + new Vector3(34, 0, 0));
            Trigger<FinalBossIntro>("FinalBossIntro", o + new Vector3(30, 0, 6));
            Trigger<TutorialTriggerBossWarning2>("TutorialBossWarning2", o + new Vector3(24, 0, 0));
            Trigger<Level3EndTrigger>("Level3End", o + new Vector3(48, 0, 0));
            Trigger<WinGameTest>("WinGameTest", o + new Vector3(-13, 0, 8));

            var spawner = New("HumanSpawner", at: o + new Vector3(40, 0, 0)).Add<HumanSpawner>(s =>
            {
                s.spawnPoints = new[] { New("SpawnPoint1", at: o + new Vector3(36, 0, 8)), New("SpawnPoint2", at: o + new Vector3(36, 0, -8)) };
                // Human prefabs 1 to 5 are the friendly spawns.
                s.friendlyPrefabs = Enumerable.Range(1, 5).Select(Prefabs.Human).ToArray();
                // Ten wander points from x 32 to 50 in steps of 2, alternating z +6 and -6; for
                // example, point 3 sits at x 38, z -6.
                s.beginWanderPoints = Enumerable.Range(0, 10).Select(i => New("WanderPoint" + i, at: o + new Vector3(32 + 2 * i, 0, i % 2 == 0 ? 6 : -6))).ToArray();
            });
            Trigger<ActivateFinalFIght>("ActivateFinalFight", o + new Vector3(32, 0, 0)).spawner = spawner;
            Pickup(Prefabs.Weapon<RiflePickup>(60), o + new Vector3(3, 0, 3), "RiflePickup");
            Pickup(Prefabs.HealthPack, o + new Vector3(-8, 0, 0), "HealthPickup");
        }

        // ---- prototype scenes ----------------------------------------------------------------------

        static GameObject Canvas()
        {
            // UI buttons receive clicks only when an EventSystem exists in the scene.
            New("EventSystem").Add<EventSystem>();
            return New("Canvas");
        }

        static void Starter()
        {
            var canvas = Canvas();
            var starter = canvas.Add<StarterScriptManager>();
            // Buttons call their target by method name; nameof keeps those names checked by the
            // compiler.
            Button(canvas, "Start", starter, nameof(StarterScriptManager.StartGame));
            Button(canvas, "Settings", starter, nameof(StarterScriptManager.Settings));
            Button(canvas, "Quit", starter, nameof(StarterScriptManager.QuitGame));
            var global = New("GlobalSettings").Add<GlobalSetingScriptManager>();
            Button(canvas, "Pause", global, nameof(GlobalSetingScriptManager.PauseGame));
            Button(canvas, "Resume", global, nameof(GlobalSetingScriptManager.ResumeGame));
        }

        static void Setting()
        {
            var canvas = Canvas();
            var setting = canvas.Add<MainMenuSetting>();
            // The Sound button also gets a green image.
            Button(canvas, "Sound", setting, nameof(MainMenuSetting.MuteAllSound)).gameObject.Add<Image>(i => i.color = Color.green);
            Button(canvas, "Back", setting, nameof(MainMenuSetting.backToStarter));
        }

        /// <summary>Each level button plays a short clip whose end event loads the level.</summary>
        static void LevelSelect()
        {
            var canvas = Canvas();
            void Entry<T>(string name) where T : MonoBehaviour
            {
                var clip = New(name + "Clip", canvas);
                // Unity animation events call a method by name on the components of the animator's
                // own object, so T must provide SceneAfterAnimation. The event fires at 1 second
                // into the Play clip.
                var animator = clip.Add<Animator>().AddClipEvent("Play", "SceneAfterAnimation", 1f);
                clip.Add<T>();
                // The button only sets the Play trigger on the animator; the level loads later,
                // from the clip event.
                Button(canvas, name, animator, nameof(Animator.SetTrigger), "Play");
            }
            // Each label is paired with the component whose SceneAfterAnimation handles it; Replay
            // uses Level3Finished.
            Entry<LoadMyScene>("Level1");
            Entry<Level1Finished>("Level2");
            Entry<Level2Finished>("Level3");
            Entry<Level3Finished>("Replay");
            Entry<level1End>("Level2Rough");
        }
    }
}
