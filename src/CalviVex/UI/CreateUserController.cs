/*
 * Drives a registration form. On wake it hides the error labels and puts focus on the username
 * field. Each frame, a Tab press moves focus one step along a fixed ring of six input fields and
 * two buttons. currentField records which control Tab last focused, and MoveToNextField reads it
 * to choose the next one. Focus changes made by clicking do not update currentField, so the next
 * Tab steps on from the last control Tab focused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
namespace CalviVex.UI
{
    public class CreateUserController : MonoBehaviour
    {
        /// <summary>
        /// Lists the Tab ring in order; MoveToNextField walks it as listed and wraps from submit
        /// back to username.
        /// </summary>
        public enum field
        {
            username,
            password,
            confirmpassword,
            firstName,
            lastName,
            email,
            cancel,
            submit
        };

        [SerializeField]
        public TMP_InputField userName;
        [SerializeField]
        public TMP_InputField password;
        [SerializeField]
        public TMP_InputField confirmPassword;

        [SerializeField]
        public TMP_InputField email;

        [SerializeField]
        public TMP_InputField firstName;

        [SerializeField]
        public TMP_InputField lastName;

        [SerializeField]
        public Button cancel;

        [SerializeField]
        public Button submit;

        [SerializeField]
        public GameObject errorContainer;

        [SerializeField]
        public TMP_Text passwordMatchError;

        [SerializeField]
        public TMP_Text emailFormatError;

        [SerializeField]
        public TMP_Text duplicateUserError;

        [SerializeField]
        public TMP_Text duplicateEmailError;

        [SerializeField]
        public TMP_Text missingInformation;
        /// <summary>
        /// Kept out of the Inspector but still public; in this class only Awake and MoveToNextField
        /// write it.
        /// </summary>
        [HideInInspector]
        public field currentField;

        void Awake()
        {
            // Matches the control that gets focus on the next line, so the first Tab moves on to
            // password.
            currentField = field.username;
            userName.ActivateInputField();
            // The error labels start hidden; nothing in this class turns them on again.
            passwordMatchError.gameObject.SetActive(false);
            emailFormatError.gameObject.SetActive(false);
            duplicateUserError.gameObject.SetActive(false);
            duplicateEmailError.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (Keyboard.current.tabKey.wasPressedThisFrame)
            {
                MoveToNextField();
            }
        }

        /// <summary>
        /// Each case records the new control in currentField and then focuses it: input fields
        /// through ActivateInputField, buttons through Select. Example: with currentField at email,
        /// one Tab selects cancel, a second selects submit, and a third returns to username.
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
                    currentField = field.confirmpassword;
                    confirmPassword.ActivateInputField();
                    break;
                case field.confirmpassword:
                    currentField = field.firstName;
                    firstName.ActivateInputField();
                    break;
                case field.firstName:
                    currentField = field.lastName;
                    lastName.ActivateInputField();
                    break;
                case field.lastName:
                    currentField = field.email;
                    email.ActivateInputField();
                    break;
                case field.email:
                    currentField = field.cancel;
                    cancel.Select();
                    break;
                case field.cancel:
                    currentField = field.submit;
                    submit.Select();
                    break;
                case field.submit:
                    currentField = field.username;
                    userName.ActivateInputField();
                    break;
            }

        }
    }
}
