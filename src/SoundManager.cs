/*
 * Keeps one persistent sound player that turns SoundEffect values into named SoundAssets, each
 * given its own AudioSource in Awake. Each source's volume is its inspector volume times a
 * category volume for music, effects or commentary, times an attenuation factor, and is recomputed
 * whenever the settings sliders change. Effects, local sounds, music tracks and commentary go
 * through separate play paths: an effect is kept from overlapping itself, one music track plays at
 * a time, and commentary lowers every source while it runs. Start hooks the slider event on the
 * GameSystemManager's settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using CalviVex.Models;
using Newtonsoft.Json.Linq;

public class SoundManager : MonoBehaviour
{
    public AudioSource musicPlayer;
    public AudioSource effectsPlayer;
    public AudioMixerGroup audioMixerGroup;
    public AudioMixer audioMixer;
    /// <summary>
    /// Category multipliers; Awake sets each to 0.5 and onSoundSliderChange replaces them with
    /// slider times master volume.
    /// </summary>
    public float musicVolume;
    public float soundEffectsVolume;
    public float commentaryVolume;

    GameSystemManager GSM;

/// <summary>
/// Maps enum values to SoundAssets names. Some values share a name, such as PlayerPunch and
/// ZombiePunch, or PlayerDie and HumanNPCDie, so they share one AudioSource and its already-playing
/// checks.
/// </summary>
public Dictionary<SoundEffect,string> soundEffectsEnumString = new Dictionary<SoundEffect, string>()
{
    // Debug scene
   {SoundEffect.TriggerStartHere, "triggerStartHere"},
   {SoundEffect.TriggerPunch, "triggerPunch"},
   {SoundEffect.TriggerPistol, "triggerPistol"},
   {SoundEffect.TriggerHealthBullets, "triggerHealthBullets"},
   {SoundEffect.TriggerBossWarning, "triggerBossWarning"},
   {SoundEffect.TriggerRifle, "triggerRifle"},
   {SoundEffect.TriggerFistFight, "triggerFistFight"},
   {SoundEffect.TriggerToggleWeaponType, "triggerToggleWeaponType"},
   {SoundEffect.TriggerEndHere, "triggerEndHere"},
   
   {SoundEffect.HelpScene, "helpScene"},
   {SoundEffect.ClockScene, "clockScene"},
   {SoundEffect.CheckpointScene, "checkpointScene"},
   {SoundEffect.EndScene, "endScene"},
   {SoundEffect.LockAndLoad, "lockAndLoad"},
   {SoundEffect.CratesExplainer, "cratesExplainer"},
   {SoundEffect.FinalBossIntro, "finalBossIntro"},

   {SoundEffect.Boss3FireBreath, "boss3FireBreath"},
   {SoundEffect.Boss3kick, "boss3kick"},
   {SoundEffect.Boss3slap1, "boss3slap1"},
   {SoundEffect.Boss3slap2, "boss3slap2"},
   
   {SoundEffect.BoxHit, "boxHit"},
   {SoundEffect.BoxBreak, "boxBreak"},

   // Player effects
   {SoundEffect.PlayerGetHit, "playerHit"},
   {SoundEffect.PlayerDie, "playerDead"},
   {SoundEffect.PlayerPunch, "swooshHit"},
   {SoundEffect.BigSwoosh, "bigSwoosh"},
   {SoundEffect.PlayerFirePistol, "shotPistol"},
   {SoundEffect.PlayerFireRifle, "shotRifle"},
   {SoundEffect.PlayerFireSerumGun, "shotSerumGun"},
   {SoundEffect.PlayerFireShotgun, "shotShotgun"},
   {SoundEffect.PlayerNoiseMaker, "noiseMakerThrow"},
   {SoundEffect.BlastNoiseMaker, "noiseMakerDigitalAlarm"},

   // Zombie Effects
    {SoundEffect.ZombieGetHit, "zombieMoan"},
    {SoundEffect.ZombieDie, "zombieDie"},
    {SoundEffect.ZombiePunch, "swooshHit"},
    {SoundEffect.ZombieEating, "zombieEating"},
    {SoundEffect.ZombieAttack, "zombieAttack"},
    {SoundEffect.ZombiePunched, "zombiePunched"},
    {SoundEffect.ZombieBullet, "zombieBullet"},
    {SoundEffect.ZombieNoiseMaker, "zombieNoiseMaker"},
    {SoundEffect.ZombieSwipe, "zombieSwipe"},
    {SoundEffect.ZombieBigDie, "zombieBigDie"},

   // Ally Effects
    {SoundEffect.HumanNPCGetHit, "npcHurt"},
    {SoundEffect.HumanNPCDie, "playerDead"},
    {SoundEffect.HumanTurnToZombie, "humanToZombie"},   

   // Monster Noises
    {SoundEffect.Boss2kick, "boss2kick"},
    {SoundEffect.Boss2punch, "boss2punch"},
    {SoundEffect.Boss2jumpKick, "boss2jumpKick"},

   // Movement Noises
    {SoundEffect.Thrower, "thrower"},

   // Additional Local Ambient noise maker
    {SoundEffect.TrashCan, "trashCan"},

   // Pickup Noise Effects
    {SoundEffect.PickupPistol, "pickupPistol"},
    {SoundEffect.PickupRifle, "pickupRifle"},
    {SoundEffect.PickupNoiseMaker, "noiseMakerTick"},
    {SoundEffect.PickupShotgun, "pickupShotgun"},
    {SoundEffect.PickupSerumGun, "pickupSerumGun"},
    {SoundEffect.PickupHealth, "pickupHealth"},

    // Voice Over VO
    {SoundEffect.TutorialVO_1, "tutorialVO_1"},
    {SoundEffect.TutorialVO_12, "tutorialVO_12"},
    {SoundEffect.TutorialVO_2, "tutorialVO_2"},
    {SoundEffect.TutorialVO_3, "tutorialVO_3"},
    {SoundEffect.TutorialVO_4, "tutorialVO_4"},
    {SoundEffect.TutorialVO_5, "tutorialVO_5"},
    {SoundEffect.TutorialVO_6, "tutorialVO_6"},
    {SoundEffect.TutorialVO_7, "tutorialVO_7"},
    {SoundEffect.TutorialVO_8, "tutorialVO_8"},
    {SoundEffect.TutorialVO_9, "tutorialVO_9"},
    {SoundEffect.PoliticianVO, "Politician_VO"},
    {SoundEffect.SoldierVO, "Soldier_VO"},

    //Music Tracks
    {SoundEffect.BossFight1Music, "bossFight1Music"},
    {SoundEffect.Level1Music, "level1Music"},
    {SoundEffect.OpeningMenuMusic, "openingMenuMusic"},
    {SoundEffect.Level1EndMusic, "level1EndMusic"},
    {SoundEffect.Level2Music, "level2Music"},
    {SoundEffect.Level2EndMusic, "level2EndMusic"},
    {SoundEffect.BossFight2Music, "bossFight2Music"},
    {SoundEffect.GameOverPlayerDeath, "gameOverPlayerDeath"},
    {SoundEffect.Level3Music, "level3Music"},
    {SoundEffect.Level3EndMusic, "level3EndMusic"},
    {SoundEffect.BossFight3Music, "bossFight3Music"},
    {SoundEffect.GameOverFriendlyDeath, "gameOverFriendlyDeath"}
};

/// <summary>
/// Stores each asset's inspector volume as its base level and marks it as not playing;
/// UpdateSoundVolumes scales from these stored levels rather than from the current source volume.
/// Both dictionaries must exist first, and a repeated asset name overwrites the earlier entry.
/// </summary>
private void CaptureVolumeSettings()
{
    //Save the original levels of each sound effect for use when changing the sound volume.
    foreach (SoundAssets sound in sounds)
    {
        
        originalSoundLevels[sound.name] = sound.volume;
        currentPlayList[sound.name] = false;
    }
}

    /// <summary>
    /// The first SoundManager to wake becomes the shared instance; a later one destroys its own
    /// GameObject.
    /// </summary>
    private static SoundManager _instance;
    public static SoundManager instance
    {
        get
        {
            return _instance;
        }
    }

    public SoundAssets[] sounds;

    /// <summary>
    /// Base volume per asset name, filled by CaptureVolumeSettings.
    /// </summary>
    private Dictionary<string, float> originalSoundLevels;

    /// <summary>
    /// Static and rebuilt in each Awake; gets a zero entry for each asset with finishAudioPlayback
    /// set.
    /// </summary>
    private static Dictionary<string,float> soundTimerDictionary;

    /// <summary>
    /// The music track last started by StartNewMusicTrack, which stops it before starting another.
    /// </summary>
    public SoundAssets currentMusicTrack;

    /// <summary>
    /// True while an effect started by StartNewSoundEffectTrack is still playing, which blocks a
    /// second start of the same asset.
    /// </summary>
    private Dictionary<string, bool> currentPlayList;

    /// <summary>
    /// Set for the length of a PlayClip run; while true, further commentary requests are dropped
    /// rather than queued.
    /// </summary>
    public bool isCommentaryPlaying;
    
    //how much softer the background music should become when commentary begins.
    public float commentaryDampenFactor = 0.99f;

    /// <summary>
    /// 1.0 normally and commentaryDampenFactor while commentary plays; folded into every volume
    /// this class computes.
    /// </summary>
    private float attenuation = 1.0f;

    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }

        soundTimerDictionary = new Dictionary<string, float>();

        //Initializes the sound play and sets it original level.
        foreach (SoundAssets sound in sounds)
        {

            // Each asset gets its own AudioSource on this GameObject, so different assets can play
            // at once but one asset cannot overlap itself.
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.loop = sound.loopAudio;

            if (sound.finishAudioPlayback)
            {
                soundTimerDictionary[sound.name] = 0f;
            }
        }

        // The dictionaries are created after the sources and before CaptureVolumeSettings fills
        // them; UpdateSoundVolumes then needs every asset's base level present.
        originalSoundLevels = new Dictionary<string, float>();
        currentPlayList = new Dictionary<string, bool>();

        // Everything starts at half volume, so until the sliders report, an asset with base 0.8
        // plays at 0.4.
        musicVolume = 0.5f;
        soundEffectsVolume = 0.5f;
        commentaryVolume = 0.5f;
        isCommentaryPlaying = false;

        CaptureVolumeSettings();
        UpdateSoundVolumes();
        
    }

    //Dynamically change the sound volume based on player input.
    private void onSoundSliderChange(){
        // Each category slider is scaled by the master slider: master 0.8 and music 0.5 give a
        // music volume of 0.4.
        soundEffectsVolume = GSM.settings.soundEffectsVolume * GSM.settings.masterVolume;
        musicVolume = GSM.settings.musicVolume * GSM.settings.masterVolume;
        commentaryVolume = GSM.settings.commentaryVolume * GSM.settings.masterVolume;
        UpdateSoundVolumes(); 
    }
    /// <summary>
    /// Recomputes every source from its stored base level. Example: base 0.8, effects volume 0.4
    /// and no commentary give 0.32.
    /// </summary>
    private void UpdateSoundVolumes()
    {
        
        foreach (SoundAssets sound in sounds)
        {
            if(sound.audioType == AudioType.MUSIC){
                // Every type includes the commentary attenuation, which RestoreSound divides out.
                sound.source.volume = (originalSoundLevels[sound.name] * musicVolume) * attenuation;  
            }else if(sound.audioType == AudioType.SOUNDEFFECT){
                sound.source.volume = (originalSoundLevels[sound.name] * soundEffectsVolume) * attenuation; 
            }else if(sound.audioType == AudioType.COMMENTARY){
                sound.source.volume = (originalSoundLevels[sound.name] * commentaryVolume) * attenuation;  
            }else if(sound.audioType == AudioType.LOCAL){
                // Local sounds follow the sound-effects volume.
                sound.source.volume = (originalSoundLevels[sound.name] * soundEffectsVolume) * attenuation; 
            }
        }

    }

    /// <summary>
    /// GameSystemManager is looked up in Start, so volumes stay at their Awake defaults until the
    /// first slider change.
    /// </summary>
    void Start(){
        GSM = FindObjectOfType<GameSystemManager>();
        GSM.settings.onSoundSliderChange += onSoundSliderChange;
    }

    /// <summary>
    /// None is silently ignored.
    /// </summary>
    public void PlaySoundEffect(SoundEffect soundEffect){
        if(soundEffect != SoundEffect.None){
            // A value missing from the table throws KeyNotFoundException; None is skipped first.
            Play(soundEffectsEnumString[soundEffect]);
        }   
    }

    /// <summary>
    /// Stops the asset immediately whatever its type; a name with no asset is logged and ignored.
    /// </summary>
    public void StopSoundEffect(SoundEffect soundEffect)
    {
         if (soundEffect != SoundEffect.None)
        {
            string soundName = soundEffectsEnumString[soundEffect];
            SoundAssets s = Array.Find(sounds, sound => sound.name == soundName);
            if (s == null)
            {
                print("SoundAssets " + soundName + " Not Found!");
                return;
            }
            s.source.Stop();
        }
    }

    /// <summary>
    /// None is not screened here and has no table entry, so passing it throws KeyNotFoundException;
    /// the asset is started as a music track whatever its audio type.
    /// </summary>
    public void PlayMusicTrack(SoundEffect soundEffect){
        string soundName = soundEffectsEnumString[soundEffect];
            SoundAssets s = Array.Find(sounds, sound => sound.name == soundName);
            if (s == null)
            {
                print("SoundAssets " + soundName + " Not Found!");
                return;
            }
            StartNewMusicTrack(s);
    }

    /// <summary>
    /// Same lookup rules as PlayMusicTrack; the source is stopped only if it is playing.
    /// </summary>
    public void StopMusicTrack(SoundEffect soundEffect)
        {
        string soundName = soundEffectsEnumString[soundEffect];
            SoundAssets s = Array.Find(sounds, sound => sound.name == soundName);
            if (s == null)
            {
                print("SoundAssets " + soundName + " Not Found!");
                return;
            }

            if (s.source.isPlaying)
            {
                s.source.Stop();
            }
        }

    /// <summary>
    /// Only SOUNDEFFECT and LOCAL assets are started here; music and commentary assets are found
    /// but not played.
    /// </summary>
    private void Play(string name){
        SoundAssets s = Array.Find(sounds, sound => sound.name == name);
            if (s == null)
            {
                Debug.Log("");
                return;
            }

            // A non-local asset that is already playing is left alone, so the repeat request is
            // dropped; a local asset restarts from the beginning instead.
            if (s.source.isPlaying && s.audioType != AudioType.LOCAL)
            {
                return;
            }

            if(s.audioType == AudioType.SOUNDEFFECT)
            {
                PlaySoundEffectTrack(s);
            }else if(s.audioType == AudioType.LOCAL)
            {
                // Local sounds get their volume refreshed and play directly, bypassing the
                // currentPlayList guard.
                s.source.volume = (originalSoundLevels[s.name] * soundEffectsVolume) * attenuation;
                s.source.Play();
            }
            

    }

    /// <summary>
    /// Stops the previous track before starting the new one, so asking for the track already
    /// playing restarts it.
    /// </summary>
    private void StartNewMusicTrack(SoundAssets soundSource)
    {
        if (currentMusicTrack.source != null)
        {
            currentMusicTrack.source.Stop();
        }
        soundSource.source.Play();
        currentMusicTrack = soundSource;
    }

    
    /// <summary>
    /// None returns early, and a name with no asset is logged.
    /// </summary>
    public void PlayCommentary(SoundEffect soundEffect){
        if(soundEffect == SoundEffect.None){
            return;
        }
        
        string soundName = soundEffectsEnumString[soundEffect];
            SoundAssets s = Array.Find(sounds, sound => sound.name == soundName);
            if (s == null)
            {
                print("SoundAssets " + soundName + " Not Found!");
                return;
            }
            // The volume is set even when the request is then dropped because commentary is
            // already playing or the commentary volume is 0.
            s.source.volume = originalSoundLevels[s.name] * commentaryVolume * attenuation;
            if(isCommentaryPlaying == false && commentaryVolume > 0){
                StartCoroutine(PlayClip(s));    
            }
    }

    /// <summary>
    /// Polls isPlaying once per frame; the other sources stay lowered until the clip ends, then
    /// RestoreSound lifts them.
    /// </summary>
    private IEnumerator PlayClip(SoundAssets sound){
        
        isCommentaryPlaying = true;
        
        // The commentary source's own volume, just set in PlayCommentary, is lowered by the same
        // factor: base 1.0, commentary volume 0.5 and factor 0.99 give 0.495.
        AttenuateSound();
        
        sound.source.Play();
        
        while(sound.source.isPlaying)
        {
            yield return null;
        }
        
        sound.source.Stop();
        
        isCommentaryPlaying = false;

        RestoreSound();
        yield return null;

    }

    /// <summary>
    /// With the 0.99 factor, a source at 0.4 drops to 0.396.
    /// </summary>
    private void AttenuateSound()
    {
        attenuation = commentaryDampenFactor;
        foreach (SoundAssets sound in sounds)
        {
            // Multiplies current volumes; a volume set during commentary includes the same factor,
            // so RestoreSound divides every source back to its level.
            sound.source.volume = sound.source.volume * attenuation;
        }
    }

    /// <summary>
    /// Divides by the factor before resetting it to 1, so it has to run after AttenuateSound and
    /// only once for each attenuation.
    /// </summary>
    private void RestoreSound()
    {
        foreach (SoundAssets sound in sounds)
        {
            sound.source.volume = sound.source.volume / attenuation;
        }
        attenuation = 1.0f;
    }

    /// <summary>
    /// Public entry that skips Play's already-playing check and goes straight to the
    /// currentPlayList guard.
    /// </summary>
    public void PlaySoundEffectTrack(SoundAssets sound){
        
        StartNewSoundEffectTrack(sound);
    }

    private void StartNewSoundEffectTrack(SoundAssets soundSource)
    {

        // The flag stays true until PlayEffect sees the clip end.
        if (currentPlayList[soundSource.name] == true)
        {
            return;
        }

        // The volume is fixed when the effect starts; a slider change during playback reaches the
        // source through UpdateSoundVolumes.
        float volume = originalSoundLevels[soundSource.name] * soundEffectsVolume * attenuation;
        currentPlayList[soundSource.name] = true;

        StartCoroutine(PlayEffect(soundSource, volume));

    }

    private IEnumerator PlayEffect(SoundAssets soundSource, float volume)
    {
        soundSource.source.volume = volume;
        soundSource.source.Play();

        //The translation code has no idea on which frame playAsset gets called so we need to wait for the sound to finish playing before we mark the song as played.
        while (soundSource.source.isPlaying)
        {
            yield return null;
        }

        soundSource.source.Stop();
        // Clearing the flag lets the same effect be started again.
        currentPlayList[soundSource.name] = false;

    }

    /// <summary>
    /// Looks the asset up by its name rather than by SoundEffect.
    /// </summary>
    public void Stop(string name){ 

        SoundAssets s = Array.Find(sounds, sound => sound.name == name);
            if (s == null)
            {
                print("Sound Asset " + name +" not found");
                return;
            }
        s.source.Stop();

    }
}

/// <summary>
/// Values reach asset names through soundEffectsEnumString; None is the no-sound value that
/// PlaySoundEffect, StopSoundEffect and PlayCommentary skip.
/// </summary>
public enum SoundEffect
{
    None,
    BoxHit,
    BoxBreak,

    PlayerGetHit,
    PlayerDie,
    PlayerPunch,
    PlayerFirePistol,
    PlayerNoiseMaker,
    PlayerFireRifle,
    PlayerFireShotgun,
    PlayerFireSerumGun,
    PlayerFootsteps,
    
    BigSwoosh,

    ZombieGetHit,
    ZombieDie,
    ZombiePunch,
    ZombieEating,
    ZombieAttack,
    ZombiePunched,
    ZombieBullet,
    ZombieNoiseMaker,
    ZombieSwipe,
    ZombieBigDie,

    HumanNPCGetHit,
    HumanNPCDie,
    HumanTurnToZombie,

    Thrower,
    TrashCan,

    PickupPistol,
    PickupRifle,
    PickupNoiseMaker,
    PickupShotgun,
    PickupSerumGun,
    PickupHealth,

    BlastNoiseMaker,

    TutorialVO_1,
    TutorialVO_12,
    TutorialVO_2,
    TutorialVO_3,
    TutorialVO_4,
    TutorialVO_5,
    TutorialVO_6,
    TutorialVO_7,
    TutorialVO_8,
    TutorialVO_9,

    TriggerStartHere,
    TriggerPunch,
    TriggerPistol,
    TriggerHealthBullets,
    TriggerBossWarning,
    TriggerRifle,
    TriggerFistFight,
    TriggerToggleWeaponType,
    TriggerEndHere,
    
    HelpScene,
    ClockScene,
    CheckpointScene,
    EndScene,
    LockAndLoad,
    CratesExplainer,
    FinalBossIntro,
    
    PoliticianVO,
    SoldierVO,

    Boss2kick,
    Boss2punch,
    Boss2jumpKick,

    Boss3FireBreath,
    Boss3kick,
    Boss3slap1,
    Boss3slap2,

    BossFight1Music,
    Level1Music,
    OpeningMenuMusic,
    Level1EndMusic,

    BossFight2Music,
    Level2Music,
    Level2EndMusic,

    GameOverPlayerDeath,

    BossFight3Music,
    Level3Music,
    Level3EndMusic,

    GameOverFriendlyDeath,
};
public enum SoundLevelTheme
{    
    Level1Theme
    
};
