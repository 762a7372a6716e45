/*
 * Drives the start screen, with username and password fields and demo, register and login buttons.
 * A Tab press each frame moves focus around them in a fixed ring, and currentField tracks the
 * position. DisplayError turns on a prepared error object; it is public, and nothing in this class
 * calls it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace CalviVex.UI
{
    public class StartMenuController : MonoBehaviour
    {
        public enum field
        {
            username,
            password,
            demo,
            register,
            login
        };

        [SerializeField]
        public TMP_InputField userName;
        [SerializeField]
        public TMP_InputField password;
        [SerializeField]
        public Button demo;
        [SerializeField]
        public Button register;
        [SerializeField]
        public Button login;

        [SerializeField]
        public UIController controller;

        [SerializeField]
        public GameObject error;
       
        public field currentField;

        /// <summary>
        /// Only shows the error object; nothing here hides it again.
        /// </summary>
        public void DisplayError()
        {
            error.SetActive(true);
        }
        void Awake()
        {
            // Starts the ring at the username field, matching the focus given on the next line.
            currentField = field.username;
            userName.ActivateInputField();
        }
        void Start()
        {

        }

        private void Update()
        {
            if (Keyboard.current.tabKey.wasPressedThisFrame)
            {
               MoveToNextField();
            }
        }

        /// <summary>
        /// Input fields take focus through ActivateInputField and buttons through Select. Tab from
        /// login wraps to username; for example, from password two presses reach register.
        /// </summary>
        private void MoveToNextField()
        {
            switch (currentField)
            {
                case field.username:
                    currentField = field.password;
                    password.ActivateInputField();
                    break;
                case field.password:
                    currentField = field.demo;
                    demo.Select();
                    break;
                case field.demo:
                    currentField = field.register;
                    register.Select();
                    break;
                case field.register:
                    currentField = field.login;
                    login.Select();
                    break;
                case field.login:
                    currentField = field.username;
                    userName.ActivateInputField();
                    break;
               
            }
            
        }
    }
}
