/*
 * Input validator that accepts only digits and builds the text up in the (000) 000-0000 layout,
 * inserting the parentheses, space and hyphen as digits arrive. Each call adds at most one digit,
 * uses the current text length to choose what to add, and moves the caret past whatever it
 * inserted.
 */
using TMPro;
using UnityEngine;


namespace TMPro
{

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {

        /// <summary>
        /// Custom text input validation function for Phone Number input type.
        /// </summary>
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Logs on every character passed to the validator, whether or not it is a digit.
            Debug.Log("Trying to validate...");

            //Check if character being added is a digit
            if (ch < '0' || ch > '9')
                return (char)0;

            // Format text as phone number (000) 000-0000
            int len = text.Length + 1;
            // Only the iteration where i equals the old text length changes text, while every
            // iteration overwrites pos, so the caret ends at the value from that last case.
            // Example: text "(55" gives len 4, and i = 3 appends the digit plus ") " to give
            // "(555) " with pos 6.
            for (int i = 0; i < len; i++)
            {
                switch (i)
                {
                    // On empty text the first digit opens the parenthesis, giving "(5" with the
                    // caret at 2.
                    case 0:
                        if (i == len - 1)
                            text = "(" + ch;
                        pos = 2; break;
                    case 1:
                        if (i == len - 1)
                            text += ch;
                        pos = 2; break;
                    case 2:
                        if (i == len - 1)
                            text += ch;
                        pos = 3; break;
                    case 3:
                        if (i == len - 1)
                            text += ch + ") ";
                        pos = 6; break;
                    case 4:
                        if (i == len - 1)
                            text += ") " + ch;
                        pos = 7; break;
                    case 5:
                        if (i == len - 1)
                            text += " " + ch;
                        pos = 7; break;
                    case 6:
                        if (i == len - 1)
                            text += ch;
                        pos = 7; break;
                    case 7:
                        if (i == len - 1)
                            text += ch;
                        pos = 8; break;
                    case 8:
                        if (i == len - 1)
                            text += ch + "-";
                        pos = 10; break;
                    case 9:
                        if (i == len - 1)
                            text += "-" + ch;
                        pos = 11; break;
                    case 10:
                        if (i == len - 1)
                            text += ch;
                        pos = 11; break;
                    case 11:
                        if (i == len - 1)
                            text += ch;
                        pos = 12; break;
                    case 12:
                        if (i == len - 1)
                            text += ch;
                        pos = 13; break;
                    case 13:
                        if (i == len - 1)
                            text += ch;
                        pos = 14; break;
                }
            }

            // Once text already has 14 characters, i reaches 14, which has no case, so text is
            // left unchanged, pos ends at 14 and the digit is still returned.
            return ch;
        }
    }
}
