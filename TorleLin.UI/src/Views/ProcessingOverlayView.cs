using Xamarin.Forms;

namespace TorleLin.UI.Views
{
    /// <summary>
    /// Full-page busy overlay: a spinner and the view model's ProcessingText over a dimmed page.
    /// Pages show it by binding IsVisible to IsBusy; the spinner runs only while it is visible.
    /// </summary>
    public class ProcessingOverlayView : ContentView
    {
        public ProcessingOverlayView()
        {
            var spinner = new ActivityIndicator { Color = Color.White };
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsVisible), source: this));

            var text = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };
            text.SetBinding(Label.TextProperty, "ProcessingText");

            Content = new StackLayout
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.5),
                Children = { new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Children = { spinner, text } } }
            };
        }
    }
}
