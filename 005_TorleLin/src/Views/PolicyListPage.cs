using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorleLin.Views {
    public partial class PolicyListPage : ContentPage {

        private sealed class cf {
            internal object[] parentValues;
            internal PolicyListPage root;

            internal object LoadDataTemplate() {
                var disclaimerLayout = new StackLayout();
                var headerLabel = new Label();
                var disclaimerLabel = new Label();

                var nameScope = new NameScope();
                // The layout gets its own scope, so these names resolve per template instance and
                // repeated items do not clash.
                NameScope.SetNameScope(disclaimerLayout, nameScope);
                RegisterNamed(nameScope, disclaimerLayout, "stkLifeDisclaimer");
                RegisterNamed(nameScope, headerLabel, "lblLifeDisclaimerHeader");
                RegisterNamed(nameScope, disclaimerLabel, "lblLifeDisclaimer");

                disclaimerLayout.Padding = new Thickness(10d);
                disclaimerLayout.BackgroundColor = Color.Transparent;
                // Visibility follows ShowLifeDisclaimer on the bound policy item.
                disclaimerLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLifeDisclaimer"));
                disclaimerLayout.Spacing = 10d;
                disclaimerLayout.Style = (Style)FindResource("NormalLayoutOptions", disclaimerLayout);

                // The header is not yet a child when its style is looked up, so disclaimerLayout
                // is passed explicitly as its parent.
                headerLabel.Style = (Style)FindResource("LabelSubHeadingStyle", headerLabel, disclaimerLayout);
                headerLabel.Text = "Disclaimer: ";
                disclaimerLayout.Children.Add(headerLabel);

                disclaimerLabel.Style = (Style)FindResource("LabelDetailsLeftStyle", disclaimerLabel, disclaimerLayout);
                disclaimerLabel.SetBinding(Label.TextProperty, new Binding("LifeDisclaimer"));
                disclaimerLayout.Children.Add(disclaimerLabel);
                return disclaimerLayout;
            }

            private static void RegisterNamed(INameScope nameScope, Element element, string name) {
                nameScope.RegisterName(name, element);
                // StyleId is only filled when unset, so an id assigned earlier is kept.
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            private object FindResource(string key, params object[] ownParents) {
                // Search order is the element itself, then the layouts passed after it, then
                // parentValues, so the nearest definition of a key wins over outer ones.
                IEnumerable<object> owners = ownParents.Concat(parentValues ?? new object[0]);
                foreach (object owner in owners) {
                    object value;
                    if (owner is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        return value;
                    if (owner is Application application && application.Resources != null && application.Resources.TryGetValue(key, out value))
                        return value;
                }

                // Application.Current is the last fallback; it is checked even when no Application
                // was among the owners.
                object appValue;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out appValue))
                    return appValue;

                // A missing key fails loudly here rather than leaving the element unstyled.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
