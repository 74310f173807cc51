using System;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// ToggleFireflyAction basically toggles whether the Firefly.UI is showing or not.
	/// 
	/// Sample usage:
	///		<Action type="ToggleFirefly" state="Down" />
	///		<Action type="ToggleFirefly" state="Up" />
	/// </summary>
	public class ToggleFireflyAction : Action
	{
		public ToggleFireflyAction()
		{
			m_fbActivationState = FireflyButtonActivation.Down;
		}
		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			// The && short-circuits, so the UI is toggled only when CheckState accepts fbsIn;
			// otherwise this returns false.
			return ( CheckState(fbsIn) && FireflyMain.Instance.ToggleDefaultUI(ipIn) );			
		}
	}
}
