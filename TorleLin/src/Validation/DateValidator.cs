/*
 * Accepts a value only when it is non-empty and DateTime.TryParse, using the current culture, can
 * read it as a date.
 */
using System;

namespace TorleLin.Validation
{
    public class DateValidator : IValidator
    {
        public string Message { get; set; } = "Invalid format";

        public bool Check(string value)
        {
            return !string.IsNullOrEmpty(value) && DateTime.TryParse(value, out var _);
        }
    }
}
