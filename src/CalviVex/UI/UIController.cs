/*
 * Runs the game's menus and screens and switches the music for menus, levels, boss fights, endings
 * and game-over. Each screen change hides every panel through DeactivateUI, shows the one it
 * needs, and pauses or resumes play through the shared game state (OpenMenu or CloseMenu). Awake
 * and onPlayerStateInitialized subscribe to the menu key, the player's death event and the
 * all-friendlies-dead event; the two events each lead to a game-over screen after a seven-second
 * wait. Save, load, new-game and level buttons go to the saving wrapper and the scene manager
 * system, and the wrapper's saveLocal flag chooses the local or the remote path. The login,
 * account creation and account update forms are read and checked here, and their data is passed to
 * the user repository and the remote saving system.
 */
using CalviVex.Models;
using CalviVex.SavingSystem;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using TMPro;

namespace CalviVex.UI
{
    /// <summary>
    /// Awake looks up a GameSystemManager with FindObjectOfType and reads its members straight
    /// away, so one must exist when this component loads. Every panel field must be assigned,
    /// because DeactivateUI calls SetActive on each of them.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Gates the menu key, since onGamePause only toggles the menu while this is true.
        /// StartNewGame, LoadLastLocalGame and closing the menu set it true; both quit methods set
        /// it false.
        /// </summary>
        public bool isPlaying;
        [HideInInspector]
        public SavingWrapper savingWrapper;
        private PlayerInput playerControls;
        public GameObject startMenu;
        public GameObject homeMenu;
        public GameObject localLoad;
        public GameObject remoteLoad;
        public GameObject createAccount;
        public GameObject inGameMenu;
        public GameObject gameOver;
        public GameObject settings;
        public GameObject demoOver;
        public GameObject HUD;
        public GameObject CharacterControls;
        public GameObject saveConfirmation;
        public GameObject exitConfirmation;
        public GameObject updateAccount;
        public GameObject gameOverPlayerDeath;
        public GameObject gameOverHumansDead;
        public GameObject gameOverPlayerWins;
        public GameObject sceneOver1;
        public GameObject sceneOver2;
        public GameObject introduction;
        public GameObject level1Ending;
        public GameObject level2Ending;
        public GameObject level3Ending;
        public GameObject levelZombiesKilled;
        public GameObject levelHumansKilled;
        public GameObject levelHumansHealed;
        public GameObject gameZombiesKilled;
        public GameObject gameHumansKilled;
        public GameObject gameHumansHealed;
        public AudioSource introductionAudioSource;
        public AudioSource level1AudioSource;
        public AudioSource level2AudioSource;
        public AudioSource level3AudioSource;
        private GameSystemManager GSM;
        private SceneManagerSystem SMS;
        /// <summary>
        /// Error objects collected while a form is checked; each is cloned into the form's error
        /// container. The list is replaced with a new one whenever a container is cleared.
        /// </summary>
        private List<GameObject> errors;
        public ApplicationUserRepository userRepository;
        public SavedGameRepository gameRepository;
        /// <summary>
        /// Tells CloseSettings where to return: the in-game menu when true, the start or home menu
        /// when false. Opening the pause menu and both quit methods set it true.
        /// </summary>
        private bool isGameMenuOpen;
        /// <summary>
        /// True from Awake until the character controls panel is first shown; after that,
        /// DisplayCharacterControls goes straight to the introduction.
        /// </summary>
        private bool isNewGame;
        /// <summary>
        /// Guards the level and boss music switches, so repeated trigger calls do not restart a
        /// track that is already playing.
        /// </summary>
        public bool bossMusicPlaying;
        /// <summary>
        /// The last track this class asked the sound manager to play; it is updated at every
        /// switch.
        /// </summary>
        private SoundEffect currentMusicTrack;
        /// <summary>
        /// The introduction source's starting volume, read once in Awake. StartIntroduction scales
        /// from this base each time, so repeated calls give the same result.
        /// </summary>
        private float introductionVolume;

        // Awake is called when the script instance is being loaded
        private void Awake()
        {
            // Initialize the user and game repository services
            userRepository = new ApplicationUserRepository();
            gameRepository = new SavedGameRepository();
            errors = new List<GameObject>();
            // Must run before any call to StartIntroduction, which reads this stored base.
            introductionVolume = introductionAudioSource.volume;

            // Find the Game System Manager
            GSM = FindObjectOfType<GameSystemManager>();

            // Establish a reference to the SceneManagerSystem
            SMS = GSM.SMS;

            // Game is paused on first load
            GSM.gameState.OpenMenu();

            // Add callbacks to our player input system
            GSM.playerInput.SaveMenu.OpenMenu.started += onGamePause;
            // All three phases lead to onGamePause, so UpdateGameStats runs on every phase of a
            // press, not only when the menu toggles.
            GSM.playerInput.SaveMenu.OpenMenu.performed += onGamePause;
            GSM.playerInput.SaveMenu.OpenMenu.canceled += onGamePause;
            // The death event is subscribed later, in onPlayerStateInitialized, after player state
            // signals that it is ready.
            GSM.playerState.onPlayerStateInitialized += onPlayerStateInitialized;
            // StartNewGame removes and then re-adds this handler, so it stays subscribed only
            // once.
            GSM.onFriendliesDead += onFriendliesDeadHandler;
            
            // Establish a reference to the Saving Wrapper from the Game System Manager
            savingWrapper = GSM.savingWrapper;

            // Establish that we are starting a new game
            isNewGame = true;

            // Play opening menu music
            GSM.soundManager.PlayMusicTrack(SoundEffect.OpeningMenuMusic);
            currentMusicTrack = SoundEffect.OpeningMenuMusic;

            bossMusicPlaying = false;
        }

        /// <summary>
        /// Unsubscribes itself first, so the game-over sequence runs once for each subscription.
        /// StartNewGame subscribes it again for the next game.
        /// </summary>
        private void onFriendliesDeadHandler()
        {
            GSM.onFriendliesDead -= onFriendliesDeadHandler;

            // The coroutine is started by its name, so renaming FriendliesDead also requires
            // changing this string.
            StartCoroutine("FriendliesDead");                              
        }

        /// <summary>
        /// Clears the panels and the audio sources on this object, then plays the introduction.
        /// Time.timeScale goes back to 1 so the animation and the scaled-time WaitForSeconds in
        /// ResetAnimator can advance.
        /// </summary>
        public void StartIntroduction()
        {
            DeactivateUI();
            StopAllAudio();
            Time.timeScale = 1.0f;
            GSM.soundManager.StopMusicTrack(SoundEffect.OpeningMenuMusic);

            introduction.SetActive(true);
            // Base volume times the commentary and master settings. For example, a base of 0.8
            // with commentary 0.5 and master 0.5 gives 0.8 × 0.5 × 0.5 = 0.2.
            introductionAudioSource.volume = introductionVolume * GSM.settings.commentaryVolume * GSM.settings.masterVolume;
            // Track is set to this clip's number (0 here). ResetAnimator then changes it to 5 half
            // a second later, so the animator sees the number only briefly.
            introduction.GetComponent<Animator>().SetInteger("Track", 0);
            StartCoroutine(ResetAnimator(introduction.GetComponent<Animator>()));
            
        }

        /// <summary>
        /// Waits 0.5 seconds of scaled time, then sets Track to 5. The introduction and all three
        /// level endings share it.
        /// </summary>
        IEnumerator ResetAnimator(Animator animator)
        {
            yield return new WaitForSeconds(0.5f);
            animator.SetInteger("Track", 5);
        }

        /// <summary>
        /// Same sequence as StartIntroduction for the level 1 ending panel with Track 1; it stops
        /// the level 1 end music first.
        /// </summary>
        public void StartIntroLevel2()
        {
            DeactivateUI();
            StopAllAudio();
            Time.timeScale = 1.0f;
            GSM.soundManager.StopMusicTrack(SoundEffect.Level1EndMusic);
            level1AudioSource.volume = level1AudioSource.volume*GSM.settings.commentaryVolume;
            
            level1Ending.SetActive(true);
            level1Ending.GetComponent<Animator>().SetInteger("Track", 1);
            StartCoroutine(ResetAnimator(level1Ending.GetComponent<Animator>()));
        }

        /// <summary>
        /// Same sequence for the level 2 ending panel with Track 2, after stopping the level 2 end
        /// music.
        /// </summary>
        public void StartIntroLevel3()
        {
            DeactivateUI();
            StopAllAudio();
            Time.timeScale = 1.0f;
            GSM.soundManager.StopMusicTrack(SoundEffect.Level2EndMusic);
            level2AudioSource.volume = level2AudioSource.volume * GSM.settings.commentaryVolume;
            
            level2Ending.SetActive(true);
            level2Ending.GetComponent<Animator>().SetInteger("Track", 2);
            StartCoroutine(ResetAnimator(level2Ending.GetComponent<Animator>()));
        }

        /// <summary>
        /// Same sequence for the level 3 ending panel with Track 3, after stopping the third boss
        /// fight music.
        /// </summary>
        public void StartEnding()
        {
            DeactivateUI();
            StopAllAudio();
            Time.timeScale = 1.0f;
            GSM.soundManager.StopMusicTrack(SoundEffect.BossFight3Music);
            level3AudioSource.volume = level3AudioSource.volume * GSM.settings.commentaryVolume;
            
            level3Ending.SetActive(true);
            level3Ending.GetComponent<Animator>().SetInteger("Track", 3);
            StartCoroutine(ResetAnimator(level3Ending.GetComponent<Animator>()));
        }

        public void StartScene1()
        {
            StartNewGame();
        }

        /// <summary>
        /// Does nothing if boss music is already on; otherwise it plays the first boss track and
        /// sets the flag. StartLevel1Music acts only when the flag is set, so alternating calls
        /// switch tracks and repeated calls change nothing.
        /// </summary>
        public void StartLevel1BossMusic()
        {
            if (bossMusicPlaying)
                return;
            currentMusicTrack = SoundEffect.BossFight1Music;
            GSM.soundManager.PlayMusicTrack(SoundEffect.BossFight1Music);

            bossMusicPlaying = true;
        }

        /// <summary>
        /// The opposite of StartLevel1BossMusic: it returns the level 1 track only while boss music
        /// is flagged, then clears the flag.
        /// </summary>
        public void StartLevel1Music()
        {
            if (!bossMusicPlaying)
                return;
            currentMusicTrack = SoundEffect.Level1Music;
            GSM.soundManager.PlayMusicTrack(SoundEffect.Level1Music);
            bossMusicPlaying = false;
        }

        /// <summary>
        /// Level 2 version of the boss switch, guarded by the same shared flag.
        /// </summary>
        public void StartLevel2BossMusic()
        {
            if (bossMusicPlaying)
                return;
            currentMusicTrack = SoundEffect.BossFight2Music;
            GSM.soundManager.PlayMusicTrack(SoundEffect.BossFight2Music);

            bossMusicPlaying = true;
        }

        /// <summary>
        /// Level 2 version of the return to level music.
        /// </summary>
        public void StartLevel2Music()
        {
            if (!bossMusicPlaying)
                return;
            currentMusicTrack = SoundEffect.Level2Music;
            GSM.soundManager.PlayMusicTrack(SoundEffect.Level2Music);
            bossMusicPlaying = false;
        }

        /// <summary>
        /// Started by onFriendliesDeadHandler. After seven seconds of scaled time it silences this
        /// object's sources, plays the friendly-death track and shows the game-over container with
        /// the humans-dead panel.
        /// </summary>
        IEnumerator FriendliesDead()
        {
            yield return new WaitForSeconds(7.0f);

            StopAllAudio();
            currentMusicTrack = SoundEffect.GameOverFriendlyDeath;
            GSM.soundManager.PlayMusicTrack(SoundEffect.GameOverFriendlyDeath);
            DeactivateUI();

            // Play is paused before the panel is shown, so the game does not run behind the
            // game-over screen.
            GSM.gameState.OpenMenu();
            gameOver.SetActive(true);
            gameOverHumansDead.SetActive(true);
        }
        
        /// <summary>
        /// Runs once player state is ready and subscribes onPlayerDie to the health death event.
        /// onPlayerDie removes the subscription when it fires, and Load and OnDestroy also remove
        /// it.
        /// </summary>
        private void onPlayerStateInitialized()
        {
            GSM.playerState.health.onActionDie += onPlayerDie;
        }

        public void CloseSaveConfirmation()
        {
            saveConfirmation.SetActive(false);
        }

        public void CloseExitConfirmation()
        {
            exitConfirmation.SetActive(false);
        }

        /// <summary>
        /// DeactivateUI runs before Save, so the save confirmation that Save turns on stays visible
        /// on top of the start or home menu.
        /// </summary>
        public void QuitandSaveGame()
        {
            StopAllAudio();
            currentMusicTrack = SoundEffect.OpeningMenuMusic;
            GSM.soundManager.PlayMusicTrack(SoundEffect.OpeningMenuMusic);
            DeactivateUI();
            isPlaying = false;
            isGameMenuOpen = true;

            Save();

            // A local player returns to the start menu; a logged-in remote player returns to the
            // home menu.
            if (savingWrapper.saveLocal)
                startMenu.SetActive(true);
            else
                homeMenu.SetActive(true);
        }

        /// <summary>
        /// Same as QuitandSaveGame but without saving, so no confirmation appears.
        /// </summary>
        public void QuitGame()
        {
            StopAllAudio();
            currentMusicTrack = SoundEffect.OpeningMenuMusic;
            GSM.soundManager.PlayMusicTrack(SoundEffect.OpeningMenuMusic);
            DeactivateUI();
            isPlaying = false;
            isGameMenuOpen = true;

            if (savingWrapper.saveLocal)
                startMenu.SetActive(true);
            else
                homeMenu.SetActive(true);
            
        }

        public void ActivateHud()
        {
            DeactivateUI();
            HUD.SetActive(true);
        }

        /// <summary>
        /// Unsubscribes first, so a second death event during the same life cannot start a second
        /// coroutine.
        /// </summary>
        void onPlayerDie()
        {
            GSM.playerState.health.onActionDie -= onPlayerDie;
            StartCoroutine("BeginGameOver");
        }

        /// <summary>
        /// Waits seven seconds of scaled time and then calls GameOverPlayerDeath. That method
        /// checks health again, so if health is above zero by then, no game-over screen appears.
        /// </summary>
        IEnumerator BeginGameOver()
        {
            yield return new WaitForSeconds(7.0f);
            GameOverPlayerDeath();
        }

        void onGamePause(InputAction.CallbackContext obj)
        {
            // Runs before the checks, so the stats panel is current whenever the menu opens.
            UpdateGameStats();

            // The started and canceled phases of the key press reach here too; only performed
            // toggles the menu.
            if (isPlaying && obj.performed)
            {

                // Opening hides everything else and pauses through OpenMenu. Closing resumes
                // through CloseMenu and brings back the HUD.
                if (!inGameMenu.activeSelf)
                {
                    isGameMenuOpen = true;
                    DeactivateUI();
                    inGameMenu.SetActive(true);
                    GSM.gameState.OpenMenu();

                }
                else
                {
                    isGameMenuOpen = false;
                    isPlaying = true;
                    inGameMenu.SetActive(false);
                    GSM.gameState.CloseMenu();
                    ActivateHud();
                }
            }
        }

        /// <summary>
        /// Stats are keyed by the active scene's build index written as a string; in build index 1,
        /// the level figures come from key "1". That key must be present, because a missing key
        /// makes the dictionary indexer throw. The totals add up every entry.
        /// </summary>
        private void UpdateGameStats()
        {
            Dictionary<string, PlayerPerformanceStats> playerStats = GSM.GetGameStats();
            string currentLevelIndex = SceneManager.GetActiveScene().buildIndex.ToString();

            // Display current level stats
            levelZombiesKilled.GetComponent<TextMeshProUGUI>().SetText(playerStats[currentLevelIndex].zombiesKilled.ToString());
            levelHumansHealed.GetComponent<TextMeshProUGUI>().SetText(playerStats[currentLevelIndex].humansHealed.ToString());
            levelHumansKilled.GetComponent<TextMeshProUGUI>().SetText(playerStats[currentLevelIndex].humansKilled.ToString());

            // Display total game stat
            int zombiesKilled = 0;
            int humansHealed = 0;
            int humansKilled = 0;

            // For example, entries with 4 and 6 zombies killed give a game total of 10.
            foreach(KeyValuePair<string, PlayerPerformanceStats> stat in playerStats)
            {
                zombiesKilled += stat.Value.zombiesKilled;
                humansHealed += stat.Value.humansHealed;
                humansKilled += stat.Value.humansKilled;
            }

            gameZombiesKilled.GetComponent<TextMeshProUGUI>().SetText(zombiesKilled.ToString());
            gameHumansHealed.GetComponent<TextMeshProUGUI>().SetText(humansHealed.ToString());
            gameHumansKilled.GetComponent<TextMeshProUGUI>().SetText(humansKilled.ToString());
        }

        /// <summary>
        /// Pauses, then shows only the demo-over panel.
        /// </summary>
        public void DemoOver()
        {
            GSM.gameState.OpenMenu();
            DeactivateUI();
            demoOver.SetActive(true);
        }

        /// <summary>
        /// Local mode calls Save(true) and remote mode calls Save(false); both branches then show
        /// the save confirmation.
        /// </summary>
        public void Save()
        {
            if (savingWrapper.saveLocal) 
            {
                savingWrapper.Save(true);
                saveConfirmation.SetActive(true);
            }
            else 
            {
                savingWrapper.Save(false);
                saveConfirmation.SetActive(true);
            }
        }

        public void OpenQuitGameConfirmation()
        {
            exitConfirmation.SetActive(true);
        }

        public void OpenSettings()
        {
            DeactivateUI();
            settings.SetActive(true);
        }

        /// <summary>
        /// Removing the death handler stops a pending death from reaching a loaded game; a
        /// BeginGameOver already running still ends in the health check in GameOverPlayerDeath.
        /// </summary>
        public void Load()
        {
            // Remove death callback to prevent loading at death scene
            GSM.playerState.health.onActionDie -= onPlayerDie;
            // Local mode loads the last local game directly; remote mode opens the list of remote
            // saves instead.
            if (savingWrapper.saveLocal == true)
            {
                LoadLastLocalGame();
            }
            else
            {
                saveConfirmation.SetActive(false);
                OpenRemoteLoad();
            }
        }

        /// <summary>
        /// The remote load panel needs a child named "Panel" that carries a LoadRemoteController;
        /// Find returns null otherwise and the GetComponent call would then throw.
        /// </summary>
        public void OpenRemoteLoad()
        {
            DeactivateUI();
            remoteLoad.SetActive(true);
            remoteLoad.transform.Find("Panel").GetComponent<LoadRemoteController>().OpenFiles();

        }

        public void QuitApplication()
        {
            Application.Quit();
        }

        /// <summary>
        /// Resumes play from the pause menu: it hides the save confirmation, sets isPlaying,
        /// unpauses and shows the HUD.
        /// </summary>
        public void CloseGameMenu()
        {
            saveConfirmation.SetActive(false);
            isPlaying = true;
            DeactivateUI();
            GSM.gameState.CloseMenu();
            ActivateHud();
        }

        /// <summary>
        /// Loads build index 0 and then goes through StartNewGame, which resets ammo, weapon,
        /// health and stats and also asks to load scene 0.
        /// </summary>
        public void RestartGame()
        {
            SceneManager.LoadScene(0);
            StartScene1();
        }

        /// <summary>
        /// Values 0, 1 and 2 map to the level 1, 2 and 3 tracks. Any other value leaves the current
        /// track playing.
        /// </summary>
        public void StartSceneMusic(int scene)
        {
            if(scene == 0)
            {
                GSM.soundManager.PlayMusicTrack(SoundEffect.Level1Music);
                currentMusicTrack = SoundEffect.Level1Music;
            }
            else if(scene == 1)
            {
                GSM.soundManager.PlayMusicTrack(SoundEffect.Level2Music);
                currentMusicTrack = SoundEffect.Level2Music;
            }
            else if(scene == 2)
            {
                GSM.soundManager.PlayMusicTrack(SoundEffect.Level3Music);
                currentMusicTrack = SoundEffect.Level3Music;
            }
        }

        /// <summary>
        /// The first call shows the character controls and clears isNewGame. Every later call in
        /// this component's lifetime starts the fader and plays the introduction instead.
        /// </summary>
        public void DisplayCharacterControls()
        {
            if (!isNewGame)
            {
                SMS.ActivateFader();
                StartIntroduction();  
                return;
            }

            DeactivateUI();
            CharacterControls.SetActive(true);
            isNewGame = false;
        }

        /// <summary>
        /// Resets the player for a fresh run: ammo for five weapon types set to zero, the fist
        /// forced as the weapon, health refilled to max, and stats cleared. It then loads scene 0
        /// and asks the scene manager system to start a local or remote game.
        /// </summary>
        public void StartNewGame()
        {
            GSM.soundManager.PlayMusicTrack(SoundEffect.Level1Music);
            currentMusicTrack = SoundEffect.Level1Music;
            DeactivateUI();
            GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, 0);
            GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, 0);
            GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, 0);
            GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, 0);
            GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, 0);
            GSM.playerState.weapon.ForceSelectWeapon(WeaponType.Fist);
            GSM.playerState.health.currentHealth = GSM.playerState.health.maxHealth;

            // Clear game stats
            GSM.ClearGameStats();

            // Add end game callback, once
            GSM.onFriendliesDead -= onFriendliesDeadHandler;
            GSM.onFriendliesDead += onFriendliesDeadHandler;

            // SceneManager.LoadScene finishes on the next frame, so the HUD change and the lines
            // that follow still run in this frame.
            ActivateHud();
            // Load the introduction/training level scene
            SceneManager.LoadScene(0);

            // Set game save location (if cloud save, initialize new save)
            if (savingWrapper.saveLocal)
                SMS.StartNewLocalGame();
            else
                SMS.StartNewRemoteGame();
            // Set last, which turns on the menu key through onGamePause.
            isPlaying = true;
        }

        /// <summary>
        /// Hides every panel field; the stat text objects and audio are left as they are. Each
        /// caller then turns on the one panel it wants. A new panel field has to be added here, or
        /// it will stay visible across screen changes.
        /// </summary>
        void DeactivateUI()
        {
            startMenu.SetActive(false);
            homeMenu.SetActive(false);
            localLoad.SetActive(false);
            remoteLoad.SetActive(false);
            createAccount.SetActive(false);
            updateAccount.SetActive(false);
            inGameMenu.SetActive(false);
            settings.SetActive(false);
            gameOver.SetActive(false);
            demoOver.SetActive(false);
            HUD.SetActive(false);
            CharacterControls.SetActive(false);
            saveConfirmation.SetActive(false);
            exitConfirmation.SetActive(false);
            gameOverPlayerDeath.SetActive(false);
            gameOverHumansDead.SetActive(false);
            gameOverPlayerWins.SetActive(false);
            sceneOver1.SetActive(false);
            sceneOver2.SetActive(false);
            introduction.SetActive(false);
            level1Ending.SetActive(false);
            level2Ending.SetActive(false);
            level3Ending.SetActive(false);
        }

        /// <summary>
        /// Forces local saving. If a file named defaultSaveFile plus extension exists under
        /// persistentDataPath, it shows the local load prompt; otherwise it starts the
        /// introduction.
        /// </summary>
        public void StartDemoMode()
        {
            DeactivateUI();
            savingWrapper.saveLocal = true;

            if (File.Exists(Path.Combine(Application.persistentDataPath, savingWrapper.defaultSaveFile + savingWrapper.extension))) 
            {
                localLoad.SetActive(true);
            }
            else 
            {
                StartIntroduction();
            }
        }

        /// <summary>
        /// Returns without change while health is above zero. Otherwise it pauses and shows the
        /// game-over container with the death panel and music.
        /// </summary>
        public void GameOverPlayerDeath()
        {
            if (GSM.playerState.health.currentHealth > 0)
                return;

            DeactivateUI();
            GSM.gameState.OpenMenu();
            gameOver.SetActive(true);
            GSM.soundManager.PlayMusicTrack(SoundEffect.GameOverPlayerDeath);
            currentMusicTrack = SoundEffect.GameOverPlayerDeath;
            gameOverPlayerDeath.SetActive(true);
        }

        /// <summary>
        /// The end-of-level screens share one pattern: silence this object's sources, play that
        /// level's end music, pause, and show the game-over container with the level's own panel.
        /// Level 1 uses sceneOver1.
        /// </summary>
        public void LoadScene1Win()
        {
            StopAllAudio();

            GSM.soundManager.PlayMusicTrack(SoundEffect.Level1EndMusic);
            currentMusicTrack = SoundEffect.Level1EndMusic;

            DeactivateUI();
            GSM.gameState.OpenMenu();
            gameOver.SetActive(true);
            sceneOver1.SetActive(true);
        }

        /// <summary>
        /// Level 2 version, showing sceneOver2.
        /// </summary>
        public void LoadScene2Win()
        {
            StopAllAudio();

            GSM.soundManager.PlayMusicTrack(SoundEffect.Level2EndMusic);
            currentMusicTrack = SoundEffect.Level2EndMusic;

            DeactivateUI();
            GSM.gameState.OpenMenu();
            gameOver.SetActive(true);
            sceneOver2.SetActive(true);
        }

        /// <summary>
        /// Level 3 version, showing the player-wins panel.
        /// </summary>
        public void LoadScene3Win()
        {
            StopAllAudio();

            GSM.soundManager.PlayMusicTrack(SoundEffect.Level3EndMusic);

            currentMusicTrack = SoundEffect.Level3EndMusic;

            DeactivateUI();
            GSM.gameState.OpenMenu();
            gameOver.SetActive(true);
            gameOverPlayerWins.SetActive(true);
        }

        /// <summary>
        /// Resumes play, asks the scene manager system for scene 1 and shows the HUD with the level
        /// 2 track.
        /// </summary>
        public void LoadScene2()
        {
            // Stop all audio
            StopAllAudio();

            // Play Level 2 music track
            GSM.soundManager.PlayMusicTrack(SoundEffect.Level2Music);

            currentMusicTrack = SoundEffect.Level2Music;

            GSM.gameState.CloseMenu();
            SMS.LoadNextScene(1);
            DeactivateUI();
            gameOver.SetActive(false);
            HUD.SetActive(true);
        }

        /// <summary>
        /// Same as LoadScene2 but for scene 2 with the level 3 track.
        /// </summary>
        public void LoadScene3()
        {
            // Stop all audio
            StopAllAudio();

            // Play Level 3 music track
            GSM.soundManager.PlayMusicTrack(SoundEffect.Level3Music);
            currentMusicTrack = SoundEffect.Level3Music;

            DeactivateUI();
            GSM.gameState.CloseMenu();
            gameOver.SetActive(false);
            SMS.LoadNextScene(2);
            HUD.SetActive(true);
        }

        public void BackToMain()
        {
            DeactivateUI();
            startMenu.SetActive(true);
        }

        public void CreateAccount()
        {
            DeactivateUI();
            createAccount.SetActive(true);
        }

        /// <summary>
        /// Loads the local save through the scene manager system, then resumes play with the HUD
        /// showing.
        /// </summary>
        public void LoadLastLocalGame()
        {
            DeactivateUI();
            SMS.LoadLocalGame();
            isPlaying = true;
            GSM.gameState.CloseMenu();
            ActivateHud();
        }

        /// <summary>
        /// A user Id of 0 and saveLocal set to true send later saves and menus down the local path.
        /// </summary>
        public void LogOut()
        {
            savingWrapper.currentUser = 0;
            savingWrapper.saveLocal = true;
            DeactivateUI();
            startMenu.SetActive(true);
        }

        /// <summary>
        /// An async void button handler: it reads both fields, waits for the repository lookup, and
        /// only then runs the rest. On success it stores the username in PlayerPrefs, switches the
        /// wrapper to remote saving with the user's Id, and opens the remote save list.
        /// </summary>
        public async void AuthorizeUser()
        {
            string inputUsername = startMenu.GetComponent<StartMenuController>().userName.text;
            string inputPassword = startMenu.GetComponent<StartMenuController>().password.text;

            // The store checks the password against its hash and returns the user only on a match.
            ApplicationUser user = await userRepository.GetApplicationUserByLogin(inputUsername, inputPassword);
            // An empty username or password counts as a failure even when the lookup returns a
            // user.
            if (string.IsNullOrEmpty(inputUsername) || string.IsNullOrEmpty(inputPassword) || user == null)
            {
                startMenu.GetComponent<StartMenuController>().DisplayError();
            }
            else
            {
                PlayerPrefs.SetString("Username", inputUsername);
                // The password is never kept on disk; a copy left by an earlier version is removed.
                PlayerPrefs.DeleteKey("Userpassword");

                DeactivateUI();
                remoteLoad.SetActive(true);
                savingWrapper.currentUser = user.Id;
                savingWrapper.saveLocal = false;
                remoteLoad.transform.Find("Panel").GetComponent<LoadRemoteController>().OpenFiles();

            }
            // Both fields are cleared on either path, so after a failed attempt both must be typed
            // again.
            startMenu.GetComponent<StartMenuController>().userName.text = "";
            startMenu.GetComponent<StartMenuController>().password.text = "";
        }

        /// <summary>
        /// Hides the panels, waits for the current user's record, copies each field into the update
        /// form, and only then shows the form.
        /// </summary>
        public async void OpenAccountInformation()
        {
            DeactivateUI();
            ApplicationUser user = await userRepository.GetApplicationUserById(savingWrapper.currentUser);

            updateAccount.GetComponent<UpdateAccountInfoController>().userName.text = user.Username;
            updateAccount.GetComponent<UpdateAccountInfoController>().email.text = user.Email;
            updateAccount.GetComponent<UpdateAccountInfoController>().firstName.text = user.FirstName;
            updateAccount.GetComponent<UpdateAccountInfoController>().lastName.text = user.LastName;
            updateAccount.GetComponent<UpdateAccountInfoController>().phone.text = user.PhoneNumber;
            updateAccount.GetComponent<UpdateAccountInfoController>().address1.text = user.Address1;
            updateAccount.GetComponent<UpdateAccountInfoController>().address2.text = user.Address2;
            updateAccount.GetComponent<UpdateAccountInfoController>().city.text = user.City;
            updateAccount.GetComponent<UpdateAccountInfoController>().state.text = user.State;
            updateAccount.GetComponent<UpdateAccountInfoController>().zip.text = user.Zip;
            updateAccount.SetActive(true);
        }

        /// <summary>
        /// Removes the error clones left in the form's container. If errors holds entries, it
        /// clones them into the container instead of saving. Otherwise it loads the current user,
        /// overwrites its fields from the form, passes the user to the remote saving system, and
        /// returns to settings.
        /// </summary>
        public async void UpdateUserAccount()
        {
            if (updateAccount.GetComponent<UpdateAccountInfoController>().errorContainer.transform.childCount > 0)
            {
                foreach (Transform child in updateAccount.GetComponent<UpdateAccountInfoController>().errorContainer.transform)
                {
                    // Destroy takes effect at the end of the frame, so the children are still
                    // there for the rest of this frame.
                    Destroy(child.gameObject);
                }
                errors = new List<GameObject>();
            }
            if (errors.Count > 0)
            {
                Vector3 oldPosition = updateAccount.GetComponent<UpdateAccountInfoController>().errorContainer.transform.position;
                foreach (GameObject err in errors)
                {
                    GameObject newError = Instantiate<GameObject>(err);
                    newError.SetActive(true);
                    newError.transform.SetParent(updateAccount.GetComponent<UpdateAccountInfoController>().errorContainer.transform);
                    // Every clone is moved to the container's world position.
                    newError.transform.position = oldPosition;

                }
            }
            else
            {
                ApplicationUser user = await userRepository.GetApplicationUserById(savingWrapper.currentUser);

                user.Username = updateAccount.GetComponent<UpdateAccountInfoController>().userName.text;
                user.Email = updateAccount.GetComponent<UpdateAccountInfoController>().email.text;
                user.FirstName = updateAccount.GetComponent<UpdateAccountInfoController>().firstName.text;
                user.LastName = updateAccount.GetComponent<UpdateAccountInfoController>().lastName.text;
                user.PhoneNumber = updateAccount.GetComponent<UpdateAccountInfoController>().phone.text;
                user.Address1 = updateAccount.GetComponent<UpdateAccountInfoController>().address1.text;
                user.Address2 = updateAccount.GetComponent<UpdateAccountInfoController>().address2.text;
                user.City = updateAccount.GetComponent<UpdateAccountInfoController>().city.text;
                user.State = updateAccount.GetComponent<UpdateAccountInfoController>().state.text;
                user.Zip = updateAccount.GetComponent<UpdateAccountInfoController>().zip.text;
                // The update call is not awaited, so settings open without waiting for its result.
                savingWrapper.remoteSavingSystem.UpdateUserAccount(user);

                OpenSettings();
            }
        }

        /// <summary>
        /// The duplicate lookup is awaited first; then old error clones are cleared and every check
        /// runs. Each failed check adds its own error object, so several errors can appear at once.
        /// </summary>
        public async void CreateNewUser()
        {
            // Only the users holding the chosen name or email are fetched.
            var existingUsers = (await userRepository.GetApplicationUsersByNameOrEmail(createAccount.GetComponent<CreateUserController>().userName.text, createAccount.GetComponent<CreateUserController>().email.text)).ToList();
            Match match = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$").Match(createAccount.GetComponent<CreateUserController>().email.text);


            if (createAccount.GetComponent<CreateUserController>().errorContainer.transform.childCount > 0)
            {
                foreach (Transform child in createAccount.GetComponent<CreateUserController>().errorContainer.transform)
                {
                    Destroy(child.gameObject);
                }
                errors = new List<GameObject>();
            }

            if (string.IsNullOrEmpty(createAccount.GetComponent<CreateUserController>().password.text) ||
                string.IsNullOrEmpty(createAccount.GetComponent<CreateUserController>().confirmPassword.text) ||
                string.IsNullOrEmpty(createAccount.GetComponent<CreateUserController>().email.text) ||
                string.IsNullOrEmpty(createAccount.GetComponent<CreateUserController>().userName.text) ||
                string.IsNullOrEmpty(createAccount.GetComponent<CreateUserController>().firstName.text) ||
                string.IsNullOrEmpty(createAccount.GetComponent<CreateUserController>().lastName.text))
            {
                // Added once if any of the six required fields is empty.
                errors.Add(createAccount.GetComponent<CreateUserController>().missingInformation.gameObject);
            }

            if (createAccount.GetComponent<CreateUserController>().password.text != createAccount.GetComponent<CreateUserController>().confirmPassword.text)
            {
                errors.Add(createAccount.GetComponent<CreateUserController>().passwordMatchError.gameObject);
            }
            if (!match.Success)
            {
                errors.Add(createAccount.GetComponent<CreateUserController>().emailFormatError.gameObject);
            }

            // Each fetched user with the same name adds duplicateUserError, and each with the same
            // email adds duplicateEmailError. One user matching both adds both.
            foreach (ApplicationUser user in existingUsers)
            {
                if (user.Username == createAccount.GetComponent<CreateUserController>().userName.text)
                {
                    errors.Add(createAccount.GetComponent<CreateUserController>().duplicateUserError.gameObject);
                }
                if (user.Email == createAccount.GetComponent<CreateUserController>().email.text)
                {
                    errors.Add(createAccount.GetComponent<CreateUserController>().duplicateEmailError.gameObject);
                }
            }
            if (errors.Count > 0)
            {
                Vector3 oldPosition = createAccount.GetComponent<CreateUserController>().errorContainer.transform.position;
                foreach (GameObject err in errors)
                {
                    GameObject newError = Instantiate<GameObject>(err);
                    newError.SetActive(true);
                    newError.transform.SetParent(createAccount.GetComponent<CreateUserController>().errorContainer.transform);
                    newError.transform.position = oldPosition;

                }
                // The errors now stand on this form; the list is cleared so the account form does
                // not show them too.
                errors = new List<GameObject>();
            }
            else
            {
                ApplicationUser user = new ApplicationUser();
                user.Username = createAccount.GetComponent<CreateUserController>().userName.text;
                user.Password = createAccount.GetComponent<CreateUserController>().password.text;
                user.Email = createAccount.GetComponent<CreateUserController>().email.text;
                user.FirstName = createAccount.GetComponent<CreateUserController>().firstName.text;
                user.LastName = createAccount.GetComponent<CreateUserController>().lastName.text;
                user.CreationDate = System.DateTime.Now;
                user.IsActive = true;
                // Not awaited, so the start menu opens right away.
                savingWrapper.remoteSavingSystem.CreateNewUser(user);

                OpenStartMenu();
            }
        }

        /// <summary>
        /// Shows the home menu when remote saving is active and the start menu otherwise, and
        /// always pauses through OpenMenu.
        /// </summary>
        public void OpenStartMenu()
        {
            DeactivateUI();
            if (!savingWrapper.saveLocal)
            {
                homeMenu.SetActive(true);
            }
            else
            {
                startMenu.SetActive(true);
            }

            GSM.gameState.OpenMenu();
        }

        /// <summary>
        /// Returns to the in-game menu if the settings were opened from it; otherwise it goes
        /// through OpenStartMenu.
        /// </summary>
        public void CloseSettings()
        {
            if (isGameMenuOpen)
            {
                DeactivateUI();
                inGameMenu.SetActive(true);
            }
            else
            {
                OpenStartMenu();
            }
        }

        /// <summary>
        /// Affects only the AudioSource components on this GameObject. Each one is muted to volume
        /// zero and stopped, so a source played again needs its volume set again; StartIntroduction
        /// does this from introductionVolume.
        /// </summary>
        void StopAllAudio()
        {
            AudioSource[] audioSources = GetComponents<AudioSource>();

            foreach (AudioSource audioSource in audioSources)
            {
                audioSource.volume = 0;
                audioSource.Stop();
            }
        }
        
        /// <summary>
        /// Removes the death and menu-key subscriptions, so those events do not call into this
        /// component after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            GSM.playerState.health.onActionDie -= onPlayerDie;
            GSM.playerInput.SaveMenu.OpenMenu.started -= onGamePause;
            GSM.playerInput.SaveMenu.OpenMenu.performed -= onGamePause;
            GSM.playerInput.SaveMenu.OpenMenu.canceled -= onGamePause;
        }
    }
}
