/*
 * Keeps one persistent game-wide hub that owns player input, gathers the core child components and
 * saves per-level stats and settings. Awake keeps the first instance and destroys any later copy.
 * Update watches the RoomManager's human count and raises onFriendliesDead after a short recheck,
 * while GameWon raises onWinGame and starts the UI ending seven seconds later. As an ISaveable it
 * writes a plain dictionary or a JSON string, chosen by SavingWrapper.saveLocal, and RestoreState
 * must read under the same flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using CalviVex.SavingSystem;
using CalviVex.UI;
using Debug = UnityEngine.Debug;
using Object = System.Object;


public class GameSystemManager : MonoBehaviour, ISaveable
{
    // Public Variables
    [HideInInspector] public PlayerInput playerInput;
    [HideInInspector] public GameState gameState;
    [HideInInspector] public PlayerState playerState;
    [HideInInspector] public SoundManager soundManager;
    [HideInInspector] public SavingWrapper savingWrapper;
    [HideInInspector] public SceneManagerSystem SMS;
    [HideInInspector] public UIController UI;
    public SettingsController settings;

    // Private Variables
    static GameSystemManager gameSystemManager;
    private LevelSystemManager LSM;
    private RoomManager RSM;
    /// <summary>
    /// The key is the build index as text, so scene 2 is "2", and each level keeps only its latest
    /// snapshot.
    /// </summary>
    private Dictionary<string, PlayerPerformanceStats> gameStats;
    private bool saveLocal;

    public static GameSystemManager Instance
    {
        get { return gameSystemManager; }
    }

    // Public Events
    public event Action onWinGame;
    public event Action onFriendliesDead;

    void Awake()
    { 
        // The first instance claims the static field at the end of its Awake. Any later one
        // destroys its whole GameObject, children included, and returns before touching shared
        // state.
        if (gameSystemManager != null && gameSystemManager != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        UI = GetComponentInChildren<UIController>();

        // Input is created in code, and both the PlayerControls and SaveMenu maps are enabled from
        // the start.
        playerInput = new PlayerInput();
        playerInput.PlayerControls.Enable();
        playerInput.SaveMenu.Enable();

        gameState = GetComponent<GameState>();
        playerState = GetComponentInChildren<PlayerState>();
        soundManager = GetComponentInChildren<SoundManager>();
        savingWrapper = GetComponentInChildren<SavingWrapper>();
        SMS = GetComponentInChildren<SceneManagerSystem>();
        // UpdateGameStats and RestoreState look it up again on each call.
        LSM = FindObjectOfType<LevelSystemManager>();

        gameStats = new Dictionary<string, PlayerPerformanceStats>();
        
        gameSystemManager = this;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (RSM == null)
        {
            RSM = FindObjectOfType<RoomManager>();
        }
        
        // While the count stays at zero, a new check coroutine starts every frame. A scene with no
        // RoomManager, such as a menu, has no humans to count.
        if (RSM != null && RSM.GetHumanNPCCount() <= 0)
        {
            StartCoroutine(nameof(CheckDeadFriendlies));
        }
    }

    /// <summary>
    /// After 0.05 s it finds the RoomManager again and raises the event only if the count is still
    /// zero. Since one of these starts each frame at zero, subscribers can receive it repeatedly.
    /// </summary>
    IEnumerator CheckDeadFriendlies()
    {
        yield return new WaitForSeconds(0.05f);
        
        RSM = FindObjectOfType<RoomManager>();
        if (RSM != null && RSM.GetHumanNPCCount() <= 0)
        {
            FriendliesDead();
        }
    }

    private void FriendliesDead()
    {
        onFriendliesDead?.Invoke();
    }

    public void GameWon()
    {
        onWinGame?.Invoke();
        StartCoroutine(StartEnding());
    }

    IEnumerator StartEnding()
    {
        yield return new WaitForSeconds(7f);
        UI.StartEnding();
    }
    
    /// <summary>
    /// Overwrites the active scene's entry with a fresh copy of zombiesKilled, humansKilled and
    /// humansHealed. With no LevelSystemManager in the scene, LSM is null and reading score throws.
    /// </summary>
    public void UpdateGameStats()
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        var levelIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString();
        var newGameStats = new PlayerPerformanceStats();
        newGameStats.zombiesKilled = LSM.score.zombiesKilled;
        newGameStats.humansKilled = LSM.score.humansKilled;
        newGameStats.humansHealed = LSM.score.humansHealed;
        gameStats[levelIndex] = newGameStats;
    }

    public Dictionary<string, PlayerPerformanceStats> GetGameStats()
    {
        // The current level is refreshed first, and the live dictionary is returned, so callers'
        // edits change the manager's stats.
        UpdateGameStats();

        return gameStats;
    } 
    public void ClearGameStats()
    {
        gameStats = new Dictionary<string, PlayerPerformanceStats>();
    } 
    
    public Object CaptureState()
    {
        UpdateGameStats();
        saveLocal = FindObjectOfType<SavingWrapper>().saveLocal;

        // Local saves keep values as their runtime types, boxed ints and floats plus the stats
        // dictionary itself, which RestoreState casts back directly.
        if(saveLocal)
        {
            return new Dictionary<string, Object>
            {
                ["scene"] = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex,
                ["gameStats"] = gameStats,
                ["masterVolume"] = settings.masterVolume,
                ["musicVolume"] = settings.musicVolume,
                ["soundEffectsVolume"] = settings.soundEffectsVolume,
                ["commentaryVolume"] = settings.commentaryVolume,
                ["selectedAvatar"] = settings.selectedAvatar,
            };
        }
        else
        {
            // Each value except scene becomes its own JSON string, and then the whole dictionary
            // is serialized again, so the result holds JSON nested as string values.
            return JsonConvert.SerializeObject(new Dictionary<string, Object>
            {
                ["scene"] = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex,
                ["gameStats"] = JsonConvert.SerializeObject(gameStats),
                ["masterVolume"] = JsonConvert.SerializeObject(settings.masterVolume),
                ["musicVolume"] = JsonConvert.SerializeObject(settings.musicVolume),
                ["soundEffectsVolume"] = JsonConvert.SerializeObject(settings.soundEffectsVolume),
                ["commentaryVolume"] = JsonConvert.SerializeObject(settings.commentaryVolume),
                ["selectedAvatar"] = JsonConvert.SerializeObject(settings.selectedAvatar),
            });
        }
    }

    public void RestoreState(Object savedState)
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        saveLocal = FindObjectOfType<SavingWrapper>().saveLocal;
        
        if(saveLocal)
        {
            // Each value must be boxed as the type CaptureState stored: floats for the volumes and
            // an int for the avatar. Any other boxed numeric type throws InvalidCastException.
            var saveState = (Dictionary<string, Object>)savedState;
            gameStats = (Dictionary<string, PlayerPerformanceStats>)saveState["gameStats"];
            settings.masterVolume = (float)saveState["masterVolume"];
            settings.musicVolume = (float)saveState["musicVolume"];
            settings.soundEffectsVolume = (float)saveState["soundEffectsVolume"];
            settings.commentaryVolume = (float)saveState["commentaryVolume"];
            settings.selectedAvatar = (int)saveState["selectedAvatar"];
            settings.DispatchAvatarSelected();
        }
        else
        {
            // Reverses the two-level remote format: the outer JSON is parsed first, then each
            // entry's text is parsed again into its own type.
            var saveState = JsonConvert.DeserializeObject<Dictionary<string, Object>>(savedState.ToString());
            gameStats = JsonConvert.DeserializeObject<Dictionary<string, PlayerPerformanceStats>>(saveState["gameStats"].ToString());
            settings.masterVolume = JsonConvert.DeserializeObject<float>(saveState["masterVolume"].ToString());
            settings.musicVolume = JsonConvert.DeserializeObject<float>(saveState["musicVolume"].ToString());
            settings.soundEffectsVolume = JsonConvert.DeserializeObject<float>(saveState["soundEffectsVolume"].ToString());
            settings.commentaryVolume = JsonConvert.DeserializeObject<float>(saveState["commentaryVolume"].ToString());
            settings.selectedAvatar = JsonConvert.DeserializeObject<int>(saveState["selectedAvatar"].ToString());
            settings.DispatchAvatarSelected();
        }

        // Only humansKilled and humansHealed are copied back into the live score, and only for a
        // level with saved stats. A level with no entry keeps its current score.
        if (gameStats.ContainsKey(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString()))
        {
            LSM.score.humansKilled = gameStats[UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString()].humansKilled;
            LSM.score.humansHealed = gameStats[UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString()].humansHealed;
        }
    }
}
