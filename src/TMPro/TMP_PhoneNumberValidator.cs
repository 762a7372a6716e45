/*
 * Builds a phone number in the form "(123) 456-7890" as digits are typed. Non-digits are rejected.
 * The loop walks positions 0 to text.Length, but only the case equal to the current length
 * appends. pos keeps the value set by the last case that ran.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Logs on every keystroke.
            Debug.Log("Trying to validate...");

            if (ch < '0' || ch > '9')
                return (char) 0;

            int len = text.Length;

            // Example: text "(12" and ch '3' reach case 3, which gives "(123) " with pos 6. Empty
            // text with '5' gives "(5" with pos 2.
            for (int i = 0; i < len + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == len)
                            text = "(" + ch;

                        pos = 2;
                        break;
                    case 1:
                        if (i == len)
                            text += ch;

                        pos = 2;
                        break;
                    case 2:
                        if (i == len)
                            text += ch;

                        pos = 3;
                        break;
                    case 3:
                        if (i == len)
                            text += ch + ") ";

                        pos = 6;
                        break;
                    // Cases 4, 5 and 9 handle text that stops just before a separator and add the
                    // missing separator before the digit.
                    case 4:
                        if (i == len)
                            text += ") " + ch;

                        pos = 7;
                        break;
                    case 5:
                        if (i == len)
                            text += " " + ch;

                        pos = 7;
                        break;
                    case 6:
                        if (i == len)
                            text += ch;

                        pos = 7;
                        break;
                    case 7:
                        if (i == len)
                            text += ch;

                        pos = 8;
                        break;
                    case 8:
                        if (i == len)
                            text += ch + "-";

                        pos = 10;
                        break;
                    case 9:
                        if (i == len)
                            text += "-" + ch;

                        pos = 11;
                        break;
                    case 10:
                        if (i == len)
                            text += ch;

                        pos = 11;
                        break;
                    case 11:
                        if (i == len)
                            text += ch;

                        pos = 12;
                        break;
                    case 12:
                        if (i == len)
                            text += ch;

                        pos = 13;
                        break;
                    case 13:
                        if (i == len)
                            text += ch;

                        pos = 14;
                        break;
                }
            }

            // At 14 or more characters nothing is appended and pos ends at 14, but ch is still
            // returned.
            return ch;
        }
    }
}
