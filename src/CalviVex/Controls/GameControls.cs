/*
 * Opens and closes the in-game menu from a SaveMenu input action. The action's callback only
 * raises a flag. While the UI controller reports that play is under way, LateUpdate flips the
 * menu's active state once and clears the flag. OnEnable and OnDisable add and remove the
 * callback, so presses reach the flag only while the component is enabled.
 */
using CalviVex.UI;
using UnityEngine;

namespace CalviVex.Controls
{
    public class GameControls : MonoBehaviour
    {
        private PlayerInput playerInput;
        public float walkMultiplier = 1f;
        private bool toggleSaveMenu;

        [SerializeField]
        public UIController controller;
        void Awake()
        {
            // Created in Awake because OnEnable runs after Awake and reads its SaveMenu map
            // straight away.
            playerInput = new PlayerInput();
        }

        void LateUpdate()
        {
            if (controller.isPlaying)
            {
                if (controller.inGameMenu.activeSelf)
                {
                    if (toggleSaveMenu)
                    {
                        controller.inGameMenu.SetActive(false);
                        toggleSaveMenu = false;
                    }
                }
                else if (toggleSaveMenu)
                {
                    controller.inGameMenu.SetActive(true);
                    toggleSaveMenu = false;
                }
            }
        }

        private void OnSaveMenu(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            toggleSaveMenu = true;
        }

        void OnEnable()
        {
            playerInput.SaveMenu.OpenMenu.performed += OnSaveMenu;
            playerInput.SaveMenu.Enable();
        }

        void OnDisable()
        {
            playerInput.SaveMenu.OpenMenu.performed -= OnSaveMenu;
            playerInput.SaveMenu.Disable();
        }
    }
}
