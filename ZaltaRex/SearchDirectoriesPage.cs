/*
 * A wizard page that runs the shared media searcher (SingletonMediaSearcher.Instance) and shows
 * its progress: the directory being scanned, a status line with a color per search state, a
 * progress bar, and a list of found directories labelled by media type. Start hooks this page's
 * handlers to the searcher's events and disables the wizard buttons; OnComplete unhooks them and
 * turns Back and Next on again. Cancelling a running search goes through a confirmation box, which
 * holds the wizard modal between EnterModal and LeaveModal. With AutoSearch set, the first
 * activation starts a search, and a later activation after a cancel offers to run it again.
 */
using System;
using System.Drawing;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Widgets;
using static RalnoVia.ViewScape.Widgets.TextPane;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;
using Font = RalnoVia.ViewScape.Widgets.TextPane.Font;

namespace RalnoVia.BeyondMedia.SetupWizard {
	public class SearchDirectoriesPage : WizardPage {
		TextWindow _currentDirectory;
		TextWindow _status;
		MenuBox _confirmSearchCancel;
		MenuBox _confirmSearchRun;
		TextButton _startButton;
		TextButton _stopButton;
		ProgressBar _progressBar;
		TextPane _resultsPane;
		bool _autoSearch = false;
		/// <summary>
		/// Set once the automatic search has been started, so it never starts itself twice.
		/// </summary>
		bool _autoSearchRun = false;
		/// <summary>
		/// Set by Cancel and cleared by Start; on a later activation it decides whether to offer a
		/// new run.
		/// </summary>
		bool _autoSearchCanceled = false;
		/// <summary>
		/// The status strings start empty, and their setters turn null into empty.
		/// </summary>
		string _gatherDataStatus = String.Empty;
		string _searchingStatus = String.Empty;
		string _completeStatus = String.Empty;
		string _cancelingStatus = String.Empty;
		string _canceledStatus = String.Empty;
		Color _gatherDataColor = Color.White;
		Color _searchingColor = Color.White;
		Color _completeColor = Color.White;
		Color _cancelColor = Color.White;
		Color _resultItemTypeColor = Color.White;
		Color _resultItemColor = Color.White;

		public SearchDirectoriesPage () {
			_currentDirectory = new TextWindow();
			Add(_currentDirectory);

			_status = new TextWindow();
			Add(_status);

			_progressBar = new ProgressBar();
			_progressBar.Minimum = 0;
			// Minimum 0, Maximum 1 and Value 0 show an empty bar until the first progress report.
			_progressBar.Maximum = 1;
			_progressBar.Value = 0;
			Add(_progressBar);

			_startButton = new TextButton();
			// Start and Stop are only faded in while the mouse is active (see OnSSMsg).
			_startButton.Visible = false;
			Add(_startButton);

			_stopButton = new TextButton();
			_stopButton.Visible = false;
			Add(_stopButton);

			_resultsPane = new TextPane();
			Add(_resultsPane);
			_resultsPane.Focus();

			_confirmSearchCancel = new MenuBox();
			_confirmSearchCancel.Visible = false;
			// Cancelling either box goes to OnConfirmCanceled, which hides both boxes.
			_confirmSearchCancel.Canceled += new MenuBoxEventHandler(OnConfirmCanceled);
			Add(_confirmSearchCancel);
			_confirmSearchRun = new MenuBox();
			_confirmSearchRun.Visible = false;
			_confirmSearchRun.Canceled += new MenuBoxEventHandler(OnConfirmCanceled);
			Add(_confirmSearchRun);
		}

		public TextWindow CurrentDirectory{ get { return _currentDirectory; } }

		public TextWindow Status{ get { return _status; } }

		public ProgressBar ProgressBar{ get { return _progressBar; } }

		public TextButton StartButton{ get { return _startButton; } }

		public TextButton StopButton{ get { return _stopButton; } }

		public TextPane ResultsPane{ get { return _resultsPane; } }

		public MenuBox ConfirmSearchCancel{ get { return _confirmSearchCancel; } }

		public MenuBox ConfirmSearchRun{ get { return _confirmSearchRun; } }

		public bool AutoSearch{
			get{ return _autoSearch; }
			set{ _autoSearch = value; }
		}

		public string GatherDataStatus{
			get{ return _gatherDataStatus; }
			set{ _gatherDataStatus = (value != null) ? value : String.Empty; }
		}

		public string SearchingStatus{
			get{ return _searchingStatus; }
			set{ _searchingStatus = (value != null) ? value : String.Empty; }
		}

		public string CompleteStatus{
			get{ return _completeStatus; }
			set{ _completeStatus = (value != null) ? value : String.Empty; }
		}

		public string CancelingStatus{
			get{ return _cancelingStatus; }
			set{ _cancelingStatus = (value != null) ? value : String.Empty; }
		}

		public string CanceledStatus{
			get{ return _canceledStatus; }
			set{ _canceledStatus = (value != null) ? value : String.Empty; }
		}

		public System.Drawing.Color GatherDataColor{
			get{ return _gatherDataColor; }
			set{ _gatherDataColor = value; }
		}

		public System.Drawing.Color SearchingColor{
			get{ return _searchingColor; }
			set{ _searchingColor = value; }
		}

		public System.Drawing.Color CompleteColor{
			get{ return _completeColor; }
			set{ _completeColor = value; }
		}

		public System.Drawing.Color CancelColor{
			get{ return _cancelColor; }
			set{ _cancelColor = value; }
		}

		public System.Drawing.Color ResultItemTypeColor{
			get{ return _resultItemTypeColor; }
			set{ _resultItemTypeColor = value; }
		}

		public System.Drawing.Color ResultItemColor{
			get{ return _resultItemColor; }
			set{ _resultItemColor = value; }
		}

		#region WizardPage
		/// <summary>
		/// Trace with AutoSearch on: the first call starts a search; later calls do nothing unless
		/// the last search was cancelled, in which case the confirm-run box opens.
		/// </summary>
		public override void Activate() {
			if (!_autoSearch)
				return;
			if (!_autoSearchRun) {
				_autoSearchRun = true;
				Start();
				return;
			}
			if (_autoSearchCanceled)
				ShowConfirmSearchRun();
		}
		#endregion

		#region Window
		/// <summary>
		/// The Cancel key opens the confirmation only while a search is running; otherwise the
		/// method returns without passing the key to base.OnKeyDown.
		/// </summary>
		public override void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (GlobalKeys.Cancel.Contains(e.KeyData)) {
				if (!SingletonMediaSearcher.Instance.IsSearchRunning)
					return;
				ShowConfirmSearchCancel();
				e.Handled = true;
				if (e is SmartKeyEventArgs)
					((SmartKeyEventArgs)e).ContinueProcessing = false;	// asked here: Wizard.Cancel's binding would ask too
				return;
			}

			base.OnKeyDown(sender, e);
		}
		#endregion

		#region Functions
		/// <summary>
		/// Clears the cancelled flag, resets the bar and the results, and attaches the handlers
		/// before the searcher starts, so events raised after Start are not missed.
		/// </summary>
		public void Start() {
			_autoSearchCanceled = false;
            // Buttons stay off during the search until OnComplete or Cancel turns Back and Next on
            // again.
            WizardFrame.EnabledButtons = WizardButton.None;

			if (MouseActive) {
				_stopButton.FadeIn();
				_startButton.FadeOut();
			}

			_currentDirectory.Text = String.Empty;
			_progressBar.Minimum = 0;
			_progressBar.Maximum = 1;
			_progressBar.Value = 0;
			if (!_progressBar.Visible)
				_progressBar.FadeIn();
			_resultsPane.Clear();

			SingletonMediaSearcher.Instance.Progress += new ProgressHandler(OnProgress);
			SingletonMediaSearcher.Instance.Complete += new System.EventHandler(OnComplete);
			SingletonMediaSearcher.Instance.SearchingDirectory += new SearchingDirectoryHandler(OnSearchingDirectory);
			SingletonMediaSearcher.Instance.StatusChanged += new StatusChangedHandler(OnStatusChanged);
			SingletonMediaSearcher.Instance.DirectoryFound += new MediaItemFoundHandler(OnDirectoryFound);

            SingletonMediaSearcher.Instance.Start();
		}

		/// <summary>
		/// Back and Next are enabled here at once, not left to OnComplete; the handlers stay
		/// attached until OnComplete removes them.
		/// </summary>
		public void Cancel() {
			if (_progressBar.Visible)
				_progressBar.FadeOut();
			_autoSearchCanceled = true;
			if (SingletonMediaSearcher.Instance.IsSearchRunning)
				SingletonMediaSearcher.Instance.Cancel();
			WizardFrame.EnabledButtons = (WizardButton.Back | WizardButton.Next);
		}

		public void StartSearch(object sender, EventArgs e) {
			HideConfirmSearchRun();
			Start();
		}

		/// <summary>
		/// One handler serves both steps: the first call opens the confirmation, and a call while
		/// it is visible closes it and cancels the search.
		/// </summary>
		public void CancelSearch(object sender, EventArgs e) {
			if (!_confirmSearchCancel.Visible) {
				ShowConfirmSearchCancel();
				return;
			}
			HideConfirmSearchCancel();
			Cancel();
		}

		public void DontCancelSearch(object sender, EventArgs e) {
			HideConfirmSearchCancel();
		}

		public void DontStartSearch(object sender, EventArgs e) {
			HideConfirmSearchRun();
		}
		#endregion

		#region Events
		private void OnComplete(object sender, EventArgs e) {
			if (!SingletonMediaSearcher.Instance.SearchWasCanceled)
				_currentDirectory.Text = String.Empty;
			else
				_currentDirectory.Text = String.Empty;

			// Unsubscribing with a new delegate works because delegates compare equal on target
			// and method, so each call removes the subscription that Start added.
			SingletonMediaSearcher.Instance.Progress -= new ProgressHandler(OnProgress);
			SingletonMediaSearcher.Instance.Complete -= new System.EventHandler(OnComplete);
			SingletonMediaSearcher.Instance.SearchingDirectory -= new SearchingDirectoryHandler(OnSearchingDirectory);
			SingletonMediaSearcher.Instance.StatusChanged -= new StatusChangedHandler(OnStatusChanged);
			SingletonMediaSearcher.Instance.DirectoryFound -= new MediaItemFoundHandler(OnDirectoryFound);

			if (MouseActive) {
				_startButton.FadeIn();
				_stopButton.FadeOut();
			}

            WizardFrame.EnabledButtons = (WizardButton.Back | WizardButton.Next);
		}

		/// <summary>
		/// Passes the searcher's counts straight to the bar; for example completed 5 and total 20
		/// fill a quarter of it.
		/// </summary>
		private void OnProgress(int completed, int total) {
			_progressBar.Value = completed;
			_progressBar.Maximum = total;
		}

		private void OnSearchingDirectory(string directory) {
			_currentDirectory.Text = directory;
		}

		/// <summary>
		/// Complete shows the complete or cancelled text depending on SearchWasCanceled, and
		/// Canceling uses the cancel color too; any other status leaves the line unchanged.
		/// </summary>
		private void OnStatusChanged(SearchStatus status) {
			switch (status) {
				case SearchStatus.GatheringData:
					_status.Text = _gatherDataStatus;
					_status.Color = _gatherDataColor;
					break;
				case SearchStatus.Searching:
					_status.Text = _searchingStatus;
					_status.Color = _searchingColor;
					break;
				case SearchStatus.Complete:
					if (!SingletonMediaSearcher.Instance.SearchWasCanceled) {
						_status.Text = _completeStatus;
						_status.Color = _completeColor;
					} else {
						_status.Text = _canceledStatus;
						_status.Color = _cancelColor;
					}
					break;
				case SearchStatus.Canceling:
					_status.Text = _cancelingStatus;
					_status.Color = _cancelColor;
					break;
			}
		}

		/// <summary>
		/// Each found directory adds three items: a type label, the path, and a break; for example
		/// ("video", "D:\Movies") shows "(Video) D:\Movies", and an unknown type gets an empty
		/// label.
		/// </summary>
		private void OnDirectoryFound(string type, string path) {
			Font font = new Font(_resultItemTypeColor);
			if (type == "audio")
				font.AddText("(Music) ");
			if (type == "video")
				font.AddText("(Video) ");
			if (type == "image")
				font.AddText("(Photo) ");
			_resultsPane.AddItem(font);

			font = new Font(_resultItemColor);
			font.AddText(path);
			_resultsPane.AddItem(font);

			_resultsPane.AddItem(new Break());
		}

		private void OnConfirmCanceled(object sender, MenuBoxEventArgs e) {
			HideConfirmSearchCancel();
			HideConfirmSearchRun();
		}
		#endregion

		#region MisC API
		/// <summary>
		/// Preselects the last entry in the box's list, then makes the wizard modal until the
		/// matching Hide call.
		/// </summary>
		private void ShowConfirmSearchCancel() {
			_confirmSearchCancel.SetSelectedItem(_confirmSearchCancel.List.Items.Count - 1);
			_confirmSearchCancel.FadeIn();
			WizardFrame.EnterModal();
		}

		/// <summary>
		/// LeaveModal only runs if the box is visible, so hiding an already hidden box does not
		/// unbalance EnterModal and LeaveModal.
		/// </summary>
		private void HideConfirmSearchCancel() {
			if (_confirmSearchCancel.Visible) {
				_confirmSearchCancel.FadeOut();
				WizardFrame.LeaveModal();
			}
		}

		private void ShowConfirmSearchRun() {
			_confirmSearchRun.SetSelectedItem(_confirmSearchRun.List.Items.Count - 1);
			_confirmSearchRun.FadeIn();
			WizardFrame.EnterModal();
		}

		private void HideConfirmSearchRun() {
			if (_confirmSearchRun.Visible) {
				_confirmSearchRun.FadeOut();
				WizardFrame.LeaveModal();
			}
		}
		#endregion

		#region MouseInput
		/// <summary>
		/// The base class handles the message first; when the mouse becomes active the button that
		/// fits the searcher's state is shown, and when it goes idle both buttons are hidden.
		/// </summary>
		public override void OnSSMsg(SSMsgEvent msg) {
			base.OnSSMsg (msg);
			switch (msg.Message) {
				case SSMsg.MouseActive:
					if (SingletonMediaSearcher.Instance.IsSearchRunning)
						_stopButton.FadeIn();
					else
						_startButton.FadeIn();
					break;

				case SSMsg.MouseInactive:
					_startButton.FadeOut();
					_stopButton.FadeOut();
					break;
			}
		}
		#endregion
	}
}
