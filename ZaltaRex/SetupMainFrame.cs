#region

using System;
using System.Windows.Forms;
using RalnoVia.Commands;
using RalnoVia.Serialization;
using RalnoVia.Util;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

#endregion

namespace RalnoVia.BeyondMedia.SetupWizard
{
	#region enum DirectoryBrowserAction

	/// <summary>
	///		Actions that are available in the SetupWizard's directory browser.
	/// </summary>
	public enum DirectoryBrowserAction
	{
		/// <summary>
		///	No action (okay to cancel without changes)
		/// </summary>
		None,
		/// <summary>
		///	Look at all title source definitions
		/// </summary>
		View,
		/// <summary>
		///	Browse and store for a new folder
		/// </summary>
		Add,
		/// <summary>
		///	Remove the selected title source
		/// </summary>
		Remove,
		/// <summary>
		///	Move on to the next screen
		/// </summary>
		Done
	}

	#endregion

	/// <summary>
	/// Main frame that hosts the setup wizard.
	/// </summary>
	public class SetupMainFrame : MainFrame
	{
        private WizardFrame _wizardFrame;

        #region Constructors/Destructors

		public SetupMainFrame(AppForm parentForm, string skinFile) : base(parentForm)
		{
            // The wizard frame is created and added before the skin file is parsed, so it is
            // already a child of this frame when the skin loads.
            _wizardFrame = new WizardFrame();
            // Cancel and finish share one handler, so leaving the wizard either way exits the
            // whole application.
            _wizardFrame.Canceled += OnWizardFinished;
            _wizardFrame.Finished += OnWizardFinished;
            Add(_wizardFrame);

			// Give the wizard frame focus
            _wizardFrame.Focus();

			// Load the skin file
			Parser.LoadFile(skinFile, this);
		}

        private void OnWizardFinished(object sender, EventArgs e)
        {
            StandardCommands.Application.Exit.Fire();
        }
		#endregion

		#region cs Properties

		public MediaSearcher MediaSearcher
		{
			// Returns the shared singleton, so every caller gets the same searcher.
			get { return SingletonMediaSearcher.Instance; }
		}

        public WizardFrame WizardFrame
        {
            get { return _wizardFrame; }
        }
		#endregion
	}
}
