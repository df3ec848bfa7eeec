/*
 * Fluent validation rules chained as value.CreateValidator(name).Required().PolicyNumber(). Each
 * rule returns the same validator and does nothing once it has failed, so the first failure
 * message is the one kept.
 */
using System;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace TorleLin.Contracts.MyAccount.Validation
{
    public static class FieldValidatorExtensions
    {
        public static FieldValidator CreateValidator(this string s, string fieldName)
        {
            return new FieldValidator(s, fieldName);
        }

        public static FieldValidator Required(this FieldValidator f)
        {
            if (!f.IsValid) { return f; }

            if (String.IsNullOrWhiteSpace(f.Value)) { f.Fail("Please enter {0} {1}.", f.FieldArticle, f.FieldName); }

            return f;
        }
        
        /// <summary>
        /// Accepts 5 to 10 ASCII letters or digits only.
        /// </summary>
        public const string PolicyNumber_Any = @"^[\dA-Za-z]{5,10}$";

        public static FieldValidator PolicyNumber(this FieldValidator f)
        {
            if (!f.IsValid) { return f; }

            // An empty value passes, so the field is optional unless Required runs too. "AB123"
            // passes, while "AB12" (too short) and "AB-123" (hyphen) fail.
            if ((f.Value.Length > 0) && (!Regex.IsMatch(f.Value, PolicyNumber_Any)))
            {
                f.Fail("Please enter a valid policy number.");
            }

            return f;
        }
    }
}
