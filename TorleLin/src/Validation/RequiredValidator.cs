namespace TorleLin.Validation
{
    /// <summary>
    /// Passes when the value has any non-blank text.
    /// </summary>
    public class RequiredValidator : IValidator
    {
        public string Message { get; set; } = "Required";

        public bool Check(string value) => !string.IsNullOrWhiteSpace(value);
    }
}
