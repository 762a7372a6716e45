/*
 * Reports the two dropdowns' selected indices when a button is clicked, or an error if there is no
 * selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;
    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked: a value of -1 or lower gives the error text.
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value.ToString() + " - " + dropdownWithPlaceholder.value.ToString() : $"Error: Please make a selection";
    }
}
