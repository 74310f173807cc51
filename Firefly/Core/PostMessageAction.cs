/*
 * Posts a window message to one chosen window, either a predefined WM value or a registered
 * message string. With a ForwardTo identifier it scans all top-level windows and picks the
 * best-scoring match. With a nonzero WindowOrderOffset it picks the window that many places from
 * the input window in top-level enumeration order. Otherwise it uses the input window itself. When
 * child identifiers exist, matching children of that window get the message instead. Static
 * enumeration callbacks reach their state through GCHandles that wrap small helper objects.
 */
using System;
using System.Xml;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using System.Collections;
using System.Runtime.InteropServices;

namespace RalnoVia.Firefly.Core 
{
    public class PostMessageAction : Action
    {
        private int			m_iMessage = 0; // if the value can be set on WM then we set it here
        private string		m_sMessage = ""; // the registered window message, get appended to the xml tag
        private WM			m_wmMessage = (WM)0; // we can specify a literal in the c# code, get append to the xml tag
        private IntPtr		m_wparam = IntPtr.Zero;
        private IntPtr		m_lparam = IntPtr.Zero;
        /// <summary>
        /// Child-window matchers. When this list is non-empty, the message goes to matching
        /// children of the chosen window rather than to the window itself.
        /// </summary>
        ArrayList			m_alChildIdentifiers = null;
        /// <summary>
        /// Matcher for top-level windows, used by Forward. SetXmlElement builds it from the action
        /// element itself.
        /// </summary>
        Identifier			m_iForwardTo = null;
        /// <summary>
        /// A nonzero value selects order-based forwarding, which is checked before ForwardTo.
        /// </summary>
        private int			m_iWindowOrderOffset = 0;

        public PostMessageAction()
        {
            m_alChildIdentifiers	= new ArrayList();
            m_fbActivationState		= FireflyButtonActivation.Down;
        }

        public PostMessageAction(WM wmIn, IntPtr wparam, IntPtr lparam) : this()
        {
            m_wparam					= wparam;
            m_lparam					= lparam;
            WMMessage					= wmIn;
        }

        public PostMessageAction(string sGUID, IntPtr wparam, IntPtr lparam) : this()
        {
            m_wparam					= wparam;
            m_lparam					= lparam;
            RegisteredMessage			= sGUID;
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

        public string RegisteredMessage
        {
            get 
            {
                return m_sMessage;
            }
            set
            {
                m_sMessage		= value;
                // RegisterWindowMessage returns the same id for the same string across processes,
                // so storing the name is enough to rebuild the id when XML is loaded.
                m_iMessage		= (int)Win32.RegisterWindowMessage(value);
                m_wmMessage		= (WM)0; // make sure we only have one message set
            }
        }

        public WM WMMessage
        {
            get 
            {
                return m_wmMessage;
            }
            set
            {
                m_wmMessage		= value;
                m_iMessage		= 0; // make sure we only have one message set
                m_sMessage		= string.Empty;
            }
        }

        public Identifier[] ChildIdentifiers
        {
            get
            {
                return (Identifier[])m_alChildIdentifiers.ToArray(typeof(Identifier));
            }
        }

        public Identifier ForwardTo
        {
            get 
            {
                return m_iForwardTo;
            }
            set
            {
                m_iForwardTo = value;
            }
        }

        /// <summary>
        /// State object passed through a GCHandle into the static enumeration callbacks. The
        /// callbacks set Found when a window qualifies.
        /// </summary>
        abstract class PostMessageActionWithBool
        {
            public PostMessageAction PostMessageAction
            {
                get
                {
                    return m_pma;
                }
            }

            public bool Found
            {
                get
                {
                    return m_bFound;
                }
                set
                {
                    m_bFound = value;
                }
            }

            private PostMessageAction	m_pma		= null;
            private bool				m_bFound	= false;

            public PostMessageActionWithBool (PostMessageAction pmaIn)
            {
                m_pma = pmaIn;
            }
        }

        class PostMessageActionWithCounter : PostMessageActionWithBool
        {
            public int Counter
            {
                get
                {
                    return m_iCounter;
                }
                set
                {
                    m_iCounter = value;
                }
            }

            /// <summary>
            /// Number of child windows visited so far. After the increment it is the 1-based
            /// position of the current child.
            /// </summary>
            private int		m_iCounter	= 0;
        
            public PostMessageActionWithCounter (PostMessageAction pmaIn): base(pmaIn)
            {
            }
        }

        class PostMessageActionWithStrength : PostMessageActionWithBool
        {
            public int Strength
            {
                get
                {
                    return m_iStrength;
                }
                set
                {
                    m_iStrength = value;
                }
            }

            /// <summary>
            /// Handle of the highest-scoring window so far. Strength holds its score and starts at
            /// 0.
            /// </summary>
            public IntPtr Window
            {
                get
                {
                    return m_ipWindow;
                }
                set
                {
                    m_ipWindow = value;
                }
            }

            private int		m_iStrength		= 0;
            private IntPtr	m_ipWindow		= IntPtr.Zero;

            public PostMessageActionWithStrength (PostMessageAction pmaIn): base(pmaIn)
            {
            }
        }

        class PostMessageActionWithArrayList : PostMessageActionWithBool
        {
            public ArrayList Windows
            {
                get
                {
                    return m_alWindows;
                }
            }

            /// <summary>
            /// 1-based position of CurrentWindow within Windows. It is set when that window is
            /// reached during enumeration.
            /// </summary>
            public int Order
            {
                get 
                {
                    return m_iOrder;
                }
                set
                {
                    m_iOrder = value;
                }
            }

            public IntPtr CurrentWindow
            {
                get
                {
                    return m_ipCurrentWindow;
                }
                set
                {
                    m_ipCurrentWindow = value;
                }
            }

            private ArrayList	m_alWindows			= null;
            private int			m_iOrder			= 0;
            private IntPtr		m_ipCurrentWindow	= IntPtr.Zero;

            public PostMessageActionWithArrayList (PostMessageAction pmaIn, IntPtr ipCurrentWindow): base(pmaIn)
            {
                m_alWindows			= new ArrayList();
                CurrentWindow		= ipCurrentWindow;
            }
        }

        /// <summary>
        /// Runs once for each child window and tries each child identifier in turn. An identifier
        /// with a nonzero WindowOrder matches only when that order equals the child's position. For
        /// example, WindowOrder 3 accepts only the third child enumerated, even when earlier
        /// children match by class and caption.
        /// </summary>
        private static bool EnumChildWindowsFunc(IntPtr ipHwnd, IntPtr lparam)
        {
            GCHandle gch = (GCHandle)lparam;
            PostMessageActionWithCounter pma = (PostMessageActionWithCounter)gch.Target;
            
            pma.Counter		+= 1;

            string sClass		= string.Empty;
            string sCaption		= string.Empty;

            Win32.GetWindowInfo(ipHwnd, out sClass, out sCaption);

            bool bWindowFound = false;
            for (int i = 0; i < pma.PostMessageAction.ChildIdentifiers.Length && !bWindowFound; i++)
            {
                Identifier iFire = pma.PostMessageAction.ChildIdentifiers[i];
                bWindowFound = iFire.IsSameWindow(sClass, sCaption, string.Empty);
                if (iFire.WindowOrder != 0 && iFire.WindowOrder != (uint)pma.Counter)
                {
                    bWindowFound = false;
                }
            }

            // Every matching child gets the message, because the callback keeps returning true and
            // enumeration goes on past the first hit.
            if (bWindowFound)
            {
                pma.Found = true;
                pma.PostMessageAction.Execute(ipHwnd);
            }

            // Returning true tells EnumChildWindows to continue with the next child.
            return true;
        }

        /// <summary>
        /// Returns true only when at least one child matched and was posted to. An invalid parent
        /// skips enumeration and returns false.
        /// </summary>
        private bool ExecuteChildWindow(IntPtr ipParent)
        {
            if (m_alChildIdentifiers.Count == 0)
            {
                return false;
            }

            PostMessageActionWithCounter pma = new PostMessageActionWithCounter(this);

            if (Win32.IsWindow(ipParent))
            {
                // The handle keeps pma reachable while native code holds it only as an IntPtr. It
                // is freed once EnumChildWindows returns.
                GCHandle gch = GCHandle.Alloc(pma);
                Win32.EnumChildWindows(ipParent, new Win32.EnumWindowsCB(EnumChildWindowsFunc), (IntPtr)gch);
                gch.Free();
            }

            return pma.Found;
        }

        private static bool EnumWindowsSearchFunc(IntPtr ipHwnd, IntPtr lparam)
        {
            GCHandle gch = (GCHandle)lparam;
            PostMessageActionWithStrength pma = (PostMessageActionWithStrength)gch.Target;

            bool bFound		= false;
            int	actualStrength = 0;
            // Without a ForwardTo identifier no window can match, so Found stays false.
            if (pma.PostMessageAction.ForwardTo != null)
            {
                string			sClass		= string.Empty;
                string			sCaption	= string.Empty;
                string			sFileName	= string.Empty;
                // The file name is looked up only when the identifier has a file name to compare.
                // Otherwise an empty string is passed.
                if (0 == pma.PostMessageAction.ForwardTo.FileName.Length)
                {
                    Win32.GetWindowInfo(ipHwnd, out sClass, out sCaption);
                }
                else
                {
                    Win32.GetWindowInfo(ipHwnd, out sClass, out sCaption, out sFileName);
                }
                bFound					= pma.PostMessageAction.ForwardTo.IsSameWindow(sClass, sCaption, sFileName, out actualStrength);
            }

            if (bFound)
            {
                pma.Found = true;	      
                // The test is strictly greater, so among equal scores the first window enumerated
                // is kept.
                if (actualStrength > pma.Strength)
                {
                    pma.Strength= actualStrength;
                    pma.Window	= ipHwnd;
                }
            }

            return true;
        }

        /// <summary>
        /// Records every top-level window in enumeration order and notes the position of the input
        /// window.
        /// </summary>
        private static bool EnumWindowsOrderFunc(IntPtr ipHwnd, IntPtr lparam)
        {
            GCHandle gch = (GCHandle)lparam;
            PostMessageActionWithArrayList pma = (PostMessageActionWithArrayList)gch.Target;

            pma.Windows.Add(ipHwnd);
            if (ipHwnd == pma.CurrentWindow)
            {
                pma.Found	= true;
                // Count after the Add gives a 1-based position, for example 3 when the input
                // window is the third enumerated.
                pma.Order	= pma.Windows.Count;
            }

            return true;
        }

        private bool Forward(IntPtr ipIn)
        {
            // Neither forwarding mode is configured, so nothing is posted and false is returned.
            if (m_iForwardTo == null && WindowOrderOffset == 0)
            {
                return false;
            }

            PostMessageActionWithBool pma	= null;

            if (WindowOrderOffset != 0)
            {
                pma	= new PostMessageActionWithArrayList(this, ipIn);
                GCHandle gch	 = GCHandle.Alloc(pma);
                Win32.EnumWindows(new Win32.EnumWindowsCB(EnumWindowsOrderFunc), (IntPtr)gch);
                gch.Free();

                if (pma.Found)
                {
                    ArrayList	alWindows	= ((PostMessageActionWithArrayList)pma).Windows;
                    int			iOrder		= ((PostMessageActionWithArrayList)pma).Order;
                    // The target position iOrder + offset must lie in 1..Count. Example: with the
                    // input window at position 3 and an offset of 2, the target is position 5,
                    // which is list index 4. An offset of -3 gives 0, which is rejected and clears
                    // Found.
                    if (iOrder + WindowOrderOffset <= 0 || iOrder + WindowOrderOffset > alWindows.Count)
                    {
                        pma.Found = false;
                    }
                    else
                    {
                        ExecuteHelper((IntPtr)alWindows[iOrder + WindowOrderOffset -1]);
                    }
                }
            }
            else
            {
                pma	= new PostMessageActionWithStrength(this);
                GCHandle gch	 = GCHandle.Alloc(pma);
                Win32.EnumWindows(new Win32.EnumWindowsCB(EnumWindowsSearchFunc), (IntPtr)gch);
                gch.Free();

                // Only a positive best score leads to posting, so Found can be true while nothing
                // is sent when every match scored 0.
                if (((PostMessageActionWithStrength)pma).Strength > 0)
                {
                    ExecuteHelper(((PostMessageActionWithStrength)pma).Window);
                }
            }

            // In order mode this shows whether the target position was in range, not whether a
            // child window matched.
            return pma.Found;
        }

        public void Execute(IntPtr ipIn)
        {
            // A WM value is used before the registered id. If neither is set, nothing is posted.
            if (0 != (int)WMMessage)
            {
                Message.PostMessage(ipIn, (int)WMMessage, m_wparam, m_lparam);
            }
            else if (0 != m_iMessage)
            {
                Message.PostMessage(ipIn, m_iMessage, m_wparam, m_lparam);
            }
        }

        /// <summary>
        /// Returns the child search result when child identifiers exist. Otherwise it posts to the
        /// window directly and returns true.
        /// </summary>
        private bool ExecuteHelper(IntPtr ipIn)
        {
            if (m_alChildIdentifiers.Count > 0)
            {
                // find the windows we want to send the message to
                return ExecuteChildWindow(ipIn);
            }
            else
            {
                Execute(ipIn);
                return true;
            }
        }

        private void AddIdentifier(XmlElement xeIn)
        {
            try
            {
                m_alChildIdentifiers.Add(new Identifier(xeIn));
            }
            catch {}
        }

        /// <summary>
        /// Send the message.
        /// </summary>
        public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn)
        {
            // Only the configured button state acts. Any other state returns false and posts
            // nothing.
            if (CheckState(fbsIn))
            {
                if (m_iForwardTo != null || WindowOrderOffset != 0)
                {
                    return Forward(ipIn);
                }
                else
                {
                    return ExecuteHelper(ipIn);
                }
            }

            return false;
        }

        public override XmlElement GetXmlElement(XmlDocument xdIn)
        {
            XmlElement xeRet = base.GetXmlElement(xdIn);

            // Message holds the WM name when one is set and otherwise the registered string.
            // SetXmlElement tells them apart by trying the enum first.
            if (0 != (int)m_wmMessage)
            {
                xeRet.SetAttribute("Message", m_wmMessage.ToString());
            }
            else if (0 != m_iMessage)
            {
                xeRet.SetAttribute("Message", m_sMessage);
            }

            // IntPtr values are written in decimal, which matches the int.Parse used when loading.
            xeRet.SetAttribute("wparam", m_wparam.ToString());

            xeRet.SetAttribute("lparam", m_lparam.ToString());

            foreach(Identifier iFire in m_alChildIdentifiers)
            {
                xeRet.AppendChild(iFire.GetXmlElement(xdIn));
            }

            xeRet.SetAttribute("WindowOrderOffset", WindowOrderOffset.ToString());

            if (m_iForwardTo != null)
            {
                m_iForwardTo.GetXmlElement(xeRet);
            }

            return xeRet;
        }

        public override void SetXmlElement (XmlElement xeIn)
        {
            // Child identifiers are rebuilt from scratch. ForwardTo, the parameters and the offset
            // are overwritten only when their parsing succeeds.
            m_alChildIdentifiers.Clear();

            try
            {
                // The parse ignores case. A name that isn't a WM member falls through to the
                // catch, where it is registered as a custom message.
                m_wmMessage = (WM)Enum.Parse(typeof(WM), xeIn.GetAttribute("Message"), true);
            }
            catch
            {
                m_iMessage = (int)Win32.RegisterWindowMessage(xeIn.GetAttribute("Message"));
                m_sMessage = xeIn.GetAttribute("Message");
            }

            try
            {
                string   sValue = xeIn.GetAttribute("wparam");
                // A value outside int range fails to parse, and the previous parameter is kept.
                int      iValue = int.Parse(sValue, System.Globalization.NumberFormatInfo.InvariantInfo);
                m_wparam = (IntPtr) iValue;
            }
            catch{}

            try
            {
                string   sValue = xeIn.GetAttribute("lparam");
                int      iValue = int.Parse(sValue, System.Globalization.NumberFormatInfo.InvariantInfo);
                m_lparam = (IntPtr) iValue;
            }
            catch {}

            foreach(XmlElement xeIdentifier in xeIn.SelectNodes("Identifier"))
            {
                AddIdentifier(xeIdentifier);
            }

            try
            {
                // If the element can't form an identifier, the previous ForwardTo stays.
                m_iForwardTo = new Identifier(xeIn);
            }
            catch {}

            try
            {
                WindowOrderOffset = int.Parse(xeIn.GetAttribute("WindowOrderOffset"), System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch {}

            base.SetXmlElement(xeIn);
        }
    }
}
