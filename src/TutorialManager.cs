/*
 * Declares the weapon kinds and a parameterless delegate type for tutorial actions.
 */
using CalviVex.Models;
using UnityEngine;
public enum WeaponType { None, Fist, Pistol, Rifle, Grenade, SerumGun, NoiseMaker, Shotgun };
public delegate void TutorialAction();
