using UnityEngine;

using CalviVex.Models;
using Newtonsoft.Json.Linq;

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
