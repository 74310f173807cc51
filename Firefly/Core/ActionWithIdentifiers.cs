/*
 * Keeps a list of Identifier objects that limit which windows a derived action applies to.
 * CheckWindow reads a window's class, caption and file name. It accepts the window when the list
 * is empty or when any identifier matches. The list is saved to and loaded from XML as child
 * elements of the action.
 */
using System;
using System.Xml;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using System.Collections;

namespace RalnoVia.Firefly.Core 
{
	public abstract class ActionWithIdentifiers : Action
	{
		protected ArrayList					m_alIdentifiers		= null;
		
		protected ActionWithIdentifiers()
		{
			m_alIdentifiers		= new ArrayList();
		}
		
		/// <summary>
		/// An identifier that fails to build from XML is skipped without stopping the load.
		/// </summary>
		private void AddIdentifier(XmlElement xeIn)
		{
			try
			{
				m_alIdentifiers.Add(new Identifier(xeIn));
			}
			catch {}
		}
            
		public bool CheckWindow(IntPtr ipIn)
		{
			if (m_alIdentifiers.Count == 0)
			{
				return true;
			}

			string			sClass		= "";
			string			sCaption	= "";
			string			sFileName	= "";
			Win32.GetWindowInfo(ipIn, out sClass, out sCaption, out sFileName);

			foreach (Identifier iFire in m_alIdentifiers)
			{
				if (iFire.IsSameWindow(sClass, sCaption, sFileName))
				{
					return true;
				}
			}

			return false;
		}
        
		public void AddIdentifier(Identifier iIn)
		{
			m_alIdentifiers.Add(iIn);
		}
        
		public bool ContainsIdentifier(Identifier iIn)
		{
			return m_alIdentifiers.Contains(iIn);
		}

		public void RemoveIdentifier(Identifier iIn)
		{
			m_alIdentifiers.Remove(iIn);
		}
        
		public Identifier[] Identifiers
		{
			get
			{
				return (Identifier[])m_alIdentifiers.ToArray(typeof(Identifier));
			}
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement	xeRet		= base.GetXmlElement(xdIn);

			foreach(Identifier iFire in m_alIdentifiers)
			{
				xeRet.AppendChild(iFire.GetXmlElement(xdIn));
			}

			return xeRet;
		}

		public override void SetXmlElement (XmlElement xeIn)
		{
			base.SetXmlElement(xeIn);

			try
			{
				// The action element itself is tried as an identifier before its Identifier
				// children, and a failure there is swallowed by the private overload. New entries
				// are added after any identifiers the action already holds.
				AddIdentifier(xeIn);
				foreach(XmlElement xeIdentifier in xeIn.SelectNodes("Identifier"))
				{
					AddIdentifier(xeIdentifier);
				}
			}
			catch {}
		}
	}
}
