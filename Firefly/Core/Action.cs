/*
 * Abstract base for actions triggered by a button: it holds an activation mode that subclasses
 * check through CheckState at the start of Execute. The mode is saved to and read from an
 * ActivationState XML attribute. Subclasses override GetXmlElement and SetXmlElement, add their
 * own attributes, and call the base versions so the element type is checked and the mode is
 * carried along.
 */
using System;
using System.Xml;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// Action is the primary springboard off which all actions are built.
	/// It includes the control of various options that all Actions may have.
	/// </summary>
	public abstract class Action : IXmlAccessors
	{
		/// <summary>
		/// Defaults to DownOnce; a subclass may pick another default in its constructor, as
		/// LaunchAction does with Down.
		/// </summary>
		protected FireflyButtonActivation m_fbActivationState = FireflyButtonActivation.DownOnce;
		public FireflyButtonActivation ActivationState { get { return m_fbActivationState; } set { m_fbActivationState = value; } }
		
		protected Action() {}

		public abstract bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn);

		/// <summary>
		/// Maps the activation mode to the button states that fire. For example, DownOnce fires on
		/// Down or Repeat but not ButtonUp, and DownRepeat fires on Repeat or ButtonUp but not
		/// Down; any unlisted mode returns false.
		/// </summary>
		protected bool CheckState(FireflyButtonState fbsIn) {
			// Determine if we are in the correct state to fire off
			switch (m_fbActivationState) {
				case FireflyButtonActivation.Down : return fbsIn == FireflyButtonState.Down;
				case FireflyButtonActivation.Up : return fbsIn == FireflyButtonState.ButtonUp;
				case FireflyButtonActivation.RepeatRegion : return fbsIn == FireflyButtonState.Repeat;
				case FireflyButtonActivation.DownOnce : return fbsIn == FireflyButtonState.Down || fbsIn == FireflyButtonState.Repeat;
				case FireflyButtonActivation.UpOnce : return fbsIn == FireflyButtonState.Down || fbsIn == FireflyButtonState.ButtonUp;
				case FireflyButtonActivation.Any : return fbsIn == FireflyButtonState.Down || fbsIn == FireflyButtonState.ButtonUp || fbsIn == FireflyButtonState.Repeat;
				case FireflyButtonActivation.DownRepeat : return fbsIn == FireflyButtonState.Repeat || fbsIn == FireflyButtonState.ButtonUp;
				default: return false;
			}
		}

		protected void GetActivationState(XmlElement xeOut) {
			xeOut.SetAttribute("ActivationState", m_fbActivationState.ToString());
		}

		protected void SetActivationState(XmlElement xeIn) {
			try {
				// Parsing ignores case; a missing or unrecognised attribute makes Enum.Parse
				// throw, and the mode falls back to DownOnce instead of failing the load.
				m_fbActivationState = (FireflyButtonActivation)Enum.Parse(typeof(FireflyButtonActivation),xeIn.GetAttribute("ActivationState"), true);
			} catch {
				m_fbActivationState = FireflyButtonActivation.DownOnce;
			}
		}

		public virtual XmlElement GetXmlElement(XmlDocument xdIn) {
			XmlElement xeTemp = RalnoVia.Util.Helpers.Xml.GetElement(GetType(),xdIn);

			GetActivationState(xeTemp);

			return xeTemp;
		}

		public virtual void SetXmlElement(XmlElement xeIn) {
			RalnoVia.Util.Helpers.Xml.CheckType(xeIn, GetType());

			SetActivationState(xeIn);
		}
	}
}
