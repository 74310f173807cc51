using System;
using System.Collections;

using Microsoft.DirectX.Direct3D;

using RalnoVia.Commands;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// A window that walks the user through a series of pages toward a final goal.
	/// </summary>
	/// <remarks>
	/// <para>The <c>WizardFrame</c> class provides a framework for walking a
	/// user through a series of steps toward a final goal. To do this,
	/// ViewScape allows you to specify a series of windows, called <i>pages</i>
	/// that represent steps to the goal. Pages are typically hidden until the
	/// current page is no longer relevant, at which point a user is prompted
	/// to dismiss the current page. A previous or subsequent page is then shown
	/// and the user has another opportunity to advance or go back through the
	/// set of pages.
	/// </para>
	/// <para>Wizards are created by adding pages to the <c>Pages</c>
	/// collection of the wizard frame. A page may name the page that follows
	/// it; otherwise the wizard proceeds sequentially through the pages.
	/// </para>
	/// </remarks>
	public class WizardFrame : AnimationWindow, ILoaded
	{
		/// <summary>The single "next" page command.</summary>
		public static readonly Command NavigateNextCommand = SingletonCommandManager.Instance.Register("Wizard.NavigateNext");
		/// <summary>The single "back" page command.</summary>
		public static readonly Command NavigateBackCommand = SingletonCommandManager.Instance.Register("Wizard.NavigateBack");
		/// <summary>The single "goto" page command.</summary>
		public static readonly Command NavigateToCommand = SingletonCommandManager.Instance.Register("Wizard.NavigateTo");
		/// <summary>The single "finish" page command.</summary>
		public static readonly Command FinishCommand = SingletonCommandManager.Instance.Register("Wizard.Finish");
		/// <summary>The single "cancel" page command.</summary>
		public static readonly Command CancelCommand = SingletonCommandManager.Instance.Register("Wizard.Cancel");

		#region Member variables

		/// <summary>These are the default settings.</summary>
		private TextWindow _heading;
		private string _defaultHeading;
		private TextWindow _subHeading;
		private string _defaultSubHeading;
		private Window _headingImage;
		private string _defaultHeadingImage;
		private string _defaultInputContext;

		/// <summary>A pageCollection of <c>PageInfo</c> items that describe this wizard.</summary>
		private PageInfoCollection _pages = new PageInfoCollection();
		/// <summary>A pageCollection of <c>PageInfo</c> items stacked to go back through wizard.</summary>
		private Stack _pageStack = new Stack();
		/// <summary>Start the wizard at a page.</summary>
		private string _startPage = string.Empty;
		/// <summary>Current page.</summary>
		private int _currentPage = -1;

		/// <summary>Optional back button.</summary>
		private TextButton _backButton;
		/// <summary>Optional next button.</summary>
		private TextButton _nextButton;
		/// <summary>Optional finish button.</summary>
		private TextButton _finishButton;
		/// <summary>Optional cancel button.</summary>
		private TextButton _cancelButton;
		/// <summary>A status window.</summary>
		private TextWindow _status;
		/// <summary>Format string for status window.</summary>
		private string _statusFormatString = string.Empty;
		/// <summary>Active buttons.</summary>
		private WizardButton _enabledButtons;
		/// <summary>Floating dialog to confirm canceling.</summary>
		private MenuBox _cancelConfirmDialog;

		/// <summary>The internally managed dialog Yes index.</summary>
		private int _yesIndex;
		/// <summary>The internally managed dialog No index.</summary>
		private int _noIndex;
		/// <summary>The current state of the wizard.</summary>
		private WizardState _wizardState = WizardState.Running;
		/// <summary>Is the wizard in the milidst of cancelling or finishing?.</summary>
		private bool _isClosing = false;

		/// <summary>Whether the mouse is active.</summary>
		private bool _mouseActive = false;
		/// <summary>A count of children in a modal state.</summary>
		private int _modalCount = 0;

		/// <summary>Highlights the next button when glowing.</summary>
		private AnimationWindow _sideNextButtonGlow;
		/// <summary>Highlights the back button when glowing.</summary>
		private AnimationWindow _sideBackButtonGlow;
		/// <summary>Indicates there's a next step when not glowing.</summary>
		private AnimationWindow _sideNextButton;
		/// <summary>Indicates there's a back step when not glowing.</summary>
		private AnimationWindow _sideBackButton;
		/// <summary>Animator for glow buttons.</summary>
		private Animator _glowAnimator;

		/// <summary>The X position of the pages.</summary>
		private int _pageX;
		/// <summary>The Y position of the pages.</summary>
		private int _pageY;
		/// <summary>The width of the pages.</summary>
		private int _pageWidth;
		/// <summary>The height of the pages.</summary>
		private int _pageHeight;

		/// <summary>Format string for the summary.</summary>
		private string _summaryFormat = string.Empty;
		#endregion Member variables

		#region Constructors
		/// <summary>Default constructor.</summary>
		public WizardFrame() : base()
		{
			NavigateNextCommand.Execute += new CommandExecuteHandler(OnNavigateNext);
			NavigateBackCommand.Execute += new CommandExecuteHandler(OnNavigateBack);
			NavigateToCommand.Execute += new CommandExecuteHandler(OnNavigateTo);
			FinishCommand.Execute += new CommandExecuteHandler(OnFinish);
			CancelCommand.Execute += new CommandExecuteHandler(OnCancel);

			// Create the cancel dialog.
			_cancelConfirmDialog = new MenuBox();
			_cancelConfirmDialog.AddMenuItem("Yes", out _yesIndex);
			_cancelConfirmDialog.AddMenuItem("No", out _noIndex);
			_cancelConfirmDialog.Canceled += new MenuBoxEventHandler(OnCancelConfirmDialogCanceled);
			_cancelConfirmDialog.Executed += new MenuBoxEventHandler(OnCancelConfirmDialogExecuted);
			_cancelConfirmDialog.Visible = false;
			_cancelConfirmDialog.VisibleItems = 2;
			Add(_cancelConfirmDialog);

			// These are fixed positions.
			_heading = new TextWindow();
			Add(_heading);
			_subHeading = new TextWindow();
			Add(_subHeading);
			_headingImage = new Window();
			Add(_headingImage);

			// Set up the buttons.
			_backButton = new TextButton();
			_backButton.Click += new EventHandler(OnBackClick);
			_backButton.Visible = false;
			Add(_backButton);
			_nextButton = new TextButton();
			_nextButton.Click += new EventHandler(OnNextClick);
			_nextButton.Visible = false;
			Add(_nextButton);
			_finishButton = new TextButton();
			_finishButton.Click += new EventHandler(OnFinishClick);
			_finishButton.Visible = false;
			Add(_finishButton);
			_cancelButton = new TextButton();
			_cancelButton.Click += new EventHandler(OnCancelClick);
			_cancelButton.Visible = false;
			Add(_cancelButton);

			// Add the status window so that it stays reasonably on top.
			_status = new TextWindow();
			Add(_status);

			// Add the glow animator
			_glowAnimator = new Animator(64, 255);
			_glowAnimator.Reset(DateTime.Now);
			_glowAnimator.AnimationSpan = TimeSpan.FromSeconds(2);
		}
		#endregion Constructors

		#region Properties
		/// <summary>The x-coordinate of the pages.</summary>
		/// <value>A page's x-coordinate relative to this <see cref="WizardFrame"/>.</value>
		public int PageX
		{
			get
			{
				return _pageX;
			}
			set
			{
				_pageX = value;
			}
		}

		/// <summary>The y-coordinate of the pages.</summary>
		/// <value>A page's y-coordinate relative to this <see cref="WizardFrame"/>.</value>
		public int PageY
		{
			get
			{
				return _pageY;
			}
			set
			{
				_pageY = value;
			}
		}

		/// <summary>The width of the pages.</summary>
		/// <value>A page's pixel width relative to this <see cref="WizardFrame"/>.</value>
		public int PageWidth
		{
			get
			{
				return _pageWidth;
			}
			set
			{
				_pageWidth = value;
			}
		}

		/// <summary>The height of the pages.</summary>
		/// <value>A page's pixel height relative to this <see cref="WizardFrame"/>.</value>
		public int PageHeight
		{
			get
			{
				return _pageHeight;
			}
			set
			{
				_pageHeight = value;
			}
		}

		#region Heading section
		/// <summary>
		/// The current state of the wizard window.
		/// </summary>
		/// <value>The current wizard state.</value>
		public WizardState WizardState
		{
			get
			{
				return _wizardState;
			}
		}

		/// <summary>
		/// The current wizard heading.
		/// </summary>
		/// <value>A read-only <see cref="TextWindow"/> reference.</value>
		public TextWindow Heading
		{
			get
			{
				return _heading;
			}
		}

		/// <summary>
		/// The default wizard heading text.
		/// </summary>
		/// <value>A <see cref="System.String"/> that represents the default heading.</value>
		/// <remarks>The heading text is <see langword="null"/> by default.</remarks>
		public string DefaultHeading
		{
			get
			{
				return _defaultHeading;
			}
			set
			{
				_defaultHeading = value;
			}
		}

		/// <summary>The current wizard subheading.</summary>
		/// <value>A read-only <see cref="TextWindow"/> reference.</value>
		public TextWindow SubHeading
		{
			get
			{
				return _subHeading;
			}
		}

		/// <summary>The default wizard subheading text.</summary>
		/// <value>A <see cref="System.String"/> that represents the default subheading.</value>
		/// <remarks>The subheading text is <see langword="null"/> by default.</remarks>
		public string DefaultSubHeading
		{
			get
			{
				return _defaultSubHeading;
			}
			set
			{
				_defaultSubHeading = value;
			}
		}

		/// <summary>The heading image.</summary>
		/// <value>A read-only <see cref="Window"/> reference that represents the default heading image.</value>
		public Window HeadingImage
		{
			get
			{
				return _headingImage;
			}
		}

		/// <summary>The default heading image.</summary>
		/// <value>A <see cref="System.String"/> that represents the URI assigned to the heading image.</value>
		public string DefaultHeadingImage
		{
			get
			{
				return _defaultHeadingImage;
			}
			set
			{
				_defaultHeadingImage = value;
			}
		}
		#endregion Heading section

		#region Back Section
		/// <summary>The back button.</summary>
		/// <value>A read-only reference to the <see cref="TextButton"/> assigned to handle the "back" navigation.</value>
		public TextButton BackButton
		{
			get
			{
				return _backButton;
			}
		}

		/// <summary>The text associated with the back button.</summary>
		/// <value>A <see cref="System.String"/> that represents the text displayed in the back button.</value>
		public string BackButtonText
		{
			get
			{
				return _backButton.Text;
			}
			set
			{
				_backButton.Text = value;
			}
		}
	
		/// <summary>The default input context.</summary>
		/// <value>The default input context when this window is active. The value is <see langword="null"/> by default.</value>
		public string DefaultInputContext
		{
			get
			{
				return _defaultInputContext;
			}
			set
			{
				if (_defaultInputContext == SingletonInputManager.Instance.CurrentContext)
				{
					_defaultInputContext = value;
					SingletonInputManager.Instance.CurrentContext = _defaultInputContext;
				}
				else
					_defaultInputContext = value;
			}
		}
		#endregion Back Section

		#region Next Section
		/// <summary>The next button.</summary>
		/// <value>A read-only <see cref="TextButton"/> reference that represents the button to use to forward navigation.</value>
		public TextButton NextButton
		{
			get
			{
				return _nextButton;
			}
		}

		/// <summary>The text associated with the next button.</summary>
		/// <value>A <see cref="System.String"/> that represents the text displayed in the next button.</value>
		public string NextButtonText
		{
			get
			{
				return _nextButton.Text;
			}
			set
			{
				_nextButton.Text = value;
			}
		}
		#endregion Next Section

		#region Finish Section
		/// <summary>The finish button.</summary>
		/// <value>A <see cref="TextButton"/> that represents the button to use to exiting the wizard.</value>
		public TextButton FinishButton
		{
			get
			{
				return _finishButton;
			}
		}

		/// <summary>The text associated with the finish button.</summary>
		/// <value>A <see cref="System.String"/> that represents the text displayed in the finish button.</value>
		public string FinishButtonText
		{
			get
			{
				return _finishButton.Text;
			}
			set
			{
				_finishButton.Text = value;
			}
		}
		#endregion Finish Section

		#region Cancel Section
		/// <summary>The cancel window.</summary>
		/// <value>A <see cref="TextButton"/> that represents the button to use to exiting (or cancelling) the wizard.</value>
		public TextButton CancelButton
		{
			get
			{
				return _cancelButton;
			}
		}

		/// <summary>The text associated with the cancel button.</summary>
		/// <value>A <see cref="System.String"/> that represents the text displayed in the cancel button.</value>
		public string CancelButtonText
		{
			get
			{
				return _cancelButton.Text;
			}
			set
			{
				_cancelButton.Text = value;
			}
		}
		#endregion Cancel Section

		#region Pages section.
		/// <summary>A pageCollection of <c>PageInfo</c> objects that describe the pages of the wizard.</summary>
		/// <value>A <see cref="PageInfoCollection"/></value>
		public PageInfoCollection Pages
		{
			get
			{
				return _pages;
			}
		}

		/// <summary>ID of page from where wizard starts.</summary>
		/// <value>A <see cref="System.String"/> that represents the ID of the first page in this wizard. If empty the first page in the page collection is shown.</value>
		public string StartPage
		{
			get
			{
				return _startPage;
			}
			set
			{
				_startPage = value != null ? value : string.Empty;
			}
		}

		/// <summary>The current page.</summary>
		/// <value>An <see cref="System.Int32"/> that represents the zero based index of the <see cref="PageInfo"/> in this <see cref="WizardFrame"/>. If <c>-1</c>, <see cref="CurrentPage"/> returns <see langword="null"/>.</value>
		public int CurrentPageIndex
		{
			get
			{
				return _currentPage;
			}
		}

		/// <summary>The currently selected page.</summary>
		/// <value>A <see cref="Window"/> reference. If <see langword="null"/> this wizard is not running.</value>
		public Window CurrentPage
		{
			get
			{
				if (_currentPage < 0
					||
					_currentPage >= _pages.Count
					)
					return null;
				return _pages[_currentPage].Page;
			}
		}

		/// <summary>The currently selected page.</summary>
		/// <value>A <see cref="WizardPage"/> reference.</value>
		public WizardPage CurrentWizardPage
		{
			get
			{
				return CurrentPage as WizardPage;
			}
		}
		#endregion Pages section

		#region Cancel dialog section.
		/// <summary>The MenuBox</summary>
		/// <value>A read-only <see cref="MenuBox"/> reference to the floating dialog that prompts the user when canceling.</value>
		public MenuBox CancelConfirmDialog
		{
			get
			{
				return _cancelConfirmDialog;
			}
		}
		#endregion Cancel dialog section.

		#region Closing section.
		/// <summary>Check to see if the user is trying to close the wizard.</summary>
		/// <value><c>True</c> if the wizard is in a "closing state."</value>
		public bool IsClosing
		{
			get
			{
				return _isClosing;
			}
		}
		#endregion Closing section.

		#region Status section.
		/// <summary>Format for status window.</summary>
		/// <value>A <see cref="System.String"/> that represents the status format string. Use it as a <see cref="String.Format(string, object, object)"/> string, using the current page number, starting at 1, and the total number of pages.</value>
		public string StatusFormat
		{
			get
			{
				return _statusFormatString;
			}
			set
			{
				_statusFormatString = value != null ? value : string.Empty;
			}
		}

		/// <summary>The status window for this wizard.</summary>
		/// <value>A read-only <see cref="TextWindow"/> that represents the status window for this wizard.</value>
		public TextWindow Status
		{
			get
			{
				return _status;
			}
		}
		#endregion Status section.

		#region Glow animation.
		/// <summary>The button that is highlighted when the wizard can go Next.</summary>
		/// <value>A <see cref="AnimationWindow"/> that is highlighted (generally by glowing) when the wizard can go to the next page.</value>
		public AnimationWindow SideNextButtonGlow
		{
			get
			{
				return _sideNextButtonGlow;
			}
			set
			{
				Remove(_sideNextButtonGlow);
				_sideNextButtonGlow = value;
				Add(_sideNextButtonGlow);
			}
		}

		/// <summary>This window is highlighted when the wizard can go backward.</summary>
		/// <value>A <see cref="AnimationWindow"/> that is highlighted (generally by glowing) when the wizard can go to the previously visited page.</value>
		public AnimationWindow SideBackButtonGlow
		{
			get
			{
				return _sideBackButtonGlow;
			}
			set
			{
				Remove(_sideBackButtonGlow);
				_sideBackButtonGlow = value;
				Add(_sideBackButtonGlow);
			}
		}

		/// <summary>The background image indicated forward pregression.</summary>
		/// <value>A <see cref="AnimationWindow"/> that is visible when the wizard can go to the next page.</value>
		public AnimationWindow SideNextButton
		{
			get
			{
				return _sideNextButton;
			}
			set
			{
				Remove(_sideNextButton);
				_sideNextButton = value;
				Add(_sideNextButton);
			}
		}

		/// <summary>The background image indicated backward pregression.</summary>
		/// <value>A <see cref="AnimationWindow"/> that is visible when the wizard can go to the prerviously visited page.</value>
		public AnimationWindow SideBackButton
		{
			get
			{
				return _sideBackButton;
			}
			set
			{
				Remove(_sideBackButton);
				_sideBackButton = value;
				Add(_sideBackButton);
			}
		}

		/// <summary>For use by client code.</summary>
		/// <value>A <see cref="Animator"/> that is globally managed for the wizard glow.</value>
		public Animator GlowAnimator
		{
			get
			{
				return _glowAnimator;
			}
		}

		/// <summary>The time for the glow effect.</summary>
		/// <value>An <see cref="int"/> the represents the number of ticks for the glow.</value>
		public int GlowSpan
		{
			get
			{
				return (int)_glowAnimator.AnimationSpan.Ticks;
			}
			set
			{
				_glowAnimator.AnimationSpan = TimeSpan.FromTicks(value);
			}
		}
		#endregion Glow animation.

		#region Summary section.
		/// <summary>Format for summary page.</summary>
		/// <value>A <see cref="System.String"/> that specifies a <c>format</c> string display when summarizing (completing) wizard.</value>
		public string SummaryFormat
		{
			get
			{
				return _summaryFormat;
			}
			set
			{
				_summaryFormat = value != null ? value : string.Empty;
			}
		}
		#endregion Summary section.
		#endregion Properties

		#region Methods
		#region Page navigation
		/// <summary>Goes to the next page, or picks a page from pageCollection order.</summary>
		public void NavigateNext()
		{
			if (_modalCount != 0)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}

			if ((_enabledButtons & WizardButton.Next) == 0)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}

			WizardPage wp = CurrentWizardPage as WizardPage;
			if (wp != null)
			{
				// This will cause the page to update other pages as necessary.
                if (!wp.OnNext())
					return;

				// Check for a selected page.				
				if (NavigateTo(wp.NextPage))
					return;
			}

			// Don't invoke after the last page.
			if (_currentPage < 0
				||
				_currentPage + 1 >= _pages.Count
				)
				return;

			// Check for a page information that may override
			if (NavigateTo(_pages[_currentPage].NextPage))
				return;

			// Check forward until we find a page.
			for (int i = _currentPage + 1; i < _pages.Count; i++)
			{
				if (_pages[i].CanAutoNav
					&& NavigateTo(_pages[i])
					)
					break;
			}
		}
		
		/// <summary>Goes to the page we just visited.</summary>
		public void NavigateBack()
		{
			if (_modalCount != 0)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}

			if ((_enabledButtons & WizardButton.Back) == 0)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}

			WizardPage wp = CurrentWizardPage as WizardPage;
			if (wp != null)
			{
				// This will cause the page to update other pages as necessary.
				if (!wp.OnBack())
					return;
			}

			// There's no possible back page to go to.
			if (_currentPage < 1)
				return;

			// Check for a page information that may override
			if (_currentPage >= 1
				&&
				_currentPage < _pages.Count
				&&
				NavigateTo(_pages[_currentPage].PrevPage)
				)
				return;

			// Check backward until we find a page.
			for (int i = _currentPage - 1; i >= 0; i--)
			{
				if (_pages[i].CanAutoNav
					&& NavigateTo(_pages[i])
					)
					break;
			}
		}

		/// <summary>A version of NavigateTo which takes the ID of the PageInfo object to navigate to.</summary>
		/// <param name="id">The id of the <see cref="PageInfo"/> to navigate to.</param>
		/// <returns><see langword="true"/> if we could navigate to this page.</returns>
		public bool NavigateTo(string id)
		{
			if (id == null)
				return false;

			PageInfo pi = _pages[id];
			if (pi == null)
				return false;

			return NavigateTo(pi);
		}

		/// <summary>Navigate to a specific page from within the wizard.</summary>
		/// <param name="pi">A <see cref="PageInfo"/> that represents the wizard page to navigate to.</param>
		/// <returns><see langword="true"/> if we could navigate to this page.</returns>
		public bool NavigateTo(PageInfo pi)
		{
			// Verify the page is available to us.
			if (pi == null)
				throw new ArgumentNullException("pi");
			if (!_pages.Contains(pi))
				throw new ArgumentException("pi");

			if (_modalCount != 0)
			{
				return false;
			}

			// Get the page number for this.
			int pageNum = _pages.IndexOf(pi);
			if (pageNum == _currentPage)
				return true;

			Window page = null;
			WizardPage wp = null;
			if (!pi.IsLoaded)
			{
				System.Windows.Forms.Cursor prevCursor = System.Windows.Forms.Cursor.Current;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				page = pi.LoadPage(BaseUri);
				System.Windows.Forms.Cursor.Current = prevCursor;
				if (page == null)
					return false;

				page.X = this._pageX;
				page.Y = this._pageY;
				page.Width = this._pageWidth;
				page.Height = this._pageHeight;
				page.Visible = false;
				Add(page);

				wp = page as WizardPage;
				if (wp != null)
				{
					wp.WizardFrame = this;
					wp.Load();
				}
			}
			else
			{
				page = pi.Page;
				wp = page as WizardPage;
				if (wp != null && wp.WizardFrame == null)
					wp.WizardFrame = this;
			}

			// In case the wizard page is limited.
			if (wp != null && !wp.IsAvailable)
				return false;

			// Make sure we deactivate the current.
			string currentId = string.Empty;
			Window currentWindow = null;
			if (_currentPage >= 0
				&&
				_currentPage < _pages.Count
				)
			{
				currentWindow = _pages[_currentPage].Page;
				if (currentWindow != null)
				{
					AnimationWindow cw = currentWindow as AnimationWindow;
					if (cw != null)
						cw.FadeOut(DefaultFadeInTicks);
					else
						currentWindow.Visible = false;
				}

				// If we have a wizard page, deactivate it.
				WizardPage cwp = currentWindow as WizardPage;
				if (cwp != null)
					cwp.Deactivate();

				currentId = _pages[_currentPage].Id;
			}
			
			// Set the heading appropriately
			string heading = this.DefaultHeading;
			string subHeading = this.DefaultSubHeading;
			string headingImage = this.DefaultHeadingImage;
			WizardButton enabledButtons = WizardButton.DefaultForPage;
			string inputContext = this.DefaultInputContext;

			// First check the PageInfo item
			if (pi.Heading != null)
				heading = pi.Heading;
			if (pi.SubHeading != null)
				subHeading = pi.SubHeading;
			if (pi.HeadingImage != null)
				headingImage = pi.HeadingImage;
			if (pi.EnabledButtons != WizardButton.Unknown)
				enabledButtons = pi.EnabledButtons;
			if (pi.InputContext != null)
				inputContext = pi.InputContext;

			// Check the WizardPage.
			if (wp != null)
			{
				if (wp.Heading != null)
					heading = wp.Heading;
				if (wp.SubHeading != null)
					subHeading = wp.SubHeading;
				if (wp.HeadingImage != null)
					headingImage = wp.HeadingImage;
				if (wp.EnabledButtons != WizardButton.Unknown)
					enabledButtons = wp.EnabledButtons;
				if (wp.InputContext != null)
					inputContext = wp.InputContext;
			}

			// Guess at the proper button to go to
			if (enabledButtons == WizardButton.DefaultForPage)
			{
				if (pageNum == 0
					|| pi.Id == _startPage
					)
					enabledButtons = WizardButton.Next;
				else if (pageNum == _pages.Count - 1)
					enabledButtons = WizardButton.Back | WizardButton.Finish;
				else
					enabledButtons = WizardButton.Back | WizardButton.Next;
			}

			// Now update the windows with the right title information.
			Heading.Text = heading;
			SubHeading.Text = subHeading;
			HeadingImage.Background = headingImage;
			EnabledButtons = enabledButtons;
			if (_statusFormatString != string.Empty)
			{
				try
				{
					_status.Text = string.Format(_statusFormatString, pageNum + 1, _pages.Count);
				}
				catch
				{
				}
			}

			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);

			// Also, if went forward to a page, set up the previous page so we
			// can go backwards. This will make sure the back-button works rationally.

			// But, don't modify our starting page.
			if (_currentPage < pageNum
				&& currentId != string.Empty
				)
			{
				_pages[pageNum].PrevPage = currentId;
			}

			// Next activate (show) the current page.
			if (wp != null)
				wp.Activate();

			// Set the context accordingly
			SingletonInputManager.Instance.CurrentContext = inputContext;

			// Show the new window.
			AnimationWindow aw = page as AnimationWindow;
			if (aw != null)
				aw.FadeIn(DefaultFadeInTicks);
			else
				page.Visible = true;
			page.Focus();
			_currentPage = pageNum;

			return true;
		}

		/// <summary>Invoke the wizard to finish the current conversation.</summary>
		/// <returns><see langword="true"/> if the wizard successfully commits (saves) the current session.</returns>
		public bool Finish()
		{
			ArrayList wizardPages = new ArrayList();

			// First, have each WizardPage validate the current data as the user might
			// have changed.
            foreach (PageInfo pi in _pages)
            {
                WizardPage wp = pi.Page as WizardPage;
                if (wp != null)
                {
                    // Any of the pages can cancel the whole operation.
                    if (!wp.ValidateData())
                        return false;

                    // Add it to our internal queue.
                    wizardPages.Add(wp);
                }
            }

			// Round 2: Have each WizardPage commit its data
			foreach (WizardPage wp in wizardPages)
				wp.Commit();

			SingletonConfig.Instance.Save();

			_isClosing = true;
			_wizardState = WizardState.Finished;
			if (Finished != null)
				Finished(this, EventArgs.Empty);

			return true;
		}

		/// <summary>Called when the user tries to cancel the wizard.</summary>
		public void Cancel()
		{
			_cancelConfirmDialog.SetSelectedItem(_noIndex);
			_cancelConfirmDialog.FadeIn(DefaultFadeInTicks);
			SingletonInputManager.Instance.PushContext(string.Empty);
		}
		#endregion Page navigation

		#region Summary & status
		/// <summary>Generates an "external" summary of the wizard activities.</summary>
		/// <returns><see cref="ArrayList"/> of TextPane objects for the summary window.</returns>
		public ArrayList GenerateSummary()
		{
			ArrayList aw = new ArrayList();
			foreach (PageInfo pi in _pages)
			{
				if (pi.Page is WizardPage 
					&& !((WizardPage)pi.Page).SummarizeActions(aw)
					)
					break;
			}

			aw.Insert(0, new TextPane.Break());
			TextPane.Font font = new TextPane.Font(System.Drawing.Color.BurlyWood);
			font.AddItem(_summaryFormat);
			aw.Insert(0, font);

			return aw;
		}
		#endregion Summary & status

		#region Modality
		/// <summary>Invoked by Tools pages when the system may have to change
		/// the window position to acknowledge a modal dialog.</summary>
		public void EnterModal()
		{
			_modalCount ++;
			if (_modalCount != 1)
				return;

			if (_sideBackButton != null)
				_sideBackButton.FadeOut();
			if (_sideBackButtonGlow != null)
				_sideBackButtonGlow.FadeOut();
			if (_sideNextButton != null)
				_sideNextButton.FadeOut();
			if (_sideNextButtonGlow != null)
				_sideNextButtonGlow.FadeOut();
		}

		/// <summary>Invoked when the system is leaving a modal state.</summary>
		public void LeaveModal()
		{
			_modalCount --;
			if (_modalCount != 0)
				return;

			if ((_enabledButtons & WizardButton.Back) != 0)
			{
				if (_sideBackButton != null)
					_sideBackButton.FadeIn();
				if (_sideBackButtonGlow != null)
					_sideBackButtonGlow.FadeIn();
			}
			if ((_enabledButtons & WizardButton.Next) != 0)
			{
				if (_sideNextButton != null)
					_sideNextButton.FadeIn();
				if (_sideNextButtonGlow != null)
					_sideNextButtonGlow.FadeIn();
			}
		}
		#endregion Modality

		#region Utility methods
		private void ShowWindows(bool show, params Window[] windows)
		{
			if (windows == null)
				return;

			for (int i = 0; i < windows.Length; i++)
				if (windows[i] != null)
					windows[i].Visible = show;
		}

		private void FadeWindows(bool show, params AnimationWindow[] windows)
		{
			if (windows == null)
				return;

			if (show)
			{
				for (int i = 0; i < windows.Length; i++)
					if (windows[i] != null)
						windows[i].FadeIn();
			}
			else
			{
				for (int i = 0; i < windows.Length; i++)
					if (windows[i] != null)
						windows[i].FadeOut();
			}
		}

		private static bool IsSet(WizardButton b, WizardButton t)
		{
			return ((b & t) != 0);
		}

		private static bool AreAllSet(WizardButton b, WizardButton t)
		{
			return ((b & t) == t);
		}
		#endregion Utility methods
		#endregion Methods

		#region Event overrides
		/// <summary>
		/// Check for changes to enabled buttons.
		/// </summary>
		/// <value>One or more of the <see cref="WizardButton"/> enumerations bit-wise OR'ed.</value>
		public WizardButton EnabledButtons
		{
			get
			{
				return _enabledButtons;
			}
			set
			{
				// go right to quick if they're the same
				if (_enabledButtons == value)
				return;

				_enabledButtons = value;

				// Back button
				if (IsSet(_enabledButtons, WizardButton.Back))
					ShowWindows(true, _sideBackButton, _sideBackButtonGlow);
				else
					ShowWindows(false, _sideBackButton, _sideBackButtonGlow);

				// Next button
				if (IsSet(_enabledButtons, WizardButton.Next))
					ShowWindows(true, _sideNextButton, _sideNextButtonGlow);
				else
					ShowWindows(false, _sideNextButton, _sideNextButtonGlow);

				if (!_mouseActive)
					return;

				// Back button
				if (IsSet(_enabledButtons, WizardButton.Back))
				{
					_backButton.Enabled = true;
					_backButton.Visible = true;
				}
				else
				{
					_backButton.Enabled = false;
					_backButton.Visible = false;
				}

				// Next button
				if (IsSet(_enabledButtons, WizardButton.Next))
				{
					_nextButton.Enabled = true;
					_nextButton.Visible = true;
					_finishButton.Visible = false; // Can't do both
				}
				else
				{
					_nextButton.Enabled = false;
					_nextButton.Visible = false;
				}

				// Active Finish button.
				if (IsSet(_enabledButtons, WizardButton.Finish))
				{
					_finishButton.Enabled = true;
					_finishButton.Visible = true;
					_nextButton.Visible = false; // Can't do both
				}
				else
				{
					_finishButton.Visible = false;
				}
				if (IsSet(_enabledButtons, WizardButton.DisabledFinish))
				{
					_finishButton.Enabled = false;
					_finishButton.Visible = true;
					_nextButton.Visible = false; // Can't do both
				}
			}
		}

		/// <summary>
		/// The event that gets raised when someone has finished with this wizard.
		/// </summary>
		public event EventHandler Finished;

		/// <summary>
		/// The event that gets raised when someone has cancelled this wizard.
		/// </summary>
		public event EventHandler Canceled;
		#endregion Event overrides

		#region Routed message handlers
		private void OnNavigateNext(object sender, CommandExecuteArgs args)
		{
			NavigateNext();
		}

		private void OnNavigateBack(object sender, CommandExecuteArgs args)
		{
			NavigateBack();
		}

		private void OnNavigateTo(object sender, CommandExecuteArgs args)
		{
			if (args == null)
				return;

			if (args.Data is string)
				NavigateTo((string)args.Data);
			else if (args.Data is PageInfo)
				NavigateTo((PageInfo)args.Data);
		}

		private void OnFinish(object sender, CommandExecuteArgs args)
		{
			Finish();
		}

		private void OnCancel(object sender, CommandExecuteArgs args)
		{
			Cancel();
		}

		private void OnNextClick(object sender, EventArgs e)
		{
			NavigateNext();
		}

		private void OnBackClick(object sender, EventArgs e)
		{
			NavigateBack();
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			Cancel();
		}

		private void OnFinishClick(object sender, EventArgs e)
		{
			Finish();
		}

		private void OnCancelConfirmDialogCanceled(object sender, MenuBoxEventArgs e)
		{
			_cancelConfirmDialog.FadeOut(DefaultFadeOutTicks);
			SingletonInputManager.Instance.PopContext();
		}

		private void OnCancelConfirmDialogExecuted(object sender, MenuBoxEventArgs e)
		{
			if (e.ID != _yesIndex)
			{
				_cancelConfirmDialog.FadeOut(DefaultFadeOutTicks);
				SingletonInputManager.Instance.PopContext();
				return;
			}

			_isClosing = true;
			_wizardState = WizardState.Canceled;
			if (Canceled != null)
				Canceled(this, EventArgs.Empty);
		}
		#endregion Routed message handlers

		#region ILoaded methods.
		#region Defered load routines
		/// <summary>
		/// Method to invoke to load those windows that were not immediately deserialized.
		/// </summary>
		/// <remarks>In the case of this window, despite the name, this must be called. It loads
		/// the pages, drops those that cannot be shown, and navigates to the start page
		/// or the first item in the pageCollection.</remarks>
		public void EndDeferLoad()
		{
			System.Windows.Forms.Cursor prev = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			ArrayList removeFromThisList = new ArrayList();
			Window w;
			WizardPage wp;
			foreach (PageInfo pi in _pages)
			{
				if (!pi.IsLoaded)
				{
					w = pi.LoadPage(BaseUri);
					if (w == null)
					{
						removeFromThisList.Add(pi);
						continue;
					}
					
					// Verify it can be shown.
					wp = w as WizardPage;
					if (wp != null && !wp.IsAvailable)
					{
						removeFromThisList.Add(pi);
						continue;
					}

					// It's OK, now we transport it over.
					w.X = this._pageX;
					w.Y = this._pageY;
					w.Width = this._pageWidth;
					w.Height = this._pageHeight;
					w.Visible = false;
					Add(w);
					
					if (wp != null)
					{
						wp.WizardFrame = this;
						wp.Load();
					}
				}
			}
			
			// Get rid of any pages that didn't load.
			foreach (PageInfo pi in removeFromThisList)
				_pages.Remove(pi);

			System.Windows.Forms.Cursor.Current = prev;

			if (_pages.Count > 0)
			{
				try
				{
					if (_startPage != string.Empty)
					{
						try
						{
							if (!NavigateTo(_startPage))
								NavigateTo(_pages[0]);
						}
						catch
						{
							NavigateTo(_pages[0]);
						}
					}
					else
					{
						NavigateTo(_pages[0]);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Part of the <c>ILoaded</c> interface; nothing to do here.
		/// </summary>
		public void DeferLoad()
		{
		}
		#endregion Defered load routines

		#region Frame methods
		/// <summary>
		/// Shows or hides the buttons when the mouse becomes active or inactive.
		/// </summary>
		/// <param name="msg">The SSMsgEvent to handle.</param>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			switch (msg.Message)
			{
				case SSMsg.MouseActive:
					_mouseActive = true;
					FadeWindows(true, ((_enabledButtons & WizardButton.Next) != 0) ? _nextButton : null,
						((_enabledButtons & WizardButton.Back) != 0) ? _backButton : null,
						((_enabledButtons & WizardButton.Finish) != 0) ? _finishButton : null,
						_cancelButton);
					break;
				case SSMsg.MouseInactive:
					_mouseActive = false;
					FadeWindows(false, _backButton, _nextButton, _finishButton, _cancelButton);
					break;
			}
			base.OnSSMsg(msg);
		}

		/// <summary>
		/// Customize update modal animations for the glow windows.
		/// </summary>
		/// <param name="now">The time for this <c>FrameMove</c>.</param>
		public override void FrameMove(DateTime now)
		{
			base.FrameMove(now);
			if (_modalCount != 0)
				return;

			int a = _glowAnimator.Oscillate(now);

			if (_sideNextButtonGlow != null
				&& (_enabledButtons & WizardButton.Next) != 0
				&& (a != _sideNextButtonGlow.WindowAlpha)
				)
				_sideNextButtonGlow.WindowAlpha = a;
			if (_sideBackButtonGlow != null
				&& (_enabledButtons & WizardButton.Back) != 0
				&& (a != _sideBackButtonGlow.WindowAlpha)
				)
				_sideBackButtonGlow.WindowAlpha = a;
		}
		#endregion Frame methods
		#endregion ILoaded methods.
	}
}
