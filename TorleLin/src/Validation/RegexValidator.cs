/*
 * Validates a string against the Format pattern and rejects null or empty input outright. With
 * RequireGroupMatch set, a match alone is not enough: at least one capture group must also have
 * taken part.
 */
using System;
using System.Text.RegularExpressions;

namespace TorleLin.Validation
{
    public class RegexValidator : IValidator
    {
        public string Message { get; set; } = "Invalid format";
        public string Format { get; set; }
        public bool IgnoreCase { get; set; }
        public bool RequireGroupMatch { get; set; }

        public bool Check(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // The pattern may match anywhere in the value unless Format is anchored. The 250 ms
            // timeout makes a slow pattern throw RegexMatchTimeoutException rather than run on.
            var match = Regex.Match(value, Format, IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None, TimeSpan.FromMilliseconds(250));

            if (!match.Success)
            {
                return false;
            }

            if (!RequireGroupMatch)
            {
                return true;
            }

            // Group 0 is the whole match, so the loop starts at 1; "(a)|b" on "b" matches, but
            // this check fails.
            for (var i = 1; i < match.Groups.Count; i++)
            {
                if (match.Groups[i].Success)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
