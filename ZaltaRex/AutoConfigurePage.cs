namespace RalnoVia.BeyondMedia.SetupWizard
{
	using System.Drawing;
	using System.Windows.Forms;

	using RalnoVia.ViewScape.Input;
	using RalnoVia.ViewScape.Services;
	using RalnoVia.ViewScape.Widgets;
	using ProgressBar = RalnoVia.ViewScape.Widgets.ProgressBar;

	/// <summary>
	/// Step 4 of the OBRALIX Setup Wizard.
	/// </summary>
	public class AutoConfigurePage : WizardPage
	{
		#region Member Fields
		private bool _autoConfigRun = false;
		private Color _defaultTextColor;
		private Color _startedTextColor;
		private Color _completedTextColor;
		private Color _canceledTextColor;

		private string _defaultStatusImage = string.Empty;
		private string _startedStatusImage = string.Empty;
		private string _completedStatusImage = string.Empty;
		private string _canceledStatusImage = string.Empty;

		private AnimationWindow _directoriesIndicator;
		private TextWindow _directoriesText;
		private AnimationWindow _associationsIndicator;
		private TextWindow _associationsText;
		private AnimationWindow _skinIndicator;
		private TextWindow _skinText;
		private AnimationWindow _fireflyIndicator;
		private TextWindow _fireflyText;
		private AnimationWindow _completeIndicator;

		private System.Windows.Forms.Timer _delayTimer = new System.Windows.Forms.Timer();

		private AutoConfigPhase _currentPhase = AutoConfigPhase.None;

		private AnimationWindow _searchStatusWindow;
		private TextWindow _currentDirectory;
		private ProgressBar _progressBar;

		private MenuBox _confirmAutoConfigCancel;
		private MenuBox _confirmAutoConfigRun;

		private string _gatherDataStatus = string.Empty;
		private string _searchingStatus = string.Empty;
		private string _completeStatus = string.Empty;
		private string _cancelingStatus = string.Empty;
		private string _canceledStatus = string.Empty;

		private bool _autoConfigCanceled = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public AutoConfigurePage()
		{
			//Create and configure widgets.
			_directoriesIndicator = new AnimationWindow();
			Add(_directoriesIndicator);
			_directoriesText = new TextWindow();
			Add(_directoriesText);
			
			_associationsIndicator = new AnimationWindow();
			Add(_associationsIndicator);
			_associationsText = new TextWindow();
			Add(_associationsText);
			
			_skinIndicator = new AnimationWindow();
			Add(_skinIndicator);
			_skinText = new TextWindow();
			Add(_skinText);

			_fireflyIndicator = new AnimationWindow();
			Add(_fireflyIndicator);
			_fireflyText = new TextWindow();
			Add(_fireflyText);
			if(!ConfigureFireflyPage.IsFireflyInstalled())
			{
				_fireflyIndicator.Visible = false;
				_fireflyText.Visible = false;
			}
			
			_completeIndicator = new AnimationWindow();
			_completeIndicator.Visible = false;
			Add(_completeIndicator);
			
			_searchStatusWindow = new AnimationWindow();
			_searchStatusWindow.Visible = false;
			Add(_searchStatusWindow);

			_currentDirectory = new TextWindow();
			_searchStatusWindow.Add(_currentDirectory);

			_progressBar = new ProgressBar();
			_progressBar.Minimum = 0;
			_progressBar.Maximum = 1;
			_progressBar.Value   = 0;
			_searchStatusWindow.Add(_progressBar);

			_confirmAutoConfigCancel = new MenuBox();
			_confirmAutoConfigCancel.Visible = false;
			_confirmAutoConfigCancel.Canceled += new MenuBoxEventHandler(OnConfirmCanceled);
			Add(_confirmAutoConfigCancel);

			_confirmAutoConfigRun = new MenuBox();
			_confirmAutoConfigRun.Visible = false;
			_confirmAutoConfigRun.Canceled += new MenuBoxEventHandler(OnConfirmCanceled);
			Add(_confirmAutoConfigRun);
			
			//Initialize the delay timer.
			_delayTimer.Interval = 750;
			_delayTimer.Tick += new System.EventHandler(OnDelayTimerTick);
		}

		/// <summary>
		/// Hides the confirm box and starts the auto configuration phases.
		/// </summary>
		public void StartAutoConfig(object sender, System.EventArgs e)
		{
			HideConfirmAutoConfigRun();
			StartAll();
		}

		/// <summary>
		/// Hides the confirm box that asks you if you want to start the auto
		/// configuration phases.
		/// </summary>
		public void DontStartAutoConfig(object sender, System.EventArgs e)
		{
			HideConfirmAutoConfigRun();
		}

		/// <summary>
		/// Shows the confirm box that asks if you want to cancel and leave
		/// the wizard.
		/// </summary>
		public void CancelAutoConfig(object sender, System.EventArgs e)
		{
			//If you are not still in the Searching phase, do not do anything here.
			if ( !SingletonMediaSearcher.Instance.IsSearchRunning )
			{
				return;
			}
			if(!_confirmAutoConfigCancel.Visible)
			{
				ShowConfirmAutoConfigCancel();
			}
			else//This means you are asking if you want to cancel.
			{
				HideConfirmAutoConfigCancel();
				CancelAll();
			}
		}

		/// <summary>
		/// Hides the confirm box that asks if you want to cancel the import wizard.
		/// </summary>
		public void DontCancelAutoConfig(object sender, System.EventArgs e)
		{
			HideConfirmAutoConfigCancel();
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the default text color.
		/// </summary>
		public Color DefaultTextColor
		{
			get { return _defaultTextColor; }
			set { _defaultTextColor = value; }
		}

		/// <summary>
		/// Gets or sets the text color of the indicator is started.
		/// </summary>
		public Color StartedTextColor
		{
			get { return _startedTextColor; }
			set { _startedTextColor = value; }
		}

		/// <summary>
		/// Gets or sets the text color of the indicator is completed.
		/// </summary>
		public Color CompletedTextColor
		{
			get { return _completedTextColor; }
			set { _completedTextColor = value; }
		}

		/// <summary>
		/// Gets or sets the text color of the indicator is canceled.
		/// </summary>
		public Color CanceledTextColor
		{
			get { return _canceledTextColor; }
			set { _canceledTextColor = value; }
		}

		/// <summary>
		/// Gets or sets the background image for the default status.
		/// </summary>
		public string DefaultStatusImage
		{
			get { return _defaultStatusImage; }
			set { _defaultStatusImage = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// Gets or sets the background image for the started status.
		/// </summary>
		public string StartedStatusImage
		{
			get { return _startedStatusImage; }
			set { _startedStatusImage = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// Gets or sets the background image for the completed status.
		/// </summary>
		public string CompletedStatusImage
		{
			get { return _completedStatusImage; }
			set { _completedStatusImage = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// Gets or sets the background image for the canceled status.
		/// </summary>
		public string CanceledStatusImage
		{
			get { return _canceledStatusImage; }
			set { _canceledStatusImage = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// DirectoriesIndicator
		/// </summary>
		public AnimationWindow DirectoriesIndicator
		{
			get { return _directoriesIndicator; }
		}

		/// <summary>
		/// DirectoriesText
		/// </summary>
		public TextWindow DirectoriesText
		{
			get { return _directoriesText; }
		}

		/// <summary>
		/// AssociationsIndicator
		/// </summary>
		public AnimationWindow AssociationsIndicator
		{
			get { return _associationsIndicator; }
		}

		/// <summary>
		/// AssociationsText
		/// </summary>
		public TextWindow AssociationsText
		{
			get { return _associationsText; }
		}

		/// <summary>
		/// SkinIndicator.
		/// </summary>
		public AnimationWindow SkinIndicator
		{
			get { return _skinIndicator; }
		}

		/// <summary>
		/// Property SkinText.
		/// </summary>
		public TextWindow SkinText
		{	
			get { return _skinText; }
		}

		/// <summary>
		/// FireflyIndicator.
		/// </summary>
		public AnimationWindow FireflyIndicator
		{
			get { return _fireflyIndicator; }
		}

		/// <summary>
		/// Property FireflyText.
		/// </summary>
		public TextWindow FireflyText
		{	
			get { return _fireflyText; }
		}

		/// <summary>
		/// CompleteIndicator.
		/// </summary>
		public AnimationWindow CompleteIndicator
		{
			get { return _completeIndicator; }
		}

		/// <summary>
		/// CurrentDirectory
		/// </summary>
		public TextWindow CurrentDirectory
		{
			get { return _currentDirectory; }
		}

		/// <summary>
		/// SearchStatusWindow
		/// </summary>
		public AnimationWindow SearchStatusWindow
		{
			get { return _searchStatusWindow; }
		}

		/// <summary>
		/// ConfirmAutoConfigCancel
		/// This property gets the MenuBox at the bottom of the page that states
		/// you're going to cancel the wizard, for the setup portion, not the startup
		/// portion.
		/// </summary>
		public MenuBox ConfirmAutoConfigCancel
		{
			get { return _confirmAutoConfigCancel; }
		}

		/// <summary>
		/// ConfirmAutoConfigRun
		/// This is the mini menu that asks you if you want to run the steps to 
		/// automatically configure OBRALIX.
		/// </summary>
		public MenuBox ConfirmAutoConfigRun
		{
			get { return _confirmAutoConfigRun; }
		}

		/// <summary>
		/// ProgressBar
		/// </summary>
		public ProgressBar ProgressBar
		{
			get { return _progressBar; }
		}

		/// <summary>
		/// GatherDataMessage
		/// </summary>
		public string GatherDataStatus
		{
			get { return _gatherDataStatus; }
			set { _gatherDataStatus = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// SearchingMessage
		/// </summary>
		public string SearchingStatus
		{
			get { return _searchingStatus; }
			set { _searchingStatus = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// SearchCompleteMessage
		/// </summary>
		public string CompleteStatus
		{
			get { return _completeStatus; }
			set { _completeStatus = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// CancelingMessage
		/// </summary>
		public string CancelingStatus
		{
			get { return _cancelingStatus; }
			set { _cancelingStatus = (value == null) ? string.Empty : value; }

		}

		/// <summary>
		/// CanceledMessage
		/// </summary>
		public string CanceledStatus
		{
			get { return _canceledStatus; }
			set { _canceledStatus = (value == null) ? string.Empty : value; }
		}
		#endregion

		#region Wizard Methods
		/// <summary>
		/// Called when the page is loaded.
		/// </summary>
		public override void Load()
		{
			//Reset the indicators.
			UpdateIndicators(_directoriesIndicator,   _directoriesText,   CompletionStatus.NotStarted);
			UpdateIndicators(_associationsIndicator,  _associationsText,  CompletionStatus.NotStarted);
			UpdateIndicators(_skinIndicator,          _skinText,          CompletionStatus.NotStarted);
			UpdateIndicators(_fireflyIndicator,       _fireflyText,       CompletionStatus.NotStarted);
		}

		/// <summary>
		/// Called when the page is activated.
		/// </summary>
		public override void Activate()
		{
			if(!_autoConfigRun)
			{
				_autoConfigRun = true;
				StartAll();
			}
			else
			{
				//Don't kick us right back into the search if we're leaving.
				//Instead, present a dialog asking if you want to start
				//again.
				if(_autoConfigCanceled)
				{
					ShowConfirmAutoConfigRun();
				}
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Called when a key is pressed.
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			if(GlobalKeys.Cancel.Contains(e.KeyData))
			{
				CancelAutoConfig(this, System.EventArgs.Empty);
				e.Handled = true;
				if (e is SmartKeyEventArgs)
					((SmartKeyEventArgs)e).ContinueProcessing = false;	// asked here: Wizard.Cancel's binding would ask too
				return;
			}

			base.OnKeyDown(sender, e);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Initializes the search status window.
		/// </summary>
		private void StartAll()
		{
			//Reset cancel stuff.
			_autoConfigCanceled = false;

			//Disable the buttons.
			WizardFrame.EnabledButtons = WizardButton.None;

			//Fade out.
			_completeIndicator.FadeOut();

			//Reset the indicators.
			UpdateIndicators(_directoriesIndicator,   _directoriesText,   CompletionStatus.NotStarted);
			UpdateIndicators(_associationsIndicator,  _associationsText,  CompletionStatus.NotStarted);
			UpdateIndicators(_skinIndicator,          _skinText,          CompletionStatus.NotStarted);
			UpdateIndicators(_fireflyIndicator,       _fireflyText,       CompletionStatus.NotStarted);

			SingletonMediaSearcher.Instance.Progress += new ProgressHandler(OnSearchProgress);
			SingletonMediaSearcher.Instance.Complete += new System.EventHandler(OnSearchComplete);
			SingletonMediaSearcher.Instance.SearchingDirectory 
				+= new SearchingDirectoryHandler(OnSearchDirectory);

			StartPhase(AutoConfigPhase.Directories);
		}

		/// <summary>
		/// Finishes the search status window.
		/// </summary>
		private void CompleteAll()
		{
			//Start fade in of complete indicator.
			_completeIndicator.FadeIn();

			//Enable the buttons.
			WizardFrame.EnabledButtons = WizardButton.Finish;
		}

		/// <summary>
		/// Cancels the search and marks all phases as canceled.
		/// </summary>
		private void CancelAll()
		{
			if(_autoConfigCanceled)
				return;
			_autoConfigCanceled = true;
			if(SingletonMediaSearcher.Instance.IsSearchRunning)
				SingletonMediaSearcher.Instance.Cancel();

			_delayTimer.Enabled = false;
			
			if(_searchStatusWindow.Visible)
			{
				_searchStatusWindow.FadeOut();
			}

			//Mark all the indicators as canceled.
			UpdateIndicators(_directoriesIndicator,   _directoriesText,   CompletionStatus.Canceled);
			UpdateIndicators(_associationsIndicator,  _associationsText,  CompletionStatus.Canceled);
			UpdateIndicators(_skinIndicator,          _skinText,          CompletionStatus.Canceled);
			UpdateIndicators(_fireflyIndicator,       _fireflyText,       CompletionStatus.Canceled);

			//Enable the buttons.
			WizardFrame.EnabledButtons = WizardButton.Finish;
		}

		/// <summary>
		/// Updates the indicators and texts that show what the status is for
		/// a section.
		/// </summary>
		private void UpdateIndicators(AnimationWindow indicator, TextWindow text, CompletionStatus status)
		{
			switch(status)
			{
				case CompletionStatus.NotStarted:
					indicator.Background = _defaultStatusImage;
					text.Color = _defaultTextColor;
					break;
				case CompletionStatus.Started:
					indicator.Background = _startedStatusImage;
					text.Color = _startedTextColor;
					break;
				case CompletionStatus.Completed:
					indicator.Background = _completedStatusImage;
					text.Color = _completedTextColor;
					break;
				case CompletionStatus.Canceled:
					indicator.Background = _canceledStatusImage;
					text.Color = _canceledTextColor;
					break;
			}
		}

		/// <summary>
		/// Starts an auto config phase.
		/// </summary>
		private void StartPhase(AutoConfigPhase phase)
		{
			_currentPhase = phase;
			switch (phase)
			{
				case AutoConfigPhase.Directories:
					UpdateIndicators(_directoriesIndicator,  _directoriesText,   CompletionStatus.Started);
					StartDirectories();
					break;
				case AutoConfigPhase.Associations:
					UpdateIndicators(_associationsIndicator, _associationsText,  CompletionStatus.Started);
					StartAssociations();
					break;
				case AutoConfigPhase.Skin:
					UpdateIndicators(_skinIndicator,         _skinText,          CompletionStatus.Started);
					StartSkin();
					break;
				case AutoConfigPhase.Firefly:
					UpdateIndicators(_fireflyIndicator,      _fireflyText,       CompletionStatus.Started);
					StartFirefly();
					break;
			}
		}

		/// <summary>
		/// Completes an auto config phase.
		/// </summary>
		private void CompletePhase(AutoConfigPhase phase)
		{
			if(_autoConfigCanceled)
			{
				CancelAll();
				return;
			}

			switch(phase)
			{
				case AutoConfigPhase.Directories:
					CompleteDirectories();
					UpdateIndicators(_directoriesIndicator,   _directoriesText,   CompletionStatus.Completed);
					StartPhase(AutoConfigPhase.Associations);
					break;
				case AutoConfigPhase.Associations:
					CompleteAssociations();
					UpdateIndicators(_associationsIndicator,  _associationsText,  CompletionStatus.Completed);
					StartPhase(AutoConfigPhase.Skin);
					break;
				case AutoConfigPhase.Skin:
					CompleteSkin();
					UpdateIndicators(_skinIndicator,          _skinText,          CompletionStatus.Completed);
					if(ConfigureFireflyPage.IsFireflyInstalled())
					{
						StartPhase(AutoConfigPhase.Firefly);
					}
					else
					{
						CompleteAll();
					}
					break;
				case AutoConfigPhase.Firefly:
					CompleteFirefly();
					UpdateIndicators(_fireflyIndicator,       _fireflyText,       CompletionStatus.Completed);
					CompleteAll();
					break;
			}
		}

		private void StartDirectories()
		{
			if ( !SingletonMediaSearcher.Instance.SeachHasCompleted )
			{
				//Reset the progress bar.
				_progressBar.Minimum = 0;
				_progressBar.Maximum = 1;
				_progressBar.Value	= 0;

				//Show the search status.
				_searchStatusWindow.FadeIn();

				//Start the search.
				SingletonMediaSearcher.Instance.Start();
			}
			else
			{
				_delayTimer.Enabled = true;
			}
			
		}

		private void CompleteDirectories()
		{
			//Hide the search status.
			_searchStatusWindow.FadeOut();

			//Disconnect signal handlers.
			SingletonMediaSearcher.Instance.Progress -= new ProgressHandler(OnSearchProgress);
			SingletonMediaSearcher.Instance.Complete -= new System.EventHandler(OnSearchComplete);
			SingletonMediaSearcher.Instance.SearchingDirectory 
				-= new SearchingDirectoryHandler(OnSearchDirectory);
			_delayTimer.Enabled = false;
		}

		private void StartAssociations()
		{
			_delayTimer.Enabled = true;
		}

		private void CompleteAssociations()
		{
			_delayTimer.Enabled = false;
		}

		private void StartSkin()
		{
			_delayTimer.Enabled = true;
		}

		private void CompleteSkin()
		{
			_delayTimer.Enabled = false;
		}

		private void StartFirefly()
		{
			_delayTimer.Enabled = true;
		}

		private void CompleteFirefly()
		{
			_delayTimer.Enabled = false;
		}
		#endregion

		#region Event Handlers
		private void OnDelayTimerTick(object sender, System.EventArgs e)
		{
			CompletePhase(_currentPhase);
		}

		private void OnSearchComplete(object sender, System.EventArgs e)
		{
			CompletePhase(AutoConfigPhase.Directories);
		}

		private void OnSearchProgress(int completed, int total)
		{
			_progressBar.Value   = completed;
			_progressBar.Maximum = total;
		}

		private void OnSearchDirectory(string directory)
		{
			_currentDirectory.Text = directory;
		}

		private void OnConfirmCanceled(object sender, MenuBoxEventArgs e)
		{
			if(_confirmAutoConfigCancel.Visible)
			{
				HideConfirmAutoConfigCancel();
			}

			if(_confirmAutoConfigRun.Visible)
			{
				HideConfirmAutoConfigRun();
			}
		}
		#endregion

		/// <summary>
		/// ShowConfirmAutoConfigCancel
		/// This method puts State 2 of the bottom box into effect and starts it
		/// fading in.
		/// </summary>
		private void ShowConfirmAutoConfigCancel()
		{
			_confirmAutoConfigCancel.SetSelectedItem(_confirmAutoConfigCancel.List.Items.Count - 1);
			_confirmAutoConfigCancel.FadeIn();
			WizardFrame.EnterModal();
		}

		/// <summary>
		/// HideConfirmAutoConfigCancel
		/// This method makes the bottom box fade out, back to its first state.
		/// </summary>
		private void HideConfirmAutoConfigCancel()
		{
			_confirmAutoConfigCancel.FadeOut();
			WizardFrame.LeaveModal();
		}

		/// <summary>
		/// ShowConfirmAutoConfigRun
		/// This method puts State 3 of the bottom box into effect and starts it
		/// fading in.
		/// </summary>
		private void ShowConfirmAutoConfigRun()
		{
			_confirmAutoConfigRun.SetSelectedItem(_confirmAutoConfigRun.List.Items.Count - 1);
			_confirmAutoConfigRun.FadeIn();
			WizardFrame.EnterModal();
		}

		/// <summary>
		/// HideConfirmAutoConfigRun
		/// This method makes the bottom box fade out, back to its first state.
		/// </summary>
		private void HideConfirmAutoConfigRun()
		{
			_confirmAutoConfigRun.FadeOut();
			WizardFrame.LeaveModal();
		}

		#region CompletionStatus Enumeration
		private enum CompletionStatus {
			NotStarted = 0,
			Started    = 1,
			Completed  = 2,
			Canceled   = 3
		}
		#endregion

		#region AutoConfigPhase Enumeration
		private enum AutoConfigPhase
		{
			None        = 0,
			Directories = 1,
			Associations= 2,
			Skin        = 3,
			Firefly     = 4,
			Done        = 5
		}
		#endregion
	}
}
