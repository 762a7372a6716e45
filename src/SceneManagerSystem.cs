/*
 * Moves the player between scenes behind a full-screen fader, saving before each load and carrying
 * health, weapon and ammo across. A level change runs LoadNextSceneRoutine, which blacks the
 * screen and starts the local or remote save coroutine chosen by SavingWrapper.saveLocal. It then
 * waits for isLoading to clear, writes the carried values back, saves again and fades in. The save
 * coroutines track visited build indices: a first visit just fades in, while a revisit loads saved
 * data into the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CalviVex.SavingSystem;
using CalviVex.UI;
using Debug = UnityEngine.Debug;

public class SceneManagerSystem : MonoBehaviour
{
    public float fadeTime = 1.5f;
    private Image fader;
    private SavingWrapper savingWrapper;
    private GameSystemManager GSM;
    private int scene;
    /// <summary>
    /// Holds the build indices already visited. It is null until the fetch in Start finishes, and
    /// either new-game routine resets it to just 0.
    /// </summary>
    private List<int> visitedLevels;
    private bool isLoading;
    /// <summary>
    /// These fields hold a snapshot of the player taken just before a scene load and written back
    /// after it.
    /// </summary>
    private int health;
    private WeaponType currentweapon;
    private int pistolammo;
    private int rifleammo;
    private int shotgunammo;
    private int serumgunammo;
    private int noisemakerammo;
    

    private void Awake()
    {
        isLoading = false;
        scene = SceneManager.GetActiveScene().buildIndex;
    }

    /// <summary>
    /// Start can return at the await, so visitedLevels stays null until the fetch finishes. The
    /// fader comes from the HUD under the manager's UI.
    /// </summary>
    async void Start()
    {
        savingWrapper = FindObjectOfType<SavingWrapper>();
        GSM = FindObjectOfType<GameSystemManager>();
        fader = GSM.UI.HUD.GetComponent<HudController>().fader;
        visitedLevels = await savingWrapper.GetScenes();
    }

    /// <summary>
    /// Both save coroutines set isLoading while they run; LoadNextSceneRoutine waits on that flag.
    /// </summary>
    public void SaveAndLoadScene(int scene)
    {
        if (savingWrapper.saveLocal)
        {
            StartCoroutine(nameof(SaveDataLocal), scene);
        }
        else
        {
            StartCoroutine(nameof(SaveDataRemote), scene);
        }
    }

    IEnumerator SaveDataRemote(int scene)
    {
        isLoading = true;

        // Saving comes before the snapshot and the load, so the scene being left is stored while
        // its objects still exist.
        savingWrapper.Save(false);

        health = GSM.playerState.health.currentHealth;
        currentweapon = GSM.playerState.weapon.CurrentWeaponType;
        pistolammo = GSM.playerState.inventory.GetAmmo(WeaponType.Pistol);
        rifleammo = GSM.playerState.inventory.GetAmmo(WeaponType.Rifle);
        shotgunammo = GSM.playerState.inventory.GetAmmo(WeaponType.Shotgun);
        serumgunammo = GSM.playerState.inventory.GetAmmo(WeaponType.SerumGun);
        noisemakerammo = GSM.playerState.inventory.GetAmmo(WeaponType.NoiseMaker);
        
        yield return new WaitForSeconds(.1f);
        SceneManager.LoadScene(scene);
        // LoadScene completes on a later frame, and the half-second wait lets the new scene become
        // active before the visited check.
        yield return new WaitForSeconds(.5f);

        // The checks below wait for the saved scene list when there is none yet; a failed fetch
        // leaves the list as it was.
        if (visitedLevels.Count < 1)
        {
            var scenes = GetScenes();
            while (!scenes.IsCompleted) yield return null;
        }

        if (!visitedLevels.Contains(scene))
        {
            visitedLevels.Add(scene);
            
            savingWrapper.Save(false);

            StartCoroutine(nameof(FadeIn));
        }
        else
        {
            StartCoroutine(LoadDataRemote(scene));
            yield return new WaitForSeconds(.5f);
        }
        
        yield return new WaitForSeconds(.1f);
        
        isLoading = false;
    }

    IEnumerator LoadDataRemote(int scene)
    {
        int cnt = 0;
        // Polls every 0.1 s for the target scene to become active, giving up after ten waits
        // (about one second) and loading regardless.
        while (SceneManager.GetActiveScene().buildIndex != scene)
        {
            cnt++;

            if(cnt > 10)
            {
                break;
            }
            yield return new WaitForSeconds(.1f);
        }

        // Loads from the current user's save, then saves again half a second later so the restored
        // state is written back.
        savingWrapper.Load(false, savingWrapper.currentUser, 0);

        yield return new WaitForSeconds(.5f);

        savingWrapper.Save(false);
        
        // Fades at the full rate of deltaTime / fadeTime, about 1.5 s from opaque by default, and
        // stops once alpha drops below zero, leaving it slightly negative.
        while (fader.color.a >= 0)
        {
            Color fadeColor = fader.color;
            fadeColor.a -= Time.deltaTime / (fadeTime );
            fader.color = fadeColor;
            yield return null;
        }
        
        yield return null;
    }

    /// <summary>
    /// Coroutines wait for the returned task; a failed fetch leaves visitedLevels as it was.
    /// </summary>
    public async Task GetScenes()
    {
         visitedLevels = await savingWrapper.GetScenes();
    }
    
    /// <summary>
    /// Follows the same flow as SaveDataRemote, but restores the player snapshot itself and fades
    /// in on both paths. On a revisit, LoadDataLocal starts a further FadeIn after its own load.
    /// </summary>
    IEnumerator SaveDataLocal(int scene)
    {
        isLoading = true;

        savingWrapper.Save(true);

        health = GSM.playerState.health.currentHealth;
        currentweapon = GSM.playerState.weapon.CurrentWeaponType;
        pistolammo = GSM.playerState.inventory.GetAmmo(WeaponType.Pistol);
        rifleammo = GSM.playerState.inventory.GetAmmo(WeaponType.Rifle);
        shotgunammo = GSM.playerState.inventory.GetAmmo(WeaponType.Shotgun);
        serumgunammo = GSM.playerState.inventory.GetAmmo(WeaponType.SerumGun);
        noisemakerammo = GSM.playerState.inventory.GetAmmo(WeaponType.NoiseMaker);
        
        yield return new WaitForSeconds(.1f);
        SceneManager.LoadScene(scene);
        yield return new WaitForSeconds(.5f);

        if (visitedLevels.Count < 1)
        {
            var scenes = GetScenes();
            while (!scenes.IsCompleted) yield return null;
        }
        
        if (!visitedLevels.Contains(scene))
        {
            visitedLevels.Add(scene);
            
            StartCoroutine(nameof(FadeIn));
        }
        else
        {
            StartCoroutine(LoadDataLocal(scene));
            StartCoroutine(nameof(FadeIn));
        }
        
        // StartCoroutine runs LoadDataLocal up to its first yield. If the scene is already active,
        // its Load has happened by now, and these snapshot values overwrite the loaded health,
        // weapon and ammo.
        GSM.playerState.health.currentHealth = health;
        GSM.playerState.weapon.ForceSelectWeapon(currentweapon);
        GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, pistolammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, rifleammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, shotgunammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, serumgunammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, noisemakerammo);
        
        yield return new WaitForSeconds(.1f);
        isLoading = false;
    }

    IEnumerator LoadDataLocal(int scene)
    {
        int cnt = 0;
        while (SceneManager.GetActiveScene().buildIndex != scene)
        {
            cnt++;

            if(cnt > 10)
            {
                break;
            }
            
            yield return new WaitForSeconds(.1f);
        }
        
        savingWrapper.Load(true, 0, 0);

        yield return new WaitForSeconds(.5f);
        StartCoroutine(nameof(FadeIn));   
        yield return new  WaitForSeconds(2f);

        yield return null;
    }
    
    // Loads the player into the correct scene
    // Only called when scenes are loaded from the menu
    public void LoadSceneLocal(int sceneNumber)
    {
        Time.timeScale = 0;
        SceneManager.LoadScene(sceneNumber);

        Time.timeScale = 1;
    }

    public void StartNewRemoteGame()
    {
        StartCoroutine(nameof(StartNewRemoteGameRoutine));
    }
    
    IEnumerator StartNewRemoteGameRoutine()
    {
        // Opening the menu, resetting the list, loading scene 0 and starting the remote save all
        // happen in one frame. The fade-in and OnRestart follow 1.5 s later.
        GSM.gameState.OpenMenu();
        // A new game starts with only scene 0 marked as visited, as the local new game does.
        visitedLevels = new List<int>();
        visitedLevels.Add(0);

        SceneManager.LoadScene(0);
        savingWrapper.StartNewGame(false, savingWrapper.currentUser);
        GSM.gameState.CloseMenu();

        yield return new WaitForSeconds(1.5f);

        StartCoroutine(nameof(FadeIn));
        GSM.gameState.OnRestart();

        yield return null;
    }

    public void LoadLocalGame()
    {
        GSM.gameState.OpenMenu();
        savingWrapper.LoadFull(true, 0, 0);
        
        StartCoroutine(nameof(LoadLocalGameRoutine));
    }

    IEnumerator LoadLocalGameRoutine()
    {
        // Time is unpaused first, because WaitForSeconds would never finish at timeScale 0. The
        // screen is then set opaque and faded in, and the menu closes 1.5 s later.
        Time.timeScale = 1;

        Color fadeColor = fader.color;
        fadeColor.a = 1;
        fader.color = fadeColor;
        
        StartCoroutine(nameof(FadeIn));   
        yield return new WaitForSeconds(1.5f);
        
        GSM.gameState.CloseMenu();
    }
    
    public void StartNewLocalGame()
    {
        StartCoroutine(nameof(StartNewLocalGameRoutine));
    }

    public void ActivateFader()
    {
        Color fadeColor = fader.color;
        fadeColor.a = 1;
        fader.color = fadeColor;
        
        StartCoroutine(nameof(FadeIn));   
    }
    
    IEnumerator StartNewLocalGameRoutine()
    {
        visitedLevels = new List<int>();
        visitedLevels.Add(0);
        
        GSM.gameState.CloseMenu();
        StartCoroutine(nameof(DelayedSave));
        

        StartCoroutine(nameof(FadeIn));

        yield return new WaitForSeconds(1.5f);

        GSM.gameState.OnRestart();

        yield return null;
    }

    IEnumerator DelayedSave()
    {
         // StartNewGame runs 0.05 s after the menu has closed and the fade has started, not in the
         // same frame.
         yield return new WaitForSeconds(.05f);
        savingWrapper.StartNewGame(true, 0);
    }
    

    // Loads win screens between scenes and for game end
    public void ChangeScenes(GameObject player, Vector3 newLocation, int nextScene)
    {
        // StartCoroutine by name takes one argument, so the three values go in an array.
        // LoadWinScreen reads them back by these indices and types, so the order must match.
        object[] items = new object[3];
        items[0] = player;
        items[1] = newLocation;
        items[2] = nextScene;
        StartCoroutine(nameof(LoadWinScreen), items);
    }

    // Fades screen to black
    // Doesn't rely on variables
    IEnumerator FadeOut()
    {
        while (fader.color.a < 1)
        {
            Color fadeColor = fader.color;
            fadeColor.a += Time.deltaTime / fadeTime;
            fader.color = fadeColor;
            yield return null;
        }

        yield return null;
    }

    private void StopAllAudio()
    {
        var sources = FindObjectsOfType<AudioSource>();
        foreach (var source in sources)
        {
            source.Stop();
        }
    }
    
    // Loads win screen between scenes
    IEnumerator LoadWinScreen(object[] items)
    {
        StopAllAudio();
        var player = (GameObject)items[0];
        var newLocation = (Vector3)items[1];
        var nextScene = (int)items[2];
        
        player.layer = LayerMask.NameToLayer("Default");
        StartCoroutine(nameof(FadeOut));
        if (savingWrapper.saveLocal)
        {
            savingWrapper.Save(true);
        }
        else
        {
            savingWrapper.Save(false);
        }
        
        
        // FadeOut from alpha 0 needs fadeTime seconds, 1.5 by default, so the player is moved and
        // the win screen shown about when the screen turns black.
        yield return new WaitForSeconds(1.5f);
        GSM.playerState.playerTransform.position = newLocation;

        // Any scene number other than 1 or 2, including 0, shows the scene 3 win screen.
        if (nextScene == 1)
        {
            GSM.UI.LoadScene1Win();
        }
        else if (nextScene == 2)
        {
            GSM.UI.LoadScene2Win();
        }
        else
        {
            GSM.UI.LoadScene3Win();
        }
    }

    public void LoadNextScene(int scene)
    {
        StartCoroutine(nameof(LoadNextSceneRoutine), scene);
    }

    IEnumerator LoadNextSceneRoutine(int nextScene)
    {
        // Set the screen to black
        Color fadeColor = fader.color;
        fadeColor.a = 1;
        fader.color = fadeColor;
         
        GSM.gameState.CloseMenu();
        SaveAndLoadScene(nextScene);

        // Both save coroutines set isLoading before their first yield, and StartCoroutine runs
        // them that far at once. The flag is therefore already true here, and the loop waits for
        // the whole load.
        while (isLoading)
        {
            yield return null;
        }
        

        GSM.playerState.health.currentHealth = health;
        GSM.playerState.weapon.ForceSelectWeapon(currentweapon);
        GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, pistolammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, rifleammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, shotgunammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, serumgunammo);
        GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, noisemakerammo);
        
        // Listeners are told only after the carried values are back in place. The state is then
        // saved once more before the 1.5 s pause and fade-in.
        GSM.playerState.DispatchPlayerStateInitialized();
        if (savingWrapper.saveLocal)
        {
            savingWrapper.Save(true);
        }
        else
        {
            savingWrapper.Save(false);
        }

        yield return new WaitForSeconds(1.5f);
        StartCoroutine(nameof(FadeIn));
        
        yield return null;
    }

    public void StartFadeIn()
    {
        StartCoroutine(nameof(FadeIn));
    }

    // Fade screen from black to game
    // Doesn't rely on variables
    IEnumerator FadeIn()
    {
        Color fadeColor;
        // Alpha drops at half the rate of FadeOut, so fading from opaque takes about twice
        // fadeTime, 3 s by default. The loop overshoots below zero, so alpha is clamped back to 0
        // afterwards.
        while (fader.color.a >= 0)
        {
            fadeColor = fader.color;
            fadeColor.a -= Time.deltaTime * .5f / fadeTime;
            fader.color = fadeColor;
            yield return null;
        }

        fadeColor = fader.color;
        fadeColor.a = 0;
        fader.color = fadeColor;
        yield return null;
    }
}
