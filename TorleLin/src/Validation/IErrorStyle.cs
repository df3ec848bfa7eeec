/*
 * Declares showing an error message on a Xamarin.Forms view and removing it again.
 */
using Xamarin.Forms;

namespace TorleLin.Validation
{
    public interface IErrorStyle
    {
        void ShowError(View view, string message);
        void RemoveError(View view);
    }
}
