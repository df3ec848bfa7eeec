/*
 * Builds, in code, the views for two templates of the policy list page: a disclaimer block with a
 * heading and bound text, and a card cell showing a policy's background image, icon, name and
 * status. Each template class holds its page in root and an optional array of extra resource
 * owners in parentValues, which must be set before LoadDataTemplate runs. LoadDataTemplate creates
 * the views and wires bindings that resolve against the item's BindingContext. It looks styles up
 * by key through the class's own FindResource and returns the root view. Taps on a card go to the
 * page's OnTapGestureRecognizerTapped handler, with the policy's Number as the command parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorleLin.Views {
    public partial class PolicyListPage : ContentPage {

        /// <summary>
        /// Produces the disclaimer block, whose visibility and text come from the
        /// ShowLifeDisclaimer and LifeDisclaimer properties of the current binding context.
        /// </summary>
        private sealed class LifeDisclaimerTemplate {
            /// <summary>
            /// Extra owners searched after the elements passed to FindResource; may be null, which
            /// FindResource treats as an empty list.
            /// </summary>
            internal object[] parentValues;
            internal PolicyListPage root;

            internal object LoadDataTemplate() {
                var disclaimerLayout = new StackLayout();
                var headerLabel = new Label();
                var disclaimerLabel = new Label();

                // The scope is attached to the layout so the three names below resolve within this
                // block only; each call creates a fresh scope, so repeated blocks do not clash on
                // names.
                var nameScope = new NameScope();
                NameScope.SetNameScope(disclaimerLayout, nameScope);
                RegisterNamed(nameScope, disclaimerLayout, "stkLifeDisclaimer");
                RegisterNamed(nameScope, headerLabel, "lblLifeDisclaimerHeader");
                RegisterNamed(nameScope, disclaimerLabel, "lblLifeDisclaimer");

                disclaimerLayout.Padding = new Thickness(10d);
                disclaimerLayout.BackgroundColor = Color.Transparent;
                // IsVisible follows ShowLifeDisclaimer, so the whole block, header included, hides
                // when that value is false.
                disclaimerLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLifeDisclaimer"));
                disclaimerLayout.Spacing = 10d;
                disclaimerLayout.Style = (Style)FindResource("NormalLayoutOptions", disclaimerLayout);

                // The label is not yet a child of the layout, so the layout is passed explicitly
                // as a second owner; a resource on either one wins over parentValues and the
                // application.
                headerLabel.Style = (Style)FindResource("LabelSubHeadingStyle", headerLabel, disclaimerLayout);
                headerLabel.Text = "Disclaimer: ";
                disclaimerLayout.Children.Add(headerLabel);

                disclaimerLabel.Style = (Style)FindResource("LabelDetailsLeftStyle", disclaimerLabel, disclaimerLayout);
                disclaimerLabel.SetBinding(Label.TextProperty, new Binding("LifeDisclaimer"));
                disclaimerLayout.Children.Add(disclaimerLabel);
                return disclaimerLayout;
            }

            /// <summary>
            /// Registers the element under the name and copies the name into StyleId only when none
            /// is set, so an existing StyleId is kept.
            /// </summary>
            private static void RegisterNamed(INameScope nameScope, Element element, string name) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            /// <summary>
            /// Searches owners in order, ownParents first and then parentValues, trying the
            /// Resources of each VisualElement or Application; the first hit wins. Example:
            /// FindResource("X", label, layout) with X only in the layout's Resources returns the
            /// layout's value without looking at parentValues.
            /// </summary>
            private object FindResource(string key, params object[] ownParents) {
                // A null parentValues becomes an empty array so that Concat is never handed null.
                IEnumerable<object> owners = ownParents.Concat(parentValues ?? new object[0]);
                foreach (object owner in owners) {
                    object value;
                    if (owner is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        return value;
                    if (owner is Application application && application.Resources != null && application.Resources.TryGetValue(key, out value))
                        return value;
                }

                object appValue;
                // Application.Current is tried last, even if an Application already appeared among
                // the owners; a null Current is skipped by the null-conditional.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out appValue))
                    return appValue;

                // A missing key throws here instead of returning null as the card template's
                // lookup does, so a missing disclaimer style stops the whole block from being
                // built.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }

        private sealed partial class PolicyCardTemplate {
            /// <summary>
            /// Optional owners searched first by this class's FindResource; may be null.
            /// </summary>
            internal object[] parentValues;
            internal PolicyListPage root;

            
            /// <summary>
            /// Builds a ViewCell whose frame holds a RelativeLayout with two full-size layers: a
            /// faint background image underneath and a stack of icon, name and status on top.
            /// </summary>
            internal object LoadDataTemplate() {
                //ROOT: ViewCell
                global::Xamarin.Forms.ViewCell viewCell = new global::Xamarin.Forms.ViewCell();
                //MAIN FRAME: Frame
                global::Xamarin.Forms.Frame frame = new global::Xamarin.Forms.Frame();
                frame.Margin = new global::Xamarin.Forms.Thickness(5, 8, 5, 7);
                frame.Padding = new global::Xamarin.Forms.Thickness(0);
                // AutomationId is the item's ID inserted into the format string, so ID 42 gives
                // "$PolicyList42" and each card gets its own identifier.
                frame.SetBinding(global::Xamarin.Forms.Frame.AutomationIdProperty, new global::Xamarin.Forms.Binding("ID", stringFormat: "$PolicyList{0}"));
                frame.BackgroundColor = global::Xamarin.Forms.Color.White;
                frame.HasShadow = true;
                frame.HeightRequest = 150D;
                frame.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                frame.WidthRequest = 365D;
                //CONTENT: RelativeLayout
                global::Xamarin.Forms.RelativeLayout relativeLayout = new global::Xamarin.Forms.RelativeLayout();
                relativeLayout.Margin = new global::Xamarin.Forms.Thickness(0);
                relativeLayout.Padding = new global::Xamarin.Forms.Thickness(0);
                relativeLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                relativeLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                
                global::Xamarin.Forms.Image image = new global::Xamarin.Forms.Image();
                image.Aspect = global::Xamarin.Forms.Aspect.AspectFill;
                image.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                image.InputTransparent = true;
                // At opacity 0.15 and input-transparent, the image acts as a faint backdrop that
                // never takes taps.
                image.Opacity = 0.15D;
                // Height and width track the RelativeLayout's size, so the image stretches across
                // the whole card.
                global::Xamarin.Forms.RelativeLayout.SetHeightConstraint(image, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Height));
                global::Xamarin.Forms.RelativeLayout.SetWidthConstraint(image, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Width));
                image.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("BackgroundImageSource"));
                image.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                ((ICollection<global::Xamarin.Forms.View>)relativeLayout.Children).Add(image);
                
                // Pinned at (0,0) and sized to the parent, this layer covers the image exactly; it
                // is added after the image, so it is drawn above it.
                global::Xamarin.Forms.StackLayout containerLayout = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.RelativeLayout.SetHeightConstraint(containerLayout, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Height));
                global::Xamarin.Forms.RelativeLayout.SetWidthConstraint(containerLayout, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Width));
                global::Xamarin.Forms.RelativeLayout.SetXConstraint(containerLayout, global::Xamarin.Forms.Constraint.Constant(0));
                global::Xamarin.Forms.RelativeLayout.SetYConstraint(containerLayout, global::Xamarin.Forms.Constraint.Constant(0));
                
                global::Xamarin.Forms.StackLayout stackLayout = new global::Xamarin.Forms.StackLayout();
                // The padding is 15 on the left and bottom only, which keeps the content off the
                // card's lower-left edges.
                stackLayout.Padding = new global::Xamarin.Forms.Thickness(15, 0, 0, 15);
                stackLayout.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                stackLayout.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                // If no BottomLayoutOptions resource is found, FindResource returns null and the
                // cast leaves the layout with no style.
                stackLayout.Style = (global::Xamarin.Forms.Style)FindResource("BottomLayoutOptions");
                global::Xamarin.Forms.TapGestureRecognizer tapGestureRecognizer = new global::Xamarin.Forms.TapGestureRecognizer();
                // A tap passes the item's bound Number as CommandParameter to the handler below.
                tapGestureRecognizer.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("Number"));
                tapGestureRecognizer.NumberOfTapsRequired = 1;
                // The handler is taken from root, so root must be assigned before LoadDataTemplate
                // is called.
                tapGestureRecognizer.Tapped += root.OnTapGestureRecognizerTapped;
                stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
                
                global::Xamarin.Forms.Image image1 = new global::Xamarin.Forms.Image();
                image1.HeightRequest = 30D;
                image1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                image1.InputTransparent = true;
                image1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("ProductIcon"));
                image1.WidthRequest = 30D;
                stackLayout.Children.Add(image1);
                
                global::Xamarin.Forms.StackLayout stackLayout1 = new global::Xamarin.Forms.StackLayout();
                stackLayout1.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                stackLayout1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                // The text stack is input-transparent, so it does not handle touches itself.
                stackLayout1.InputTransparent = true;
                stackLayout1.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                stackLayout1.Spacing = 0D;
                stackLayout1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                
                global::Xamarin.Forms.Label nameLabel = new global::Xamarin.Forms.Label();
                nameLabel.Style = (global::Xamarin.Forms.Style)FindResource("LabelPolicyCardNameStyle");
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Name"));
                nameLabel.Effects.Add(new global::TorleLin.UI.Effects.LabelSizeFontToFit());
                stackLayout1.Children.Add(nameLabel);
                
                global::Xamarin.Forms.Label statusLabel = new global::Xamarin.Forms.Label();
                statusLabel.Style = (global::Xamarin.Forms.Style)FindResource("LabelPolicyCardNumberStyle");
                statusLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Status"));
                // Both the status text and its colour are bound, so each item supplies its own
                // status colour.
                statusLabel.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Binding("StatusColor"));
                stackLayout1.Children.Add(statusLabel);
                
                stackLayout.Children.Add(stackLayout1);
                containerLayout.Children.Add(stackLayout);
                ((ICollection<global::Xamarin.Forms.View>)relativeLayout.Children).Add(containerLayout);
                frame.Content = relativeLayout;
                viewCell.View = frame;
                return viewCell;
            }
            
            /// <summary>
            /// Looks in parentValues VisualElements first, then the page's own Resources, then the
            /// application's, and returns the first match. A miss returns null rather than
            /// throwing, so each caller's Style cast yields null.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                            return value;
                        }
                    }
                }
                // The page's dictionary is checked before the application's, so a page-level key
                // with the same name overrides an application-wide one.
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object pageValue)) {
                    return pageValue;
                }
                global::Xamarin.Forms.Application application = global::Xamarin.Forms.Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out object applicationValue)) {
                    return applicationValue;
                }
                return null;
            }
        }
    }
}
