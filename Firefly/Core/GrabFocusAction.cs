using System;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// A GrabFocusAction grabs the active window and puts focus to it.
	/// </summary>
	public class GrabFocusAction : Action 
	{
		public GrabFocusAction() {}

		/// <summary>
		/// Returns false without touching the window when CheckState rejects the button state.
		/// </summary>
		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn) {
			if (CheckState(fbsIn)) {
				RalnoVia.Util.Helpers.Win32.GrabFocus(ipIn);
				return true;
			} else { 
				return false;
			}
		}
	}
}
