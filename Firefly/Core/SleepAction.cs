/*
 * Pauses the calling thread for a set number of milliseconds when the button state matches. The
 * delay is saved to and loaded from a Sleep attribute.
 */
using System;
using System.Xml;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Firefly.Core 
{
	public class SleepAction : Action
	{
		protected uint		m_uiSleep		= 0;

		public SleepAction()
		{
		}

		public SleepAction(uint uiSleep)
		{
			m_uiSleep = uiSleep;
		}

		public uint Sleep
		{
			get
			{
				return m_uiSleep;
			}
			set
			{
				m_uiSleep = value;
			}
		}

		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			if (CheckState(fbsIn))
			{
				System.Threading.Thread.Sleep((int)m_uiSleep);
				return true;
			}

			return false;
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement	xeRet		= base.GetXmlElement(xdIn);

			xeRet.SetAttribute("Sleep", m_uiSleep.ToString());

			return xeRet;
		}

		public override void SetXmlElement (XmlElement xeIn)
		{
			string sSleep = xeIn.GetAttribute("Sleep");
            
			// A missing Sleep attribute is rejected with an exception. A value that fails to parse
			// is only reported, and the previous delay is kept.
			if("" == sSleep)
			{
				throw new ArgumentException("XmlElement does not contain a valid KeyAction.  It is missing the Key attribute.");
			}

			try
			{
				m_uiSleep		= uint.Parse(sSleep, System.Globalization.NumberFormatInfo.InvariantInfo);
			}
			catch (Exception e)
			{
				AppException.PrintException(e);
			}

			base.SetXmlElement(xeIn);
		}
	}
}
