/*
 * Changes a window's show state when the window passes the inherited identifier check. ShowState
 * gives the target state. OnlyIf narrows when the change applies, and IfAlreadyInState gives a
 * second state for a window already in the target one. A flag paired with each value records
 * whether it was set, so only set values are acted on and written to XML.
 */
using System;
using System.Xml;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;


namespace RalnoVia.Firefly.Core 
{
	public class ShowWindowAction : ActionWithIdentifiers
	{
		private SW						m_sw					= SW.SHOWNORMAL;		
		private bool					m_bSWSet				= false;
		private SW						m_swOnlyIf				= SW.SHOWNORMAL;		
		private bool					m_bOnlyIfSet			= false;
		private SW						m_swIfAlreadyInState	= SW.SHOWNORMAL;
		private bool					m_bIfAlreadyInStateSet	= false;

		public SW ShowState
		{
			get
			{
				return m_sw;
			}

			set
			{
				m_sw			= value;
				m_bSWSet		= true;
			}
		}

		public SW OnlyIf
		{
			get
			{
				return m_swOnlyIf;
			}

			set
			{
				m_swOnlyIf			= value;
				m_bOnlyIfSet		= true;
			}
		}

		public SW IfAlreadyInState
		{
			get
			{
				return m_swIfAlreadyInState;
			}

			set
			{
				m_swIfAlreadyInState		= value;
				m_bIfAlreadyInStateSet		= true;
			}
		}

		public ShowWindowAction()
		{
			m_fbActivationState = FireflyButtonActivation.Down;
		}

        public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			if (!CheckState(fbsIn))
			{
				return false;
			}

			if (!m_bSWSet)
			{
				return false;			
			}

			// A window that doesn't match the identifiers counts as handled: true is returned and
			// the window is left unchanged.
			if (!CheckWindow(ipIn))
			{
				return true;
			}

			WINDOWPLACEMENT wpIn		= new WINDOWPLACEMENT();
			Win32.GetWindowPlacement(ipIn, ref wpIn);

			// By default the window changes only when its current state differs from the target. A
			// set OnlyIf replaces that test entirely rather than adding to it.
			bool bContinue				= wpIn.showCmd != (uint)m_sw;

			if (m_bOnlyIfSet)
			{
				bContinue				= wpIn.showCmd == (uint)m_swOnlyIf;
			}

			// When the change is skipped and the window is already in ShowState, IfAlreadyInState
			// applies instead. With ShowState A and IfAlreadyInState B, a window in A goes to B
			// and any other window goes to A, giving a toggle.
			if (bContinue)
			{
				Win32.ShowWindow(ipIn, m_sw);
			}
			else if (m_bIfAlreadyInStateSet && wpIn.showCmd == (uint)m_sw)
			{
				Win32.ShowWindow(ipIn, m_swIfAlreadyInState);
			}
			
			return true;
		}

        public override XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement	xeRet		= base.GetXmlElement(xdIn);

			if (m_bSWSet)
			{
				xeRet.SetAttribute("Type", m_sw.ToString());
			}

			if (m_bOnlyIfSet)
			{
				xeRet.SetAttribute("OnlyIf", m_swOnlyIf.ToString());
			}

			if (m_bIfAlreadyInStateSet)
			{
				xeRet.SetAttribute("IfAlreadyInState", m_swIfAlreadyInState.ToString());
			}

			return xeRet;
		}

		public override void SetXmlElement (XmlElement xeIn)
		{
			base.SetXmlElement(xeIn);
			// Type is required: a missing or unknown name makes Enum.Parse throw out of this
			// method. OnlyIf and IfAlreadyInState are optional and stay unset when they fail to
			// parse.
			m_sw				= (SW)Enum.Parse(typeof(SW), xeIn.GetAttribute("Type"), true);
			m_bSWSet            = true;

			try
			{
				m_swOnlyIf			= (SW)Enum.Parse(typeof(SW), xeIn.GetAttribute("OnlyIf"), true);
				m_bOnlyIfSet		= true;
			}
			catch {}

			try
			{
				m_swIfAlreadyInState		= (SW)Enum.Parse(typeof(SW), xeIn.GetAttribute("IfAlreadyInState"), true);
				m_bIfAlreadyInStateSet		= true;
			}
			catch {}
		}
	}
}
