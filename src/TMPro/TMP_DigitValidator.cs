/*
 * Accepts only the digits 0 to 9: it appends each one to the end of text and moves pos forward
 * one. Other characters are rejected.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            // The null character tells the input field to drop the typed character.
            return (char) 0x00;
        }
    }
}
