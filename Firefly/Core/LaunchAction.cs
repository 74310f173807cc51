/*
 * Starts an external program with arguments when the button state matches the activation mode. The
 * process starts only through Launch, which does nothing unless Config.Instance.ProcessLaunchers
 * is true. Program and Arguments are saved as XML attributes next to the base ActivationState.
 */
using System;
using System.Xml;
using RalnoVia.Util;
using RalnoVia.Firefly.Settings;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// A LaunchAction represents a process that can be launched.
	/// </summary>
	public class LaunchAction : Action, LaunchableAction
	{
        private string m_sProgram = "";
		/// <summary>
		/// The program that will be launched
		/// </summary>
		public string Program
		{
			get
			{
				return m_sProgram;
			}
			set
			{
				m_sProgram = value;
			}
		}

        private string m_sArgs = "";
        /// <summary>
        /// The arguments passed to the program
        /// </summary>
        public string Arguments
        {
            get
            {
                return m_sArgs;
            }
            set
            {
                m_sArgs = value;
            }
        }

		/// <summary>
		/// Down matches only the Down button state in CheckState, so holding the button (Repeat) or
		/// releasing it does not start the program again.
		/// </summary>
		public LaunchAction() {
			// Default to launch only once
			m_fbActivationState = FireflyButtonActivation.Down;
		}

		public LaunchAction(string sProgram, string sArgs) :
            this()
		{
			Program = sProgram;
            Arguments = sArgs;
		}

		/// <summary>
		/// Returns true whenever the state matches, even when Launch skips the start because
		/// process launching is disabled in the config.
		/// </summary>
		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn) {
			if (CheckState(fbsIn)) {
				Console.Error.WriteLine("Launching " + m_sProgram);
				Launch();
				return true;
			} else {
				return false;
			}
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn) {
			XmlElement xeTemp = base.GetXmlElement(xdIn);

			xeTemp.SetAttribute("Program", m_sProgram);
            xeTemp.SetAttribute("Arguments", m_sArgs);

			return xeTemp;
		}

		/// <summary>
		/// Program is required: an empty or missing attribute throws before the base reads the
		/// activation state, while Arguments may be empty.
		/// </summary>
		public override void SetXmlElement(XmlElement xeIn) {
			m_sProgram = xeIn.GetAttribute("Program");
			
			if ("" == m_sProgram)
			{
				throw new ArgumentException("XmlElement does not contain a valid LaunchAction.  It is missing the Program attribute.");
			}

            m_sArgs = xeIn.GetAttribute("Arguments");

			base.SetXmlElement(xeIn);
		}

		/// <summary>
		/// Public and independent of CheckState, so callers can start the program directly; the
		/// config switch still applies.
		/// </summary>
		public void Launch() {
			if (Config.Instance.ProcessLaunchers) {
				RalnoVia.Util.Helpers.Win32.LaunchHelper(this.Program, this.Arguments);
			}
		}
	}
}
