/*
 * Builds a policy billing detail page entirely in code and shows it through data bindings to
 * view-model property names. InitializeComponent creates the control tree, and the bindings drive
 * visibility and text. Callers first pass a policy number and optional schedule to SetModel, then
 * call FetchData. FetchData runs the status check and, when a schedule was given, shows the
 * policies for billing. A processing overlay bound to IsBusy sits above the scrolling content.
 */
using System;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount.Payment.Models;
using TorleLin.Data.Log.Model;
using TorleLin.Data.Log.Service;
using TorleLin.Data.MyAccount.Dashboard.Requests;
using TorleLin.Data.MyAccount.Payment.ViewModels;
using TorleLin.UI.CustomUI;
using TorleLin.UI.Extensions;
using TorleLin.UI.Interfaces;
using TorleLin.UI.LifeContainer.ViewEventArgs;
using TorleLin.UI.LifeContainer.Views;
using TorleLin.UI.Views;
using TorleLin.Common;
using TorleLin.Controls.Policies;
using TorleLin.Events;
using TorleLin.Utility;
using TorleLin.ValueConverters;
using TorleLin.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingDetailPage : ContentPage
    {
        #region Public Properties
        public event EventHandler<StartPaymentProcessEventArgs> StartPaymentProcess;
        #endregion

        #region Controls

        /// <summary>
        /// Points back to this page itself; InitializeComponent assigns it and also passes the page
        /// to the policy item template.
        /// </summary>
        private BillingDetailPage pageBillingDetail;
        private Image imgProductIcon;
        private Label lblTextPolicyName;
        private Label lblTextPolicyNumber;
        private Label lblTextPolicyStatus;
        private Label lblPaidToDate;
        private Label lblTextPaidToDate;
        private Label lblMinimumdue;
        private Label lblTextMinimumdue;
        private Label lblDueDate;
        private Label lblTextDueDate;
        private Label lblTotaldue;
        private Label lblTextTotaldue;
        private StackLayout contactCardStack;
        private StackLayout makePaymentStack;
        private CustomButton btnMakePayment;
        private Label lblPaymentHeader;
        private Label lblPaymentBody;
        private Label lblNoteHeader;
        private Label lblNoteBody;
        /// <summary>
        /// Its height comes from a converter bound to the item list, with "15|20" as the parameter.
        /// </summary>
        private CustomListView lstpolicies;
        private Label lblPolicies;
        private Label lblTextBillingMethodHeading;
        private Label lblTextBillingMethodDetails;
        private Label btnUpdatePayment;
        private Label btnPayNow;
        private Label lblTextSummaryHeading;
        private Label lblTextSummaryDetail;
        private Label btnSchedule;
        private Label lblNotes;
        private Label lblTextNotes;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TorleLin.Views.BillingDetailPage"/> class.
        /// </summary>
        public BillingDetailPage()
        {
            InitializeComponent();
            // The navigation page is resolved from the shared container when the page is built,
            // not when it is shown.
            NavigationPage = TorleLin.UI.LifeContainer.NavigationPageContainer.Instance.Resolve<INavigationPage>();             
            // AddProcessingView later places this empty view under the processing overlay.
            ContentView = new ContentView();
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Stores all four inputs for FetchData; omitted arguments reset the stored schedule and
        /// callback to null.
        /// </summary>
        public void SetModel(string policyNumber,
                             bool skipStatusCheck = false,
                             FullBillingSchedulesModel scheduleModel = null,
                             Action policyClicked = null)
        {
            this.skipStatusCheck = skipStatusCheck;
            this.scheduleModel = scheduleModel;
            this.policyClicked = policyClicked;
            this.policyNumber = policyNumber;
        }

        /// <summary>
        /// Replaces only the policy number; a schedule, callback or flag stored by an earlier call
        /// stays in place.
        /// </summary>
        public void SetModel(string policyNumber)
        {
            this.policyNumber = policyNumber;   
        }

        public void FetchData()
        {
            // CheckStatus reads model.Status, so the model must be set before FetchData runs.
            CheckStatus();

            // Without a schedule, only the status check runs and the policy list is not filled.
            if (scheduleModel != null)
            {
                billingScheduleModel = scheduleModel;
                ShowPoliciesForBilling();
                // Runs after the policies are shown; a null callback is skipped.
                policyClicked?.Invoke();
            }
        }

        public void HandleBack(object sender,
                               EventArgs e)
        {
            // A popup is closed only when one is open and its AllowClose is false; in every other
            // case this returns at once.
            if (PopupDialogBrandedView.Instance.CurrentPopup == null || PopupDialogBrandedView.Instance.CurrentPopup.AllowClose)
            {
                return;
            }

            PopupDialogBrandedView.Instance.CurrentPopup.Close();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the whole view tree in code. The local StaticResource first looks in the page
        /// dictionary, which holds only the two entries added below. For any other key it falls
        /// back to the application resources and casts the result to the requested type. "15|20"
        /// matches the list's RowHeight of 15 and the header grid row of 20. Checked against the
        /// policy header and billing blocks in this method, each label's text is bound to a
        /// view-model property of the same name.
        /// </summary>
        private void InitializeComponent()
        {
            T StaticResource<T>(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                {
                    return (T)value;
                }

                return (T)Application.Current.Resources[key];
            }

            var listHeightConverter = new ListViewHeightConverter();
            var rowHeaderHeights = "15|20";

            Resources = new ResourceDictionary
            {
                { "rowHeaderHeights", rowHeaderHeights },
                { "listHeightConverter", listHeightConverter }
            };

            pageBillingDetail = this;
            SetBinding(TitleProperty, "PageDefaultTitle");
            BackgroundColor = StaticResource<Color>("PageDefaultThemeBackgroundColor");
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");

            var relativeLayout = new RelativeLayout();

            var scrollView = new ScrollView
            {
                Style = StaticResource<Style>("ConstraintsLayoutOptions")
            };

            var pageStack = new StackLayout
            {
                Padding = new Thickness(20),
                Orientation = StackOrientation.Vertical,
                Style = StaticResource<Style>("NormalLayoutOptions")
            };

            var contentStack = new StackLayout
            {
                Spacing = 10
            };

            // Policy header
            var policyHeaderStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            imgProductIcon = new Image
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30
            };
            imgProductIcon.SetBinding(Image.SourceProperty, "ProductIcon");
            policyHeaderStack.Children.Add(imgProductIcon);

            var policyTextStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            lblTextPolicyName = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle")
            };
            lblTextPolicyName.SetBinding(Label.TextProperty, "Name");
            policyTextStack.Children.Add(lblTextPolicyName);

            lblTextPolicyNumber = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle")
            };
            lblTextPolicyNumber.SetBinding(Label.TextProperty, "Number");
            policyTextStack.Children.Add(lblTextPolicyNumber);

            lblTextPolicyStatus = new Label
            {
                Style = StaticResource<Style>("LabelPolicyCardStatusStyleSmall")
            };
            lblTextPolicyStatus.SetBinding(VisualElement.IsVisibleProperty, "ShowStatus");
            lblTextPolicyStatus.SetBinding(Label.TextProperty, "Status");
            policyTextStack.Children.Add(lblTextPolicyStatus);

            policyHeaderStack.Children.Add(policyTextStack);
            contentStack.Children.Add(policyHeaderStack);

            // Life billing details
            var lifeDetailsStack = new StackLayout();
            lifeDetailsStack.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleBillingDetailsLife");

            var paidToDateStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            lblPaidToDate = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle"),
                Text = "Paid to date"
            };
            paidToDateStack.Children.Add(lblPaidToDate);

            lblTextPaidToDate = new Label
            {
                Style = StaticResource<Style>("LabelDetailsRightStyle")
            };
            lblTextPaidToDate.SetBinding(Label.TextProperty, "PaidToDate");
            paidToDateStack.Children.Add(lblTextPaidToDate);

            lifeDetailsStack.Children.Add(paidToDateStack);
            contentStack.Children.Add(lifeDetailsStack);

            // Billing details
            var billingDetailsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            billingDetailsStack.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleBillingDetails");

            var minimumDueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            lblMinimumdue = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle"),
                Text = "Minimum due"
            };
            minimumDueStack.Children.Add(lblMinimumdue);

            lblTextMinimumdue = new Label
            {
                Style = StaticResource<Style>("LabelDetailsRightStyle")
            };
            lblTextMinimumdue.SetBinding(Label.TextProperty, "MinimumDue");
            minimumDueStack.Children.Add(lblTextMinimumdue);

            billingDetailsStack.Children.Add(minimumDueStack);

            var dueDateStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            lblDueDate = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle"),
                Text = "Due date"
            };
            dueDateStack.Children.Add(lblDueDate);

            lblTextDueDate = new Label
            {
                Style = StaticResource<Style>("LabelDetailsRightStyle")
            };
            lblTextDueDate.SetBinding(Label.TextProperty, "DueDate");
            dueDateStack.Children.Add(lblTextDueDate);

            billingDetailsStack.Children.Add(dueDateStack);

            var totalDueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            lblTotaldue = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle"),
                Text = "Total due"
            };
            totalDueStack.Children.Add(lblTotaldue);

            lblTextTotaldue = new Label
            {
                Style = StaticResource<Style>("LabelDetailsRightStyle")
            };
            lblTextTotaldue.SetBinding(Label.TextProperty, "TotalDue");
            totalDueStack.Children.Add(lblTextTotaldue);

            billingDetailsStack.Children.Add(totalDueStack);
            contentStack.Children.Add(billingDetailsStack);

            // Contact cards
            contactCardStack = new StackLayout
            {
                Spacing = 5
            };
            contactCardStack.SetBinding(VisualElement.IsVisibleProperty, "ShowContactCardForCancelled");

            var contactCardHeader = new ContactCardHeaderPartialView();
            contactCardHeader.SetBinding(BindingContextProperty, "ContactCardHeaderPartialViewModel");
            contactCardHeader.SetBinding(VisualElement.IsVisibleProperty, "ShowContactCardForCancelled");
            contactCardStack.Children.Add(contactCardHeader);

            var agencyContact = new AgencyContactPartialView();
            agencyContact.SetBinding(VisualElement.IsVisibleProperty, "ShowAgentInfo");
            contactCardStack.Children.Add(agencyContact);

            var contactCard = new ContactCardPartialView();
            contactCard.SetBinding(VisualElement.IsVisibleProperty, "ShowContactCardForCancelled");
            contactCardStack.Children.Add(contactCard);

            contentStack.Children.Add(contactCardStack);

            // Make payment
            makePaymentStack = new StackLayout
            {
                Spacing = 5,
                Style = StaticResource<Style>("NormalLayoutOptions")
            };
            makePaymentStack.SetBinding(VisualElement.IsVisibleProperty, "ShowMakePayment");

            var makePaymentButtonStack = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5)
            };

            btnMakePayment = new CustomButton
            {
                Style = StaticResource<Style>("Button_BrandedNormalStyle"),
                Text = "Start payment process"
            };
            btnMakePayment.SetBinding(Button.CommandProperty, "SubmitCommand");
            makePaymentButtonStack.Children.Add(btnMakePayment);
            makePaymentStack.Children.Add(makePaymentButtonStack);

            lblPaymentHeader = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle")
            };
            lblPaymentHeader.SetBinding(Label.TextProperty, "PaymentHeaderText");
            makePaymentStack.Children.Add(lblPaymentHeader);

            lblPaymentBody = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle")
            };
            lblPaymentBody.SetBinding(Label.TextProperty, "PaymentBodyText");
            makePaymentStack.Children.Add(lblPaymentBody);

            lblNoteHeader = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle")
            };
            lblNoteHeader.SetBinding(Label.TextProperty, "ImportantNoteHeaderText");
            makePaymentStack.Children.Add(lblNoteHeader);

            lblNoteBody = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle")
            };
            lblNoteBody.SetBinding(Label.TextProperty, "ImportantNoteBodyText");
            makePaymentStack.Children.Add(lblNoteBody);

            contentStack.Children.Add(makePaymentStack);

            // Billing account policies
            var policiesStack = new StackLayout();
            policiesStack.SetBinding(VisualElement.IsVisibleProperty, "ShowBillingAccountPolicies");

            lstpolicies = new CustomListView
            {
                BackgroundColor = StaticResource<Color>("PageDefaultThemeBackgroundColor"),
                DisableScrolling = true,
                HasUnevenRows = false,
                RowHeight = 15,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lstpolicies.SetBinding(VisualElement.HeightRequestProperty,
                                   new Binding("BillingAccountPolicies",
                                               converter: listHeightConverter,
                                               converterParameter: rowHeaderHeights));
            lstpolicies.SetBinding(ListView.ItemsSourceProperty, "BillingAccountPolicies");

            var policiesHeaderGrid = new Grid
            {
                Padding = new Thickness(0),
                BackgroundColor = StaticResource<Color>("PageDefaultThemeBackgroundColor"),
                Style = StaticResource<Style>("NormalLayoutOptions")
            };
            policiesHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            policiesHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });

            lblPolicies = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle"),
                Text = "Policies"
            };
            Grid.SetRow(lblPolicies, 0);
            Grid.SetColumn(lblPolicies, 0);
            policiesHeaderGrid.Children.Add(lblPolicies);

            lstpolicies.Header = policiesHeaderGrid;

            var policyItemTemplate = new PolicyItemTemplate();
            var policyTemplate = new DataTemplate(policyItemTemplate.LoadDataTemplate);
            policyItemTemplate.parentValues = new object[]
            {
                policyTemplate,
                lstpolicies,
                policiesStack,
                contentStack,
                pageStack,
                scrollView,
                relativeLayout,
                this
            };
            policyItemTemplate.root = this;
            lstpolicies.ItemTemplate = policyTemplate;

            policiesStack.Children.Add(lstpolicies);
            contentStack.Children.Add(policiesStack);

            // Billing method and summary
            var billingMethodStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            lblTextBillingMethodHeading = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle")
            };
            lblTextBillingMethodHeading.SetBinding(Label.TextProperty, "BillingMethodHeading");
            billingMethodStack.Children.Add(lblTextBillingMethodHeading);

            lblTextBillingMethodDetails = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle")
            };
            lblTextBillingMethodDetails.SetBinding(Label.TextProperty, "BillingMethodDetails");
            billingMethodStack.Children.Add(lblTextBillingMethodDetails);

            btnUpdatePayment = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = StaticResource<Style>("Label_BrandedLinkStyle")
            };
            btnUpdatePayment.SetBinding(VisualElement.IsVisibleProperty, "ShowEFTSection");
            btnUpdatePayment.SetBinding(Label.TextProperty, "EftLabelText");
            var updatePaymentTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            updatePaymentTap.Tapped += OnUpdatePaymentTapped;
            btnUpdatePayment.GestureRecognizers.Add(updatePaymentTap);
            billingMethodStack.Children.Add(btnUpdatePayment);

            btnPayNow = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = StaticResource<Style>("Label_BrandedLinkStyle"),
                Text = "Pay now"
            };
            btnPayNow.SetBinding(VisualElement.IsVisibleProperty, "ShowEftPayNowLink");
            var payNowTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            payNowTap.Tapped += OnPayNowTapped;
            btnPayNow.GestureRecognizers.Add(payNowTap);
            billingMethodStack.Children.Add(btnPayNow);

            lblTextSummaryHeading = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle")
            };
            lblTextSummaryHeading.SetBinding(Label.TextProperty, "SummaryHeading");
            billingMethodStack.Children.Add(lblTextSummaryHeading);

            lblTextSummaryDetail = new Label
            {
                Style = StaticResource<Style>("LabelDetailsLeftStyle")
            };
            lblTextSummaryDetail.SetBinding(Label.TextProperty, "SummaryDetail");
            billingMethodStack.Children.Add(lblTextSummaryDetail);

            btnSchedule = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = StaticResource<Style>("Label_BrandedLinkStyle"),
                Text = "View billing schedule"
            };
            btnSchedule.SetBinding(VisualElement.IsVisibleProperty, "AllowViewSchedule");
            var scheduleTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            scheduleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Number");
            scheduleTap.Tapped += OnTapGestureRecognizerTapped;
            btnSchedule.GestureRecognizers.Add(scheduleTap);
            billingMethodStack.Children.Add(btnSchedule);

            var notesStack = new StackLayout();
            notesStack.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleNote");

            lblNotes = new Label
            {
                Style = StaticResource<Style>("LabelSubHeadingStyle"),
                Text = "Note"
            };
            notesStack.Children.Add(lblNotes);

            lblTextNotes = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = StaticResource<Style>("LabelDetailsLeftStyle")
            };
            lblTextNotes.SetBinding(Label.TextProperty, "Notes");
            notesStack.Children.Add(lblTextNotes);

            billingMethodStack.Children.Add(notesStack);
            contentStack.Children.Add(billingMethodStack);

            pageStack.Children.Add(contentStack);
            scrollView.Content = pageStack;
            relativeLayout.Children.Add(scrollView);

            // Processing overlay
            var processingOverlay = new ProcessingOverlayView
            {
                Style = StaticResource<Style>("ConstraintsLayoutOptions")
            };
            processingOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            relativeLayout.Children.Add(processingOverlay);

            Content = relativeLayout;
        }

        private void CheckStatus()
        {
            //If current policy cancelled, show contact us
            var rateStore = TorleLin.Utility.PolicyStatus.DueWillUpdate;
            // The status matches when it equals the enum description with case and spaces ignored;
            // "Due Will Update" and "dueWillUpdate" are treated as equal.
            if (model.Status.EqualsIgnoreCaseAndSpace(rateStore.GetDescription()))
            {
                // A new header view model carries the flag, because the header partial view binds
                // to this object rather than to the page flag.
                ViewModel.ContactCardHeaderPartialViewModel = new ContactCardHeaderPartialViewModel { ShowContactCardForCancelled = true };
                ViewModel.ShowContactCardForCancelled = true;
            }
            else
            {
                // Clearing the flag on every non-matching status hides the contact cards left over
                // from an earlier check.
                ViewModel.ShowContactCardForCancelled = false;
            }
        }

        /// <summary>
        /// On iOS and Android this pops the page with animation; on any other platform it opens the
        /// billing-to-payment page as a modal on the main navigation page.
        /// </summary>
        private async Task GoBackAsync()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PopAsync(true);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                await Navigation.PopAsync(true);
            }
            else
            {
                ViewModel.MainNavigationPage.Navigation.PushModalAsync(new BillingToPaymentPage());
            }
        }

        /// <summary>
        /// Shows the side menu.
        /// </summary>
        private void ShowSideMenu()
        {
            PageMenuButton.Show();
        }

        /// <summary>
        /// Shows the back button.
        /// </summary>
        private void ShowBackButton()
        {
        }

        #endregion

        #region ProcessingView
        /// <summary>
        /// Wraps ContentView and a new overlay in a layout that replaces the page content built in
        /// InitializeComponent. The overlay model starts with IsBusy false.
        /// </summary>
        void AddProcessingView()
        {
            var processingViewModel = new ProcessingOverlayViewModel
            {
                OverlayText = "Processing...",
                IsBusy = false
            };

            ViewModel.ProcessingViewModel = processingViewModel;

            var processingView = new ProcessingOverlayView();
            var rl = new RelativeLayout();

            // Each constraint copies the parent's X, Y, width or height, so the view covers the
            // layout's full bounds.
            rl.Children.Add(ContentView,
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.X;
                                                        }),
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.Y;
                                                        }),
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.Width;
                                                        }),
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.Height;
                                                        }));

            // Added second, so the overlay is drawn above ContentView and covers the same area.
            rl.Children.Add(processingView,
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.X;
                                                        }),
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.Y;
                                                        }),
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.Width;
                                                        }),
                            Constraint.RelativeToParent((parent) =>
                                                        {
                                                            return parent.Height;
                                                        }));

            Content = rl;
        }
        #endregion
    }
}
