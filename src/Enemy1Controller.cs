/*
 * Declares an enemy controller that adds no members of its own to EnemyNpcControllerBase.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CalviVex.EnemyBossAI;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Animations.Rigging;
using TMPro;


public class Enemy1Controller : EnemyNpcControllerBase
{

}
