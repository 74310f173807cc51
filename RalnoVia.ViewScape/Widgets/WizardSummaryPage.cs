using Microsoft.DirectX.Direct3D;

using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// A wizard page that shows a summary of the actions taken in the wizard.
	/// </summary>
	public class WizardSummaryPage : WizardPage
	{
		/// <summary>Use a text pane for the summary.</summary>
		private TextPane _textPane;

		/// <summary>Default constructor.</summary>
		public WizardSummaryPage()
		{
			_textPane = new TextPane();
			Add(_textPane);
			_textPane.Focus();
		}

		/// <summary>Generate a summary of the actions.</summary>
		public override void Activate()
		{
			// Cleared on every activation so returning to this page shows only the current
			// summary, and an empty summary leaves the pane blank.
			_textPane.Clear();
			System.Collections.ArrayList aw = WizardFrame.GenerateSummary();
			if (aw.Count == 0)
				return;

			// Null entries in the summary list are skipped rather than added.
			foreach (object o in aw)
				if (o != null)
					_textPane.AddItem(o);
		}

		/// <summary>Get a reference to the text window.</summary>
		/// <value>Read-only <see cref="TextPane"/> window.</value>
		public TextPane TextPane
		{
			get
			{
				return _textPane;
			}
		}
	}
}
