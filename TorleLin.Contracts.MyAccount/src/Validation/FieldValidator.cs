/*
 * Holds the outcome of checking one text field: trimmed value, validity, message, field name and
 * the article used in messages. A new validator starts valid, and Fail switches it to invalid and
 * stores the message that the rule extensions report.
 */
using System;
using System.Linq;

namespace TorleLin.Contracts.MyAccount.Validation
{
    public class FieldValidator
    {
        public string Value { get; private set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
        public string FieldName { get; private set; }
        public string FieldArticle { get; private set; }

        /// <summary>
        /// Raw input kept before trimming; Value is the normalized copy.
        /// </summary>
        private string _EnteredValue;
        private static char[] _Vowels = { 'a', 'e', 'i', 'o', 'u' };

        public FieldValidator(string value, string fieldName)
        {
            _EnteredValue = value;
            // Null becomes empty and the text is trimmed, so rules can read Value.Length without a
            // null check.
            this.Value = value == null ? String.Empty : value.Trim();
            this.FieldName = fieldName;
            // The article is "an" for a blank name or a lowercase vowel start. The check is
            // case-sensitive: "email" gives "an" but "Email" gives "a".
            FieldArticle = String.IsNullOrWhiteSpace(FieldName) || _Vowels.Contains(FieldName[0]) ? "an" : "a";
            this.IsValid = true;
            
        }

        public void Fail(string message)
        {
            this.IsValid = false;
            this.Message = message;
        }

        /// <summary>
        /// Formats first, so "Please enter {0} {1}." with "an" and "email" becomes "Please enter an
        /// email."
        /// </summary>
        public void Fail(string message, params object[] formatParms)
        {
            this.Fail(String.Format(message, formatParms));
        }
    }
}
