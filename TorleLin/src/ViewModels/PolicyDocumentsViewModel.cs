/*
 * Backs a document list page: it holds the documents to show, keeps them in the order the user
 * picks, and opens one on request. The list lives in one field that both the lstDocs property and
 * the sort code replace, and each replacement is announced so the bound view redraws. Opening a
 * document first loads it through the document service. Only when that load succeeds is the file
 * name passed to the platform file opener, after which a name check may set HasViewedDec.
 */
namespace TorleLin.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;

	using TorleLin.Contracts.MyAccount;
	using TorleLin.UI;

	using TorleLin.Helpers;
	using TorleLin.Models;
	using TorleLin.Views;

	using Xamarin.Forms;

	public class PolicyDocumentsViewModel : BaseViewModel
	{
		/// <summary>
		/// Set once a document whose name contains "declaration" or "annual", in any case, has been
		/// opened; nothing here clears it.
		/// </summary>
		public bool HasViewedDec;

		private int _sortListSelection;

		private readonly IDocumentService _documentService;

		private List<DocumentInfo> _listDocuments = new List<DocumentInfo>();

		/// <summary>
		/// The given list becomes the current list and is then sorted newest first, so the page
		/// opens in the same order as sort choice 0.
		/// </summary>
		public PolicyDocumentsViewModel(INavigation navigation, List<DocumentInfo> documents, DocumentListType documentListType) : base(navigation)
		{
			_documentService = new DocumentService(AccountProvider);
			lstDocs = documents;

			PageDefaultTitle = "Documents".ToUpper();
			DisclaimerText = "If there are any inconsistencies between the online documents and the documents mailed to you, the documents mailed to you shall control.";
			SetDefaultSortList();
		}

		public void SetDefaultSortList() 
		{
			_listDocuments = _listDocuments.OrderByDescending(x => x.CreateDate).ToList();
			lstDocs = _listDocuments;
			OnPropertyChanged(nameof(lstDocs));
		}

		/// <summary>
		/// The busy flag is raised for the whole load-and-open and dropped in finally, even when
		/// loading or opening throws. A non-success load result reports a page error with no
		/// message, while an exception reports the view-failure message.
		/// </summary>
		public async Task ViewDocument(string docId)
		{
			IsBusy = true;
			try
			{
				var result = await _documentService.LoadDocumentToDevice(docId);

				if (result != LoadDocumentToDeviceResult.Success)
				{
					HandlePageError(null);
				}

				if (result == LoadDocumentToDeviceResult.Success)
				{
					await DependencyService.Get<IFileOperations>().OpenFile(_documentService.GetFileName(docId));		
					HandleFeedbackForDecView(docId);
				}
			}
			catch (Exception ex)
			{
				HandlePageError(AppMessages.ViewDocumentFailure, ex);
			}
			finally 
			{
				IsBusy = false;
			}
		}

		void HandleFeedbackForDecView(string docId) 
		{
			// get the document object to check if this is a dec page
			var doc = _listDocuments.FirstOrDefault(x => x.Key.ToString() == docId);

			// Lower-casing makes the match case-insensitive, so "Annual Statement" becomes "annual
			// statement" and matches.
			if (doc.Name.ToLower().Contains("declaration") || doc.Name.ToLower().Contains("annual"))
			{
				HasViewedDec = true;
			}
		}

		public List<DocumentInfo> lstDocs 
		{
			get { return _listDocuments; }
			set { 
				if (_listDocuments != value) 
				{
					_listDocuments = value;
					OnPropertyChanged(nameof(lstDocs));
				}
			}
		}

		private string _disclaimerText;
		public string DisclaimerText 
		{
			get => _disclaimerText;
            set {
                if (string.Equals(_disclaimerText, value, StringComparison.Ordinal))
                    return;
				
                _disclaimerText = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// 0 sorts newest first, 1 sorts by name A-Z and 2 sorts by name Z-A; any other value only
		/// stores the selection and leaves the order as it was.
		/// </summary>
		public int SortListSelection
		{
			get => _sortListSelection;
			set
			{
				if (_sortListSelection != value)
				{
					_sortListSelection = value;
					OnPropertyChanged(nameof(SortListSelection));

					// handle updating list depending on sort selected
					if (SortListSelection == 0) 
					{
						// sort by most recent
						lstDocs = _listDocuments.OrderByDescending(x => x.CreateDate).ToList();
						lstDocs = _listDocuments;
						OnPropertyChanged(nameof(lstDocs));
					}
					else if (SortListSelection == 1) 
					{	
						// sort by A-Z
						_listDocuments = _listDocuments.OrderBy(x => x.Name).ToList();
						// The field was already replaced on the line above, so this assignment
						// sees no change and raises nothing; the explicit notification below is
						// what refreshes the view.
						lstDocs = _listDocuments;
						OnPropertyChanged(nameof(lstDocs));
					}
					else if (SortListSelection == 2) 
					{	
						// sort by Z-A
						lstDocs = _listDocuments.OrderByDescending(x => x.Name).ToList();
						lstDocs = _listDocuments;
						OnPropertyChanged(nameof(lstDocs));
					}
				}
			}
		}
	}
}
