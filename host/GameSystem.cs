// Host, the stand-in for the Unity player: the GameSystemManager prefab with the menus and HUD.
using System.Linq;
using CalviVex.SavingSystem;
using CalviVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// The persistent GameSystemManager prefab: the player-side systems, the sound manager, saving,
    /// scene changes and the whole menu and HUD canvas, wired as in the Inspector.
    /// </summary>
    public static class GameSystem
    {
        /// <summary>
        /// Builds the GameSystemManager prefab under the given root. Manager components go on the
        /// root, each subsystem gets its own child, and the UI canvas is built last. The canvas
        /// step needs the GameSystemManager from the first line so it can hand it the settings
        /// controller.
        /// </summary>
        internal static void Build(GameObject root)
        {
            // Kept in gsm because BuildCanvas assigns gsm.settings once the settings panel has
            // been built.
            var gsm = root.Add<GameSystemManager>();
            root.Add<GameState>();
            // A fixed identifier, so this saveable entity keeps the same identity every time the
            // prefab is built.
            root.Add<SaveableEntity>().SetUniqueIdentifier("game-system");

            // The player components sit on their own child object, not on the root. The
            // inventory's per-weapon cooldowns are filled in here at build time.
            var player = New("PlayerState", root);
            player.Add<PlayerState>();
            player.Add<PlayerWeaponState>();
            player.Add<PlayerInventory>(i => { i.fistCooldown = 0.5f; i.pistolCooldown = 0.3f; i.serumGunCooldown = 0.3f; i.noiseMakerCooldown = 1f; i.shotgunCooldown = 0.8f; });

            // The sound list comes from the manager's own soundEffectsEnumString map. Distinct
            // collapses a name that appears under several keys into one entry, and each remaining
            // name becomes one SoundAssets built by Sound. Adding a name to that map is enough to
            // give it a clip and a type.
            New("SoundManager", root).Add<SoundManager>(s =>
            {
                // Starts as an empty SoundAssets instead of being left unset.
                s.currentMusicTrack = new SoundAssets();
                s.sounds = s.soundEffectsEnumString.Values.Distinct().Select(Sound).ToArray();
            });

            // Both saving systems live on the SavingWrapper object. The wrapper is added last so
            // its init can point at the two instances created just before it.
            var saving = New("SavingWrapper", root);
            var local = saving.Add<SavingSystem>();
            var remote = saving.Add<RemoteSavingSystem>();
            // saveablePrefabs is a non-public field, so it is filled through reflection. Each call
            // reads Prefabs.Saveables afresh, which gives the two systems separate lists holding
            // the same cached prefab objects in the same order.
            Set(local, "saveablePrefabs", Prefabs.Saveables);
            Set(remote, "saveablePrefabs", Prefabs.Saveables);
            saving.Add<SavingWrapper>(w => { w.savingSystem = local; w.remoteSavingSystem = remote; });

            New("SceneManagerSystem", root).Add<SceneManagerSystem>();
            New("EventSystem", root).Add<EventSystem>();
            // The canvas is a child named UI; BuildCanvas makes its controller and every panel.
            BuildCanvas(New("UI", root), gsm);
        }

        /// <summary>
        /// Classifies a sound by its name alone and gives it a generated clip. Music is tested
        /// first, so a name that starts with "trigger" and ends with "Music" counts as music. For
        /// example, "gameOverX" is music with a looping 120-second clip and "introScene" is
        /// commentary with a 4-second clip. "trashCan" is LOCAL, and any other name is a one-second
        /// SOUNDEFFECT.
        /// </summary>
        static SoundAssets Sound(string name)
        {
            bool music = name.EndsWith("Music") || name.StartsWith("gameOver");
            bool commentary = name.StartsWith("trigger") || name.StartsWith("tutorialVO") || name.EndsWith("_VO") || name.EndsWith("Scene")
                || name == "lockAndLoad" || name == "cratesExplainer" || name == "finalBossIntro";
            return new SoundAssets
            {
                name = name,
                clip = Clip(name, music ? 120 : commentary ? 4 : 1),
                loopAudio = music,
                audioType = music ? AudioType.MUSIC : commentary ? AudioType.COMMENTARY : name == "trashCan" ? AudioType.LOCAL : AudioType.SOUNDEFFECT,
            };
        }

        /// <summary>
        /// Writes a non-public instance field by name. GetField searches the object's runtime type,
        /// and private fields declared on a base class are not found. An unknown name makes
        /// GetField return null, and the SetValue call then throws.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);

        /// <summary>
        /// Panels start inactive unless asked otherwise. Only the start menu is created active, so
        /// it is the first screen shown.
        /// </summary>
        static GameObject Panel(GameObject canvas, string name, bool active = false) => New(name, canvas, active: active);

        static void BuildCanvas(GameObject canvas, GameSystemManager gsm)
        {
            // Every menu button below targets this controller. Method names go through nameof, so
            // renaming a UIController method without updating this wiring fails to compile instead
            // of leaving a dead button.
            var ui = canvas.Add<UIController>();

            var start = Panel(canvas, "StartMenu", active: true);
            // The controller's references are set inside its init. The error label starts hidden,
            // with its message already filled in.
            var startMenu = start.Add<StartMenuController>(m =>
            {
                m.controller = ui;
                m.userName = Field(start, "Username");
                m.password = Field(start, "Password");
                m.demo = Button(start, "Demo", ui, nameof(UIController.StartDemoMode));
                m.register = Button(start, "Register", ui, nameof(UIController.CreateAccount));
                m.login = Button(start, "Login", ui, nameof(UIController.AuthorizeUser));
                m.error = Text<TextMeshProUGUI>(start, "Error", "Wrong username or password", active: false).gameObject;
            });
            // Settings and Quit are wired straight to the UIController and are not stored on
            // StartMenuController.
            Button(start, "Settings", ui, nameof(UIController.OpenSettings));
            Button(start, "Quit", ui, nameof(UIController.QuitApplication));
            // Assigned after the panel's children exist, so the controller receives a fully built
            // start menu.
            ui.startMenu = start;

            ui.homeMenu = Panel(canvas, "HomeMenu");
            // NewGame goes through DisplayCharacterControls here, just as it does on both load
            // panels.
            Button(ui.homeMenu, "NewGame", ui, nameof(UIController.DisplayCharacterControls));
            Button(ui.homeMenu, "Load", ui, nameof(UIController.OpenRemoteLoad));
            Button(ui.homeMenu, "Account", ui, nameof(UIController.OpenAccountInformation));
            Button(ui.homeMenu, "Settings", ui, nameof(UIController.OpenSettings));
            Button(ui.homeMenu, "LogOut", ui, nameof(UIController.LogOut));
            Button(ui.homeMenu, "Quit", ui, nameof(UIController.QuitApplication));

            ui.localLoad = Panel(canvas, "LocalLoad");
            Button(ui.localLoad, "Load", ui, nameof(UIController.LoadLastLocalGame));
            Button(ui.localLoad, "NewGame", ui, nameof(UIController.DisplayCharacterControls));
            Button(ui.localLoad, "Back", ui, nameof(UIController.BackToMain));

            ui.remoteLoad = Panel(canvas, "RemoteLoad");
            var list = New("Panel", ui.remoteLoad);
            // The loader treats the inner Panel object as the area where loaded game entries go.
            var loader = list.Add<LoadRemoteController>(l => { l.controller = ui; l.gameLoadArea = list; });
            // MenuItem itself stays active, but its inactive Templates parent keeps it from ever
            // showing.
            var item = New("MenuItem", New("Templates", list, active: false));
            // The persistent listener passes the template item itself as the argument of
            // LoadSelectedGame.
            item.Add<Button>().onClick.AddPersistentListener(loader, nameof(LoadRemoteController.LoadSelectedGame), item);
            Text<TextMeshProUGUI>(item, "Text");
            // menuItem is set only after the item's button and label exist, outside the loader's
            // init.
            loader.menuItem = item;
            Button(ui.remoteLoad, "NewGame", ui, nameof(UIController.DisplayCharacterControls));
            // Back here leads to OpenStartMenu, while the local load panel's Back leads to
            // BackToMain.
            Button(ui.remoteLoad, "Back", ui, nameof(UIController.OpenStartMenu));

            // Every input, button and error label of the account form is a direct child of the
            // form. errorContainer is a separate, empty child.
            ui.createAccount = Panel(canvas, "CreateAccount");
            var create = ui.createAccount;
            create.Add<CreateUserController>(c =>
            {
                c.userName = Field(create, "Username"); c.password = Field(create, "Password"); c.confirmPassword = Field(create, "ConfirmPassword");
                c.firstName = Field(create, "FirstName"); c.lastName = Field(create, "LastName"); c.email = Field(create, "Email");
                c.cancel = Button(create, "Cancel", ui, nameof(UIController.OpenStartMenu));
                c.submit = Button(create, "Submit", ui, nameof(UIController.CreateNewUser));
                c.errorContainer = New("ErrorContainer", create);
                (c.passwordMatchError, c.emailFormatError, c.duplicateUserError, c.duplicateEmailError, c.missingInformation) = Errors(create);
            });

            // The in-game menu's six counters are created with empty text and stored as
            // GameObjects. Three hold per-level figures and three hold whole-game figures.
            ui.inGameMenu = Panel(canvas, "InGameMenu");
            var menu = ui.inGameMenu;
            Button(menu, "Close", ui, nameof(UIController.CloseGameMenu));
            Button(menu, "Save", ui, nameof(UIController.Save));
            Button(menu, "Load", ui, nameof(UIController.Load));
            Button(menu, "Settings", ui, nameof(UIController.OpenSettings));
            Button(menu, "Quit", ui, nameof(UIController.QuitGame));
            Button(menu, "QuitAndSave", ui, nameof(UIController.QuitandSaveGame));
            Button(menu, "Exit", ui, nameof(UIController.OpenQuitGameConfirmation));
            ui.levelZombiesKilled = Text<TextMeshProUGUI>(menu, "LevelZombiesKilled").gameObject;
            ui.levelHumansKilled = Text<TextMeshProUGUI>(menu, "LevelHumansKilled").gameObject;
            ui.levelHumansHealed = Text<TextMeshProUGUI>(menu, "LevelHumansHealed").gameObject;
            ui.gameZombiesKilled = Text<TextMeshProUGUI>(menu, "GameZombiesKilled").gameObject;
            ui.gameHumansKilled = Text<TextMeshProUGUI>(menu, "GameHumansKilled").gameObject;
            ui.gameHumansHealed = Text<TextMeshProUGUI>(menu, "GameHumansHealed").gameObject;

            // gameOver holds five sub-panels, one per ending. The parent and every child all start
            // inactive, so showing an ending needs both gameOver and that child activated.
            ui.gameOver = Panel(canvas, "GameOver");
            ui.gameOverPlayerDeath = Panel(ui.gameOver, "PlayerDeath");
            Button(ui.gameOverPlayerDeath, "Restart", ui, nameof(UIController.RestartGame));
            Button(ui.gameOverPlayerDeath, "Load", ui, nameof(UIController.Load));
            Button(ui.gameOverPlayerDeath, "MainMenu", ui, nameof(UIController.QuitGame));
            ui.gameOverHumansDead = Panel(ui.gameOver, "HumansDead");
            Button(ui.gameOverHumansDead, "Restart", ui, nameof(UIController.RestartGame));
            Button(ui.gameOverHumansDead, "MainMenu", ui, nameof(UIController.QuitGame));
            ui.gameOverPlayerWins = Panel(ui.gameOver, "PlayerWins");
            Button(ui.gameOverPlayerWins, "MainMenu", ui, nameof(UIController.QuitGame));
            ui.sceneOver1 = Panel(ui.gameOver, "SceneOver1");
            // The two scene-over panels lead to the next level's intro: the first to level 2, the
            // second to level 3.
            Button(ui.sceneOver1, "Continue", ui, nameof(UIController.StartIntroLevel2));
            ui.sceneOver2 = Panel(ui.gameOver, "SceneOver2");
            Button(ui.sceneOver2, "Continue", ui, nameof(UIController.StartIntroLevel3));

            ui.settings = Panel(canvas, "Settings");
            // The settings controller is added before its sliders so each slider can take its
            // starting value from the matching volume field.
            var settings = ui.settings.Add<SettingsController>();
            // Each volume slider runs from 0 to 1. Its value is set before the listener is
            // attached, so building the slider never calls the setter.
            Slider(ui.settings, "MasterVolume", 1, settings, nameof(SettingsController.SetMasterVolume), settings.masterVolume);
            Slider(ui.settings, "MusicVolume", 1, settings, nameof(SettingsController.SetMusicVolume), settings.musicVolume);
            Slider(ui.settings, "SoundEffectsVolume", 1, settings, nameof(SettingsController.SetSoundEffectsVolume), settings.soundEffectsVolume);
            Slider(ui.settings, "CommentaryVolume", 1, settings, nameof(SettingsController.SetCommentaryVolume), settings.commentaryVolume);
            // SelectAvatar receives the index as the listener argument: 0 from this button, 1 from
            // the next.
            Button(ui.settings, "MaleAvatar", settings, nameof(SettingsController.SelectAvatar), 0);
            Button(ui.settings, "FemaleAvatar", settings, nameof(SettingsController.SelectAvatar), 1);
            Button(ui.settings, "Account", ui, nameof(UIController.OpenAccountInformation));
            Button(ui.settings, "Back", ui, nameof(UIController.CloseSettings));
            // Hands the same settings controller to the manager kept from Build.
            gsm.settings = settings;

            ui.demoOver = Panel(canvas, "DemoOver");
            Button(ui.demoOver, "MainMenu", ui, nameof(UIController.BackToMain));

            ui.HUD = BuildHud(Panel(canvas, "HUD"));

            ui.CharacterControls = Panel(canvas, "CharacterControls");
            // Continue calls DisplayCharacterControls, the same method the NewGame buttons use.
            Button(ui.CharacterControls, "Continue", ui, nameof(UIController.DisplayCharacterControls));
            ui.saveConfirmation = Panel(canvas, "SaveConfirmation");
            Button(ui.saveConfirmation, "Ok", ui, nameof(UIController.CloseSaveConfirmation));
            ui.exitConfirmation = Panel(canvas, "ExitConfirmation");
            Button(ui.exitConfirmation, "Yes", ui, nameof(UIController.QuitApplication));
            Button(ui.exitConfirmation, "No", ui, nameof(UIController.CloseExitConfirmation));

            ui.updateAccount = Panel(canvas, "UpdateAccount");
            var update = ui.updateAccount;
            update.Add<UpdateAccountInfoController>(c =>
            {
                // Username and email are plain text labels rather than input fields, so this form
                // can only display them.
                c.userName = Text<TextMeshProUGUI>(update, "Username"); c.email = Text<TextMeshProUGUI>(update, "Email");
                c.firstName = Field(update, "FirstName"); c.lastName = Field(update, "LastName"); c.phone = Field(update, "Phone");
                c.address1 = Field(update, "Address1"); c.address2 = Field(update, "Address2"); c.city = Field(update, "City");
                c.state = Field(update, "State"); c.zip = Field(update, "Zip");
                c.password = Field(update, "Password"); c.confirmPassword = Field(update, "ConfirmPassword");
                // The validators are ScriptableObjects, so they are made with CreateInstance.
                // Phone gets the phone-number validator and zip gets the digit validator.
                c.phone.inputValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
                c.zip.inputValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
                // Cancel returns to the settings panel, whose Account button leads to this form.
                c.cancel = Button(update, "Cancel", ui, nameof(UIController.OpenSettings));
                c.submit = Button(update, "Submit", ui, nameof(UIController.UpdateUserAccount));
                c.errorContainer = New("ErrorContainer", update);
                (c.passwordMatchError, c.emailFormatError, c.duplicateUserError, c.duplicateEmailError, c.missingInformation) = Errors(update);
            });

            // Each cutscene gets a track index from 0 to 3. Its voice AudioSource is written
            // through out straight into the matching UIController field.
            ui.introduction = Cutscene(canvas, "Introduction", 0, out ui.introductionAudioSource);
            ui.level1Ending = Cutscene(canvas, "Level1Ending", 1, out ui.level1AudioSource);
            ui.level2Ending = Cutscene(canvas, "Level2Ending", 2, out ui.level2AudioSource);
            ui.level3Ending = Cutscene(canvas, "Level3Ending", 3, out ui.level3AudioSource);

            // The crosshair images get RectTransforms. The two cursor textures are blank
            // Texture2Ds, 32 by 32 and 16 by 16.
            var crosshair = New("Crosshair", canvas);
            crosshair.Add<CrosshairController>(c =>
            {
                c.crosshairImage = Image(crosshair, "CrosshairImage", rect: true);
                c.ringCrosshairImage = Image(crosshair, "RingCrosshairImage", rect: true);
                c.arrowCursorImage = new Texture2D(32, 32);
                c.dotCursorImage = new Texture2D(16, 16);
            });
        }

        /// <summary>The error labels of an account form, hidden until the form shows copies of them.</summary>
        static (TMP_Text, TMP_Text, TMP_Text, TMP_Text, TMP_Text) Errors(GameObject form) => (
            Text<TextMeshProUGUI>(form, "PasswordMatchError", "Passwords do not match", false),
            Text<TextMeshProUGUI>(form, "EmailFormatError", "Email is not valid", false),
            Text<TextMeshProUGUI>(form, "DuplicateUserError", "Username is taken", false),
            Text<TextMeshProUGUI>(form, "DuplicateEmailError", "Email is taken", false),
            Text<TextMeshProUGUI>(form, "MissingInformation", "Please fill in every field", false));

        /// <summary>A cutscene panel: its clip, set going by the Track value, ends with SceneAfterAnimation.</summary>
        static GameObject Cutscene(GameObject canvas, string name, int track, out AudioSource voice)
        {
            // For example, Cutscene(canvas, "Level2Ending", 2, ...) builds an inactive panel. Its
            // Track clip carries a SceneAfterAnimation event at 10 seconds with value 2, the audi
            // component gets nextScene 2, and the voice is a 10-second clip of 1000 samples.
            var panel = Panel(canvas, name);
            panel.Add<Animator>().AddClipEvent("Track", "SceneAfterAnimation", 10f, track);
            panel.Add<audi>(a => a.nextScene = track);
            // The voice clip lasts 10 seconds, the same time at which the animation event is
            // placed.
            voice = panel.Add<AudioSource>(s => s.clip = Clip(name, 10));
            return panel;
        }

        /// <summary>
        /// Builds the HUD's children and its HudController. Parts meant to appear only on demand
        /// are created inactive: the icon templates, message center, warning, damage overlay and
        /// female head.
        /// </summary>
        static GameObject BuildHud(GameObject hud)
        {
            // Weapon icons are made under this inactive object through the local Icon function, so
            // none shows while it stays under this parent.
            var icons = New("IconTemplates", hud, active: false);
            GameObject Icon(string name) => Image(icons, name).gameObject;
            var messages = New("MessageCenter", hud, active: false);
            var warning = New("Warning", hud, active: false);
            var hudController = hud.Add<HudController>(h =>
            {
                // The player health slider runs from 0 to 200 and starts at 0.
                h.playerHealthSlider = Slider(hud, "HealthSlider", 200);
                h.damageOverlay = Image(hud, "DamageOverlay", active: false).gameObject;
                h.weaponContainer = New("Weapons", hud);
                h.weaponFist = Icon("FistIcon"); h.weaponPistol = Icon("PistolIcon"); h.weaponRifle = Icon("RifleIcon");
                h.weaponChemical = Icon("SerumGunIcon"); h.weaponNoisemaker = Icon("NoiseMakerIcon"); h.weaponShotgun = Icon("ShotgunIcon");
                h.zombieCount = Text<TextMeshProUGUI>(hud, "ZombieCount");
                h.humanCount = Text<TextMeshProUGUI>(hud, "HumanCount");
                h.bulletCount = Text<TextMeshProUGUI>(hud, "BulletCount");
                // The fader is black with zero alpha, so it is fully transparent at the start.
                h.fader = Image(hud, "Fader");
                h.fader.color = new Color(0, 0, 0, 0);
                // The male head starts shown and the female head hidden.
                h.maleHead = New("MaleHead", hud);
                h.femaleHead = New("FemaleHead", hud, active: false);
                h.messageCenter = messages;
                h.messageSender = Image(messages, "Sender").gameObject;
                h.messageText = Text<TextMeshProUGUI>(messages, "Message");
                h.Warning = warning;
                h.WarningCount = Text<TextMeshProUGUI>(warning, "WarningCount").gameObject;
                // politicianHead is an empty Sprite created with new.
                h.politicianHead = new Sprite();
            });
            // A separate health display on its own object, with its own 0-to-200 slider and three
            // plain weapon child objects. HudController holds no reference to it.
            var bar = New("Healthbar", hud);
            bar.Add<Healthbar>(b =>
            {
                b.slider = Slider(bar, "Slider", 200);
                b.weaponFist = New("Fist", bar); b.weaponPistol = New("Pistol", bar); b.weaponRifle = New("Rifle", bar);
            });
            return hud;
        }
    }
}
