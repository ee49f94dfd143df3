/*
 * Input validator that accepts only the digits 0 to 9, appending each accepted digit to the text
 * and moving the caret forward by one.
 */
using UnityEngine;
using TMPro;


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

            // Returning (char)0 rejects the character, and text and pos stay unchanged.
            return (char)0;
        }
    }
}
