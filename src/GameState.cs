/*
 * Tracks menu, cut-scene, death and game-over flags and turns them into input and time settings.
 * Every public flag change runs SetPause, which disables player controls while any flag is set,
 * freezes time only for the menu, and raises onGameStateChange. Death is hooked anew each time
 * PlayerState reports a player, and game over comes from the manager's friendlies-dead and win
 * events.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public LevelSystemManager LSM;
    public GameSystemManager GSM;

    public event System.Action onGameStateChange;

    void DispatchGameStateChange()
    {
        if (onGameStateChange != null)
        {
            onGameStateChange();
        }
    }

    public bool isMenuOpen { get; private set; }
    public bool isCutSceneRunning { get; private set; }
    public bool isDead { get; private set; }
    public bool isGameOver { get; private set; }

    public bool isPaused
    {
        get
        {
            return isMenuOpen;
        }
    }

    void Awake()
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();

        // Death hooks are made only once the player exists, since health is filled in later by
        // PlayerState.
        // PlayerState is found directly, since the manager's own Awake may not have run yet.
        GSM.GetComponentInChildren<PlayerState>().onPlayerStateInitialized += onPlayerStateInitialized;
        GSM.onFriendliesDead += OnGameOver;
        GSM.onWinGame += OnGameOver;
    }

    /// <summary>
    /// Runs on each player initialization: hooks the new player's death, refreshes LSM and clears
    /// the death and game-over flags without calling SetPause.
    /// </summary>
    void onPlayerStateInitialized()
    {
        GSM.playerState.health.onActionDie += OnPlayerDie;

        LSM = FindObjectOfType<LevelSystemManager>();

        isDead = false;
        isGameOver = false;
    }

    private void OnGameOver()
    {
        // Only records the flag; controls and time change the next time SetPause runs.
        isGameOver = true;
    }

    private void OnPlayerDie()
    {
        // Unhooked at once, so one player's death is handled a single time.
        GSM.playerState.health.onActionDie -= OnPlayerDie;

        isDead = true;
        SetPause();
    }

    public void OnRestart()
    {
        isDead = false;
        isGameOver = false;
        SetPause();
    }

    public void OpenMenu()
    {
        isMenuOpen = true;
        SetPause();
    }

    public void CloseMenu()
    {
        isMenuOpen = false;
        SetPause();
    }

    public void StartCutScene()
    {
        isCutSceneRunning = true;
        SetPause();
    }

    public void StopCutScene()
    {
        isCutSceneRunning = false;
        SetPause();
    }
    void SetPause()
    {
        if (isDead || isGameOver || isMenuOpen || isCutSceneRunning)
        {
            GSM.playerInput.PlayerControls.Disable();
        }
        else
        {
            GSM.playerInput.PlayerControls.Enable();
        }

        if (isMenuOpen)
        {
            // Cut scenes, death and game over block input but leave time running; only the menu
            // sets timeScale to zero.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        DispatchGameStateChange();
    }

    void OnDestroy()
    {
        GSM.playerState.onPlayerStateInitialized -= onPlayerStateInitialized;
        GSM.onFriendliesDead -= OnGameOver;
        GSM.onWinGame -= OnGameOver;
        GSM.playerState.health.onActionDie -= OnPlayerDie;
    }

}
