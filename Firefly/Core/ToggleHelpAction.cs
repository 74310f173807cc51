using System;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// ToggleHelpAction basically toggles whether the Firefly.UI is 
	/// showing the help screen or not.
	/// 
	/// Sample usage:
	///		<Action type="ToggleHelp" state="Down" />
	///		<Action type="ToggleHelp" state="Up" />
	/// </summary>
	public class ToggleHelpAction : Action
	{
		public ToggleHelpAction()
		{
			m_fbActivationState = FireflyButtonActivation.Down;
		}
		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			// The && short-circuits, so help is toggled only when CheckState accepts fbsIn;
			// otherwise this returns false.
			return ( CheckState(fbsIn) && FireflyMain.Instance.ToggleHelp(ipIn) );			
		}
	}
}
