using System;

namespace Rallato.Shared.Nondb
{
    /// <summary>
    /// Static helpers that return corrected text for a text box instead of changing the control.
    /// </summary>
    public class TextboxCorrection
    {
        /// <summary>
        /// This function goes through a string and corrects all occurances 
        /// of windows cr+lf, mac cr to linux lf.
        /// returned string is used to set the text 
        /// bool wasChanged will be set to true if it was changed from the original
        /// </summary>
        public static string FixCrLf(string text, ref bool wasChanged)
        {
            // CRLF must be replaced before lone CR. Otherwise "\r\n" would become "\n\n".
            string textAltered = text.Replace("\r\n", "\n");
            textAltered = textAltered.Replace('\r', '\n');
            // An ordinal-agnostic culture compare is enough here because only line endings change.
            wasChanged = (String.Compare(text, textAltered) != 0);
            return textAltered;
        }

        /// <summary>
        /// This function goes through a string and checks if there is a length greater than specified
        /// returned string is used to set the text of the control, this function doesnt use the text control directly
        /// bool wasChanged will be set to true if it was changed from the original
        /// </summary>
        public static string TruncateText(string text, int textLimit, ref bool wasChanged)
        {
            wasChanged = false;
            // Input past the limit is cut to textLimit characters. For example, with limit 10 an
            // 11-character text becomes 10.
            if (text.Length > textLimit)
            {
                wasChanged = true;
                return text.Substring(0, textLimit);
            }
            return text;
        }
    }
}
