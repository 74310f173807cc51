using System;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// ToggleMouseModeAction basically toggles between Mouse mode and Normal mode
	/// 
	/// Sample usage:
	///		<Action type="ToggleMouseMode" state="Down" />
	/// </summary>
	public class ToggleMouseModeAction : Action
	{
		public ToggleMouseModeAction()
		{
			m_fbActivationState = FireflyButtonActivation.Down;
		}
		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			// Toggles only when CheckState accepts fbsIn; ipIn is not passed to ToggleMouseMode.
			return ( CheckState(fbsIn) && FireflyMain.Instance.ToggleMouseMode() );			
		}
	}
}
