/*
 * Brings a target window to the front on a button press, picking it either by identifier match
 * through window enumeration or by a relative position in the enumeration order, and launches
 * Program when no window matches. Window handles and state pass from Execute into static
 * EnumWindows callbacks through a GCHandle on the lparam, which is freed once enumeration returns.
 * When the chosen window is the one the button was pressed in, Execute applies a second show
 * command or posts a window message instead. SetXmlElement reads the profile attributes and
 * rejects elements that give no way to find or start a window.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Runtime.InteropServices;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// SwitchAppAction brings a window matching the identifiers to the front,
	/// launches the specified executable if no such window is found, or
	/// switches to a window by its position in the window order.
	/// 
	/// Sample usage:
	///		<Action type="SwitchApp" Executable="c:\media\sf\tudie.exe -p iex " state="showminnoactive" ifalreadyshowing="showdefault" />
	///		<Action type="SwitchApp" Executable="c:\media\sf\storemgr_hq.exe" state="showminnoactive" ifalreadyshowing="showdefault" />
	///		<Action type="SwitchApp" WindowOrderOffset="1" />
	/// </summary>
	public class SwitchAppAction : ActionWithIdentifiers, LaunchableAction
	{
		public SwitchAppAction()
		{
			m_fbActivationState = FireflyButtonActivation.Down;
		}

		/// <summary>
		/// Marks IfAlreadyShowing as an SW value, so Execute calls ShowWindow rather than posting a
		/// message.
		/// </summary>
		public SwitchAppAction( String sProgram, String sArgs, SW swIn, SW swIfAlreadyShowing )
			: this()
		{
			m_sProgram = sProgram;
			m_sArgs = sArgs;
			m_sw = swIn;
			m_swIfAlreadyShowing = swIfAlreadyShowing;
			m_bUseSW = true;
		}

		#region Window Order Helpers

		/// <summary>
		/// Collects every enumerated handle in order and records the 1-based position of
		/// CurrentWindow; Order stays 0 if that window is never enumerated.
		/// </summary>
		private class ArrayListAndCurrentWindow
		{
			private ArrayList m_alWindows = null;
			private int m_iOrder = 0;
			public ArrayList Windows		{ get { return m_alWindows; } }
			public int Order				{ get { return m_iOrder; } set { m_iOrder = value; } }
			private IntPtr m_ipCurrentWindow = IntPtr.Zero;
			public IntPtr CurrentWindow		{ get { return m_ipCurrentWindow; } set { m_ipCurrentWindow = value; } }

			public ArrayListAndCurrentWindow( IntPtr ipCurrentWindow )
			{
				m_alWindows = new ArrayList();
				CurrentWindow = ipCurrentWindow;
			}
		}

		/// <summary>
		/// EnumWindows callback; lparam is a GCHandle to an ArrayListAndCurrentWindow, and
		/// returning true lets the walk continue over all windows.
		/// </summary>
		private static bool EnumWindowsOrderFunc( IntPtr ipHwnd, IntPtr lparam )
		{
			GCHandle gch = (GCHandle)lparam;

			ArrayListAndCurrentWindow alathwnd = (ArrayListAndCurrentWindow)gch.Target;

			alathwnd.Windows.Add( ipHwnd );
			if ( (IntPtr)ipHwnd == alathwnd.CurrentWindow )
			{
				// Count is read after the Add, so the third window enumerated gets Order 3.
				alathwnd.Order = alathwnd.Windows.Count;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Stops the enumeration at the first window CheckWindow accepts, after showing it with
		/// State and focusing it.
		/// </summary>
		private static bool EnumWindowsFunc( IntPtr ipHwnd, IntPtr lparam )
		{
			GCHandle gch = (GCHandle)lparam;
			SwitchAppAction s = (SwitchAppAction)gch.Target;

			if ( s.CheckWindow(ipHwnd) )
			{
				Win32.ShowWindow( ipHwnd, (int)s.State );
				Win32.GrabFocus( ipHwnd );
				return false;
			}

			return true;
		}

		private IntPtr SwitchToApp()
		{
			IntPtr ipFgHwnd = Win32.GetForegroundWindow();
			// Already on a matching window, so nothing is enumerated or launched.
			if ( CheckWindow(ipFgHwnd) )
			{
				return ipFgHwnd;
			}

			GCHandle gch = GCHandle.Alloc(this);
			Win32.EnumWindowsCB del = new Win32.EnumWindowsCB(EnumWindowsFunc);
			bool bResult = Win32.EnumWindows(del, (IntPtr)gch);

			gch.Free();

			// Because EnumWindowsFunc ends the walk early on a match, a true result is taken as no
			// window matched.
			if ( bResult )
			{
				if ( Program.Length > 0 )
				{
					Win32.LaunchHelper( Program, Arguments );
				}
				else
				{
					Logging.WriteLog( "SwitchAppAction could not find the window or an executable" );
				}
				
				return IntPtr.Zero;
			}

			// The foreground is read again after the switch, and it is returned only if it
			// matches, otherwise Zero.
			ipFgHwnd = Win32.GetForegroundWindow();
			if ( CheckWindow( ipFgHwnd ) )
			{
				return ipFgHwnd;
			}

			return IntPtr.Zero;
		}
		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			if (CheckState(fbsIn))
			{
				IntPtr ipSwitchApp = IntPtr.Zero;

				// A nonzero offset takes precedence over the identifiers and Program.
				if ( WindowOrderOffset != 0 )
				{
					// We are switching based on Order
					ArrayListAndCurrentWindow alath = new ArrayListAndCurrentWindow(ipIn);
					GCHandle gch = GCHandle.Alloc(alath);
					Win32.EnumWindowsCB del = new Win32.EnumWindowsCB(EnumWindowsOrderFunc);
					Win32.EnumWindows(del, (IntPtr)gch);

					gch.Free();

					// Now pick the window information if it is OK
					if ( alath.Order+WindowOrderOffset <= 0 || alath.Order+WindowOrderOffset > alath.Windows.Count )
					{
						return false;
					}

					ipSwitchApp = (IntPtr)alath.Windows[alath.Order+WindowOrderOffset-1];

					Win32.ShowWindow( ipSwitchApp, (int)State );
					Win32.GrabFocus( ipSwitchApp );
				}
				else
				{
					// We are switching based on Title and/or CLASSNAME
					ipSwitchApp = SwitchToApp();
				}

				// Only when the target is the window the button was pressed in: for the listed
				// placement values State is reapplied, otherwise IfAlreadyShowing is shown or the
				// message is posted.
				if ( ipIn == ipSwitchApp )
				{
					WINDOWPLACEMENT wndplm = new WINDOWPLACEMENT();
					Win32.GetWindowPlacement(ipSwitchApp, ref wndplm);
					if ( 11 == wndplm.showCmd ||
						0 == wndplm.showCmd ||
						6 == wndplm.showCmd ||
						2 == wndplm.showCmd ||
						7 == wndplm.showCmd					
						)
					{
						Win32.ShowWindow(ipSwitchApp, (int)this.m_sw );
					}
					else if ( this.m_bUseSW )
					{
						Win32.ShowWindow(ipSwitchApp, (int)this.m_swIfAlreadyShowing );
					}
					else
					{
						Message.PostMessage(ipSwitchApp, (int)this.m_wmIfAlreadyShowing, IntPtr.Zero, IntPtr.Zero );
					}
				}
				return true;
			}

			return false;
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement xeToReturn = base.GetXmlElement(xdIn);
			xeToReturn.SetAttribute("Program", m_sProgram);
			xeToReturn.SetAttribute("Arguments", m_sArgs);
			xeToReturn.SetAttribute("State", m_sw.ToString());
			if (m_bUseSW)
			{
				xeToReturn.SetAttribute("IfAlreadyShowing", m_swIfAlreadyShowing.ToString());
			}
			else
			{
				xeToReturn.SetAttribute("IfAlreadyShowing", m_wmIfAlreadyShowing.ToString());
			}
			xeToReturn.SetAttribute("WindowOrderOffset", this.WindowOrderOffset.ToString());			
			return xeToReturn;
		}

		public override void SetXmlElement(XmlElement xeIn)
		{
			// An empty Program falls back to the Executable attribute.
			m_sProgram = xeIn.GetAttribute("Program");
			if (m_sProgram.Length == 0)
			{
				// Check DEP1.0
				m_sProgram = xeIn.GetAttribute("Executable");
			}

			m_sArgs = xeIn.GetAttribute("Arguments");

			try
			{
				// A missing or unknown State leaves the current value unchanged.
				m_sw = (SW)Enum.Parse(typeof(SW), xeIn.GetAttribute("State"), true);
			}
			catch
			{
			}

			try
			{
				// If IfAlreadyShowing is not an SW name, it defaults to State.
				m_swIfAlreadyShowing = (SW)Enum.Parse(typeof(SW), xeIn.GetAttribute("IfAlreadyShowing"), true);
			}
			catch
			{
				m_swIfAlreadyShowing = m_sw;
			}

			// The same attribute is tried as a WM name; if that parses, UseSW becomes false and
			// the message is posted instead, even when the SW parse also succeeded.
			try
			{
				// Check whether a window message is given instead of a SW parameter
				m_wmIfAlreadyShowing = (WM)Enum.Parse(typeof(WM), xeIn.GetAttribute("IfAlreadyShowing"), true);
				m_bUseSW = false;
			}
			catch
			{
			}

			try
			{
				// A missing or non-numeric offset keeps the current value, 0 by default.
				WindowOrderOffset = int.Parse(xeIn.GetAttribute("WindowOrderOffset"), NumberFormatInfo.InvariantInfo);
			}
			catch
			{
			}

			// The validity check below runs only after the base class has read its part of the
			// element.
			base.SetXmlElement(xeIn);

			if ( "" == m_sProgram
				&& WindowOrderOffset == 0 
				& m_alIdentifiers.Count == 0
				)
			{
				// Raised when there is no program, no offset and no identifier to act on.
				throw new ArgumentException("XmlElement does not contain a valid SwitchAppAction.");
			}
		}

		public String Program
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
		public String Arguments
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
		public SW State
		{
			get
			{
				return m_sw;
			}
			set
			{
				m_sw = value;
			}
		}

		public SW IfAlreadyShowing
		{
			get
			{
				return m_swIfAlreadyShowing;
			}
			set
			{
				m_swIfAlreadyShowing = value;
			}
		}
		public WM IfAlreadyShowingWM
		{
			get
			{
				return m_wmIfAlreadyShowing;
			}
			set
			{
				m_wmIfAlreadyShowing = value;
			}
		}
		public bool UseSW
		{
			get
			{
				return m_bUseSW;
			}
			set
			{
				m_bUseSW = value;
			}
		}
		public int WindowOrderOffset
		{
			get
			{
				return m_iWindowOrderOffset;
			}
			set
			{
				m_iWindowOrderOffset = value;
			}
		}

		private String m_sProgram = "";
		private String m_sArgs = "";
		private SW m_sw = SW.RESTORE;
		private SW m_swIfAlreadyShowing = SW.RESTORE;
		private WM m_wmIfAlreadyShowing = WM.CLOSE;
		private bool m_bUseSW = true;
		private int m_iWindowOrderOffset = 0;
	}
}
