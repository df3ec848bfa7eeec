using TorleLin.Validation;

namespace TorleLin.Behaviors
{
    /// <summary>
    /// Validates an entry's text as an e-mail address; IsValid follows the last check.
    /// </summary>
    public class EmailValidatorBehavior : ValidationBehavior
    {
        public EmailValidatorBehavior()
        {
            PropertyName = "Text";
            Validators.Add(new RegexValidator { Format = @"^[^@\s]+@[^@\s]+\.[^@\s]+$", Message = "Email address must be in standard format" });
        }
    }
}
