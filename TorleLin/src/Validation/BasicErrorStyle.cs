/*
 * Shows and hides a validation message as a small red Label placed directly after the validated
 * view in its parent StackLayout. The label is tied to its view by the view's Id string in
 * StyleId, so ShowError reuses an existing label instead of inserting another, and RemoveError
 * only hides it.
 */
using Xamarin.Forms;

namespace TorleLin.Validation
{
    public class BasicErrorStyle : IErrorStyle
    {
        public void ShowError(View view, string message)
        {
            // The view must sit directly in a StackLayout, since the label is placed among its
            // siblings.
            var parent = view.Parent as StackLayout;
            var position = parent.Children.IndexOf(view);

            // When the view is the last child, no label follows, so a new one is inserted at the
            // end.
            if (position + 1 < parent.Children.Count)
            {
                var nextControl = parent.Children[position + 1];

                if (nextControl.StyleId == view.Id.ToString())
                {
                    (nextControl as Label).Text = message;
                    (nextControl as Label).IsVisible = true;
                    return;
                }
            }

            parent.Children.Insert(position + 1, new Label()
            {
                Text = message,
                FontSize = 10,
                StyleId = view.Id.ToString(),
                TextColor = Color.FromHex("#cc092f"),
            });
        }

        public void RemoveError(View view)
        {
            var parent = view.Parent as StackLayout;
            var position = parent.Children.IndexOf(view);

            if (position + 1 < parent.Children.Count)
            {
                var nextControl = parent.Children[position + 1];

                if (nextControl.StyleId == view.Id.ToString())
                {
                    nextControl.IsVisible = false;
                }
            }
        }
    }
}
