/*
 * Declares a pass or fail check of a string value, alongside a settable message text.
 */
namespace TorleLin.Validation
{
    public interface IValidator
    {
        string Message { get; set; }
        bool Check(string value);
    }
}
