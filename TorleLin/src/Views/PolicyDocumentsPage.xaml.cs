/*
 * Shows a list of policy documents through a view model built from the given documents and list
 * type, opens a tapped document through that view model, and on leaving the page shows a feedback
 * popup when the app allows feedback and the view model's HasViewedDec flag is set.
 */
using System;
using System.Collections.Generic;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    public partial class PolicyDocumentsPage : ContentPage
    {
        PolicyDocumentsViewModel policyDocumentsViewModel;

        public PolicyDocumentsPage(List<DocumentInfo> documents, DocumentListType documentListType)
        {
            InitializeComponent();

            // The view model gets this page's Navigation so it can navigate itself; OnDisappearing
            // later reads its HasViewedDec flag.
            policyDocumentsViewModel = new PolicyDocumentsViewModel(Navigation, documents, documentListType) ;
            BindingContext = policyDocumentsViewModel;
        }

        private async void OnTapGestureRecognizerTapped(object sender, EventArgs eventArgs)
        {
            // Clearing the selection keeps the tapped row from staying highlighted.
            lstDocs.SelectedItem = null;

            TappedEventArgs tappedEventArgs = (TappedEventArgs)eventArgs;

            // The gesture's Parameter is turned into a string to identify the document to open.
            await policyDocumentsViewModel.ViewDocument(tappedEventArgs.Parameter.ToString());
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection alone opens nothing; documents open only through the tap handler.
            lstDocs.SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if ((Application.Current as App).AllowFeedback && policyDocumentsViewModel.HasViewedDec)
            {
                DisplayUserFeedback();
            }

        }

        private void DisplayUserFeedback()
        {
            // The feedback popup is pushed with animation and is not awaited.
            Navigation.PushPopupAsync(new Views.FeedBackPage(FeedbackJourney.DecView), true);
        }
    }
}
