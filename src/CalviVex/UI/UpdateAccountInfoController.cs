/*
 * Drives keyboard focus on an account-details form. Awake starts on the first-name field and hides
 * four of the error labels. Update advances focus one step in each frame the Tab key goes down,
 * read through the Input System's Keyboard.current. MoveToNextField maps currentField to the next
 * step and focuses the matching input, cycling firstName, lastName, phone, the address lines,
 * city, state, zip, cancel, submit and back to firstName.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalviVex.UI
{
    public class UpdateAccountInfoController : MonoBehaviour
    {
        [SerializeField] public TextMeshProUGUI userName;
        [SerializeField] public TextMeshProUGUI email;

        //the following are input fields
        [SerializeField] public TMP_InputField firstName;
        [SerializeField] public TMP_InputField lastName;
        [SerializeField] public TMP_InputField phone;
        [SerializeField] public TMP_InputField address1;
        [SerializeField] public TMP_InputField address2;
        [SerializeField] public TMP_InputField city;
        [SerializeField] public TMP_InputField state;
        [SerializeField] public TMP_InputField zip;

        //the following are buttons
        [SerializeField] public Button cancel;
        [SerializeField] public Button submit;

        //the following are error controllers
        [SerializeField] public GameObject errorContainer;
        [SerializeField] public TMP_Text passwordMatchError;
        [SerializeField] public TMP_Text emailFormatError;
        [SerializeField] public TMP_Text duplicateUserError;
        [SerializeField] public TMP_Text duplicateEmailError;
        [SerializeField] public TMP_Text missingInformation;
        [SerializeField] public TMP_InputField password;
        [SerializeField] public TMP_InputField confirmPassword;
        /// <summary>
        /// Step of the Tab cycle that currently holds focus. It is hidden from the Inspector, and
        /// Awake resets it to firstName.
        /// </summary>
        [HideInInspector] public field currentField;

        /// <summary>
        /// The Tab order is set by the switch in MoveToNextField, which here follows the
        /// declaration order of these values.
        /// </summary>
        public enum field
        {
            firstName,
            lastName,
            phone,
            address1,
            address2,
            city,
            state,
            zip,
            cancel,
            submit
        }
        
        
        private void Awake()
        {
            currentField = field.firstName;
            firstName.ActivateInputField();
            // Only these four labels are hidden at start; errorContainer and missingInformation
            // keep whatever active state the scene gives them.
            passwordMatchError.gameObject.SetActive(false);
            emailFormatError.gameObject.SetActive(false);
            duplicateUserError.gameObject.SetActive(false);
            duplicateEmailError.gameObject.SetActive(false);
        }

        void Update()
                {
                    // wasPressedThisFrame is true only in the frame the key goes down, so holding
                    // Tab advances a single step.
                    if (UnityEngine.InputSystem.Keyboard.current.tabKey.wasPressedThisFrame)
                    {
                        MoveToNextField();
                    }
                }
        
                private void MoveToNextField()
                {
                    switch (currentField)
                    {
                        case field.firstName:
                            currentField = field.lastName;
                            lastName.ActivateInputField();
                            break;
                        case field.lastName:
                            currentField = field.phone;
                            phone.ActivateInputField();
                            break;
                        case field.phone:
                            currentField = field.address1;
                            address1.ActivateInputField();
                            break;
                        // Fields up to address1 are focused with ActivateInputField, which also
                        // starts text editing; address2 through zip use Select.
                        case field.address1:
                            currentField = field.address2;
                            address2.Select();
                            break;
                        case field.address2:
                            currentField = field.city;
                            city.Select();
                            break;
                        case field.city:
                            currentField = field.state;
                            state.Select();
                            break;
                        case field.state:
                            currentField = field.zip;
                            zip.Select();
                            break;
                        // The cancel and submit steps only change currentField and focus nothing,
                        // so the next two Tab presses move no focus before firstName is activated
                        // again.
                        case field.zip:
                            currentField = field.cancel;
                            break;
                        case field.cancel:
                            currentField = field.submit;
                            break;
                        case field.submit:
                            currentField = field.firstName;
                            firstName.ActivateInputField();
                            break;
                    }
                }
    }
}
