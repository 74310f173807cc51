/*
 * Maps buttons to lists of actions for each program profile and chooses which profile applies to a
 * window. ProfileBase holds the per-button action lists, their descriptions and a list of buttons
 * whose OSD is hidden. Profile adds Identifier rules that score how well a window's class name,
 * file name and text match. DefaultProfile is a Profile that needs no identifiers and loads from
 * and saves to the profiles directory. ProfileCollection reads the given window's details, asks
 * each profile for a match strength through IsMyWindow and runs Execute on the highest scorer.
 * Profiles, identifiers and actions round-trip through XML: GetXmlElement writes what LoadXml and
 * the Identifier XML constructor read back.
 */
using System;
using System.Xml;
using System.Collections.Specialized;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

namespace RalnoVia.Firefly.Core
{
	using RalnoVia.Apps;
	using RalnoVia.Util;
	using RalnoVia.Util.Helpers;

	using Win32 = RalnoVia.Util.Helpers.Win32;

	/// <summary>
	/// Holds the button-to-actions map shared by all profile kinds; subclasses decide window
	/// matching in IsMyWindow and button handling in Execute.
	/// </summary>
	public abstract class ProfileBase
	{
		/// <summary>
		/// Profile-wide OSD switch; GetShowOSD needs it set and the button absent from
		/// m_alNoDisplay.
		/// </summary>
		protected bool m_bShowOSD = true;

		/// <summary>
		/// Keys are FireflyButton values and values are ArrayLists of Action; SetMap removes the
		/// key instead of storing an empty list.
		/// </summary>
		protected HybridDictionary m_hdKeyMappings = null;

		/// <summary>
		/// Button to description string; GetDescription returns an empty string for buttons missing
		/// here.
		/// </summary>
		protected HybridDictionary m_hdDescriptions = null;

		/// <summary>
		/// Buttons whose OSD is hidden; the same button can appear more than once if
		/// SetShowOSD(false) is called repeatedly.
		/// </summary>
		protected ArrayList m_alNoDisplay = null;

		public bool ShowOSD
		{
			set {m_bShowOSD = value;}
			get {return m_bShowOSD;}
		}

		protected string m_sName = null;

		public string Name
		{
			get {return m_sName;}
			set {m_sName = value;}
		}

		protected FileInfo m_fiSource = null;

		public FileInfo Source
		{
			get {return m_fiSource;}
			set {m_fiSource = value;}
		}

		protected ProfileBase()
		{
			m_hdKeyMappings = new HybridDictionary();
			m_hdDescriptions = new HybridDictionary();
			m_alNoDisplay = new ArrayList();
		}

		protected ProfileBase(string sNameIn) : this()
		{
			m_sName = sNameIn;
		}

		public void SetDescription(FireflyButton fbIn, string sIn)
		{
			m_hdDescriptions[fbIn] = sIn;
		}

		/// <summary>
		/// Passing true also turns the profile-wide switch back on, so showing one button
		/// re-enables OSD for the whole profile; passing false only hides this button and leaves
		/// m_bShowOSD unchanged.
		/// </summary>
		public void SetShowOSD(FireflyButton fbIn, bool bShowOSD)
		{
			if (bShowOSD)
			{
				m_bShowOSD = true;
				// ArrayList.Remove drops only the first occurrence, so a button added twice stays
				// hidden after one call.
				m_alNoDisplay.Remove( fbIn );
			}
			else
			{
				m_alNoDisplay.Add( fbIn );
			}
		}

		public string GetDescription(FireflyButton fbIn)
		{
			if (m_hdDescriptions.Contains(fbIn))
			{
				return (string)m_hdDescriptions[fbIn];
			}
			else
			{
				return "";
			}
		}

		public bool GetShowOSD( FireflyButton fbIn )
		{
			// Example: with m_bShowOSD true and the button listed in m_alNoDisplay this returns
			// false; with m_bShowOSD false every button returns false.
			return m_bShowOSD && !m_alNoDisplay.Contains( fbIn );
		}

		public void ClearDescriptions()
		{
			m_hdDescriptions.Clear();
		}

		public void RemoveDescription(FireflyButton fbIn)
		{
			m_hdDescriptions.Remove(fbIn);
		}

		public bool ContainsDescription(FireflyButton fbIn)
		{
			return m_hdDescriptions.Contains(fbIn);
		}

		public void DisplayAll()
		{
			m_alNoDisplay.Clear();
		}

		/// <summary>
		/// Appends to an existing list; when the button has none yet, SetMap creates the list, and
		/// for a null or empty array it removes the button instead.
		/// </summary>
		public void AddMap(FireflyButton fbIn, Action [] aIn)
		{
			if ( m_hdKeyMappings.Contains(fbIn) )
			{
				((ArrayList)m_hdKeyMappings[fbIn]).AddRange( aIn );
			}
			else
			{
				SetMap( fbIn, aIn );
			}
		}

		public void AddMap(FireflyButton fbIn, Action aIn)
		{
			if ( m_hdKeyMappings.Contains(fbIn) )
			{
				((ArrayList)m_hdKeyMappings[fbIn]).Add( aIn );
			}
			else
			{
				SetMap( fbIn, aIn );
			}
		}

		/// <summary>
		/// A null or empty array removes the mapping and, through RemoveMap, the description;
		/// otherwise the array is copied into a new ArrayList that replaces any earlier actions.
		/// </summary>
		public void SetMap(FireflyButton fbIn, Action [] aIn)
		{
			if (aIn == null || aIn.Length == 0)
			{
				RemoveMap( fbIn );
			}
			else
			{
				m_hdKeyMappings[fbIn] = new ArrayList( aIn );
			}
		}

		public void SetMap(FireflyButton fbIn, Action aIn)
		{
			if (aIn == null)
			{
				RemoveMap( fbIn );
			}
			else
			{
				ArrayList al = new ArrayList( );
				al.Add(aIn);
				m_hdKeyMappings[fbIn] = al;
			}
		}

		public Action [] GetMap(FireflyButton fbIn)
		{
			if (m_hdKeyMappings.Contains(fbIn))
			{
				ArrayList al = (ArrayList)m_hdKeyMappings[fbIn];
				// Each call returns a new array, so callers changing it do not alter the stored
				// list; unmapped buttons get an empty array rather than null.
				return (Action [] )al.ToArray(typeof(Action));
			}
			else
			{
				return new Action[]{ };
			}
		}

		/// <summary>
		/// Clears descriptions together with the mappings, but leaves the no-display list and the
		/// profile-wide flag as they are.
		/// </summary>
		public void ClearMap()
		{
			ClearDescriptions();
			m_hdKeyMappings.Clear();
		}

		/// <summary>
		/// Removing a mapping also drops its description, keeping descriptions tied to mapped
		/// buttons.
		/// </summary>
		public void RemoveMap(FireflyButton fbIn)
		{
			RemoveDescription(fbIn);
			m_hdKeyMappings.Remove(fbIn);
		}

		public bool ContainsMap(FireflyButton fbIn)
		{
			return m_hdKeyMappings.Contains(fbIn);
		}

		/// <summary>
		/// Do all actions registered for the pressed button.
		/// </summary>
		/// <returns>true if at least one action is performed</returns>
		protected virtual bool ExecuteActions(IntPtr ipHwnd, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			bool bPerformedAction = false;

			Action[] aActions = GetMap(fbIn);
			if (aActions != null && aActions.Length > 0)
			{
				foreach( Action a in aActions )
				{
					a.Execute(ipHwnd, fbIn, fbsIn);
					// Each later action receives the window that is in the foreground after the
					// previous one ran, so an action that switches windows sends the remaining
					// actions to the new window.
					ipHwnd = Win32.GetForegroundWindow();
				}
				// Set whenever the button has at least one action, even if an action did nothing;
				// an exception thrown by Execute propagates and stops the remaining actions.
				bPerformedAction = true;
			}

			return bPerformedAction;
		}

		/// <summary>
		/// Implementations report through the ref parameters whether to show the OSD, the text to
		/// show and whether any action ran.
		/// </summary>
		public abstract void Execute( IntPtr ipHwnd, FireflyButton fbIn, FireflyButtonState fbsIn, ref bool bShowOSD, ref string sDescription, ref bool bPerformedAction);

		/// <summary>
		/// Returns whether the profile claims the window and, in iStrength, how strongly;
		/// ProfileCollection.GetCurrent picks the highest strength.
		/// </summary>
		public abstract bool IsMyWindow(string sWindowText, string sClassName, string sFileName, out int iStrength);
	}

	/// <summary>
	/// A set of mappings for a program.
	/// </summary>
	public class Profile : ProfileBase
	{
		/// <summary>
		/// Identifier rules; one matching rule is enough for IsMyWindow, and the strongest match
		/// sets the strength.
		/// </summary>
		protected ArrayList m_alIdentifiers = null;

		/// <summary>
		/// Loads from the document's root element; SetXmlElement throws ArgumentException when no
		/// identifier could be read.
		/// </summary>
		public Profile(XmlDocument xdIn) : this()
		{
			SetXmlElement( xdIn.DocumentElement );
		}

		public Profile()
		{
			m_alIdentifiers = new ArrayList();
		}

		public Profile(string sNameIn) : base(sNameIn)
		{
			m_alIdentifiers = new ArrayList();
		}

		public XmlElement GetXmlElement(XmlDocument xdIn)
		{
			// Produces the element that LoadXml reads: Name and ShowOSD attributes, one Identifier
			// child per rule, then one Actions child per mapped button.
			XmlElement xeProfile = xdIn.CreateElement("Profile" );
			Xml.PutType( xeProfile, this.GetType() );

			xeProfile.SetAttribute("Name", m_sName);
			xeProfile.SetAttribute("ShowOSD", m_bShowOSD.ToString());

			foreach (Identifier i in m_alIdentifiers )
			{
				xeProfile.AppendChild( i.GetXmlElement(xdIn) );
			}

			AddActionsListXML(xdIn, xeProfile);

			return xeProfile;
		}

		protected void AddActionsListXML(XmlDocument xdIn, XmlElement xeParent)
		{
			XmlElement xeButton;
			
			Action [] aActions;
			foreach ( FireflyButton fbIn in this.m_hdKeyMappings.Keys)
			{
				xeButton = xdIn.CreateElement("Actions" );
				xeButton.SetAttribute("Button",fbIn.ToString());
				xeButton.SetAttribute("Description", this.GetDescription( fbIn ));
				// ShowOSD is written only for hidden buttons; on load a missing attribute leaves
				// the button's OSD state alone.
				if ( m_alNoDisplay.Contains( fbIn ) )
				{
					xeButton.SetAttribute("ShowOSD", false.ToString());
				}
				aActions = GetMap(fbIn);
				if (aActions != null)
				{
					foreach ( Action a in aActions )
					{
						if( a != null )
						{
							xeButton.AppendChild( a.GetXmlElement(xdIn) );
						}
					}
					xeParent.AppendChild( xeButton );
				}
			}
		}

		/// <summary>
		/// Unlike DefaultProfile, a Profile must end up with at least one identifier, since
		/// IsMyWindow over an empty list never matches.
		/// </summary>
		public virtual void SetXmlElement(XmlElement xeIn)
		{
			LoadXml( xeIn );

			if ( m_alIdentifiers.Count == 0)
			{
				throw new ArgumentException("The incoming xml does not have any target identification information");
			}
		}

		protected void LoadXml( XmlElement xeIn)
		{
			Xml.CheckType(xeIn, this.GetType() );

			// Mappings and identifiers are reset so that reloading replaces them rather than
			// appending to them.
			m_hdKeyMappings.Clear();
			m_alIdentifiers.Clear();

			m_sName = xeIn.GetAttribute("Name");
			string s = xeIn.GetAttribute("ShowOSD");
			try
			{
				// A missing or unparsable ShowOSD attribute falls back to true.
				m_bShowOSD = bool.Parse(s);
			}
			catch
			{
				m_bShowOSD = true;
			}


			//load the outermost Identifier
			AddIdentifier(xeIn);
			
			//load the inner sublevel Identifiers
			foreach (XmlElement xeIdentifier in xeIn.SelectNodes("Identifier") )
			{
				// The root element itself was tried first; Profile elements written by
				// GetXmlElement carry no identifier attributes, so AddIdentifier drops that
				// attempt and only these Identifier children count.
				AddIdentifier(xeIdentifier );
			}

			//loop thru all actions
			foreach( XmlElement xeAction in xeIn.SelectNodes("Actions") )
			{
				// Actions elements without a Button attribute are ignored.
				if (xeAction.HasAttribute("Button"))
				{
					try
					{
						// Parsed case-insensitively; an unknown button name throws, and the whole
						// Actions element is logged and skipped.
						FireflyButton fbIn = (FireflyButton)Enum.Parse( typeof( FireflyButton), xeAction.GetAttribute("Button"),true);

						ArrayList alActions = new ArrayList();

						s = xeAction.GetAttribute("ShowOSD");
						if (s != null && s != "")
						{
							// An unparsable ShowOSD value here also aborts this button's whole
							// Actions element.
							SetShowOSD( fbIn, bool.Parse(s) );
						}

						// The description is stored before the actions, so if no child action
						// loads, the SetMap below removes the description again.
						SetDescription( fbIn, xeAction.GetAttribute("Description") );

						//store all actions
						for(int i = 0; i < xeAction.ChildNodes.Count; i++)
						{
							try
							{
								// A child that is not an element, such as a comment node, fails
								// this cast and is skipped by the empty catch. So is any action
								// whose type cannot be resolved, lacks a parameterless constructor
								// or rejects its XML.
								XmlElement xeSingleAction = (XmlElement)xeAction.ChildNodes.Item(i);

								Action sa = null;
								// Xml.GetType also receives this profile's namespace; if
								// Type.GetType yields null, the GetConstructor call below throws
								// and the action is skipped.
								Type t = Type.GetType( Xml.GetType(xeSingleAction, this.GetType().Namespace) );

								sa = (Action)t.GetConstructor(new Type[]{}).Invoke(new object[]{});
								
								sa.SetXmlElement( xeSingleAction );

								alActions.Add( sa );
							}
							catch{}
						}

						// Replaces any existing list for the button; an empty list removes the
						// mapping instead.
						this.SetMap( fbIn, (Action[])alActions.ToArray( typeof(Action)) );
					}
					catch(Exception e)
					{
						AppException.PrintException( e);				
					}
				}
			}
		}

		public override bool IsMyWindow(string sWindowText, string sClassName, string sFileName, out int iStrength)
		{
			// Strength stays 0 when nothing matches, and an identifier with only empty strings
			// also scores 0, so such an identifier alone never makes the profile match.
			iStrength = 0;
			// loop thru all the indetification constraints, if there are any
			// false means that it was not this profile
			int iIntStrength;
			foreach( Identifier ident in m_alIdentifiers )
			{
				iIntStrength = 0;
				// The bool result is not needed, because a failed match leaves iIntStrength at 0.
				// Example: identifiers scoring 7 and 18 give iStrength 18.
				ident.IsSameWindow( sWindowText, sClassName, sFileName, out iIntStrength );
				if ( iStrength < iIntStrength ) 
				{
					iStrength = iIntStrength;
				}
			}

			//return true if the window fit
			return iStrength > 0;
		}

		public override void Execute(IntPtr ipHwnd, FireflyButton fbIn, FireflyButtonState fbsIn, ref bool bShowOSD, ref string sDescription, ref bool bPerformedAction)
		{
			// Outputs are reset first, so values passed in by the caller never come back out.
			bShowOSD = false;
			sDescription = string.Empty;

			bPerformedAction = ExecuteActions( ipHwnd, fbIn, fbsIn );
			
			if (!bPerformedAction)
			{
				// With no actions the OSD stays off, but the caller still gets a description.
				sDescription = Name + ": No Action";
				return;
			}

			// construct OSD information if the 'OSD' flag is true
			bShowOSD = GetShowOSD( fbIn );
			// An empty button description still produces the name followed by a colon and a space.
			if (bShowOSD)
			{
				string sShortDesc = GetDescription( fbIn );
				sDescription = Name + ": " + sShortDesc;
			}
		}

		/// <summary>
		/// Identifiers that fail to construct, such as all-blank ones, are dropped silently.
		/// </summary>
		protected void AddIdentifier( XmlElement xeIn )
		{
			try
			{
				m_alIdentifiers.Add( new Identifier( xeIn ) );
			}
			catch{}
		}

		public void AddIdentifier( string sWindowText, string sClassName, string sFileName )
		{
			// Unlike the XML path, a blank identifier throws here and reaches the caller.
			m_alIdentifiers.Add( new Identifier(sWindowText, sClassName, sFileName) );
		}

		public Identifier [] GetIdentifiers( )
		{
			return (Identifier [])m_alIdentifiers.ToArray(typeof(Identifier));
		}
	}

	/// <summary>
	/// Profile that may have no identifiers; it is run through its own Execute overload, which has
	/// an extra bIsMyWindow output.
	/// </summary>
	public class DefaultProfile : Profile
	{
		public static void LoadDefaultProfile( out DefaultProfile dpOut, string sName)
		{
			dpOut = null;

			try
			{
				// Path is the profiles directory, the name and the shared profile extension joined
				// with no separator, so the directory string must supply any separator.
				FileInfo fi = new FileInfo(Firefly.FireflyProfilesDirectory + sName + RalnoVia.Apps.Shared._profileExtension);
				// On any exception the error is logged with the name and dpOut stays null, so
				// callers have to check it.
				XmlDocument xd = Xml.WaitForFile( fi.FullName );
				
				dpOut = new DefaultProfile(xd);
				// Name and Source are set after loading, so sName replaces any Name attribute read
				// from the XML.
				dpOut.Name = sName;
				dpOut.Source = fi;
			}
			catch ( Exception e)
			{
				AppException.PrintException(e, sName);
			}
        }

		public DefaultProfile(XmlDocument xd) : base(xd)
		{
		}

		/// <summary>
		/// Sets bIsMyWindow true without checking the window; unlike Profile.Execute, it leaves the
		/// description empty when no action ran or the button has no description.
		/// </summary>
		public void Execute(IntPtr ipHwnd, FireflyButton fbIn, FireflyButtonState fbsIn, ref bool bShowOSD, ref string sDescription, ref bool bIsMyWindow, ref bool bPerformedAction)
		{
			bIsMyWindow = true;
			bShowOSD = false;
			sDescription = string.Empty;

			bPerformedAction = ExecuteActions( ipHwnd, fbIn, fbsIn );
			if ( bPerformedAction )
			{
				// construct OSD information if the 'show OSD' flag is true
				bShowOSD = GetShowOSD( fbIn );
				if (bShowOSD)
				{
					string sNameTmp, sDescTmp;
					sDescTmp = GetDescription( fbIn );
					if (sDescTmp.Length > 0)
					{
						sNameTmp = Name;
						if (sNameTmp.Length == 0)
						{
							// Falls back to the class name, e.g. DefaultProfile, when Name is
							// empty.
							sNameTmp = this.GetType().Name;
						}
						sDescription = sNameTmp + ": " + sDescTmp;
					}
				}
			}
		}

		/// <summary>
		/// Skips the identifier check of Profile.SetXmlElement, so a default profile with no
		/// identifiers still loads; its IsMyWindow then returns false.
		/// </summary>
		public override void SetXmlElement(XmlElement xeIn)
		{
			LoadXml( xeIn );
		}

		public void Save( string sFilename )
		{
			XmlDocument xd = new XmlDocument();

			// Built outside the try, so an exception from an action's GetXmlElement reaches the
			// caller instead of being logged.
			XmlElement xeProfile = GetXmlElement(xd);

			try
			{
				xd.AppendChild( xeProfile );

				// No extension is added here, so for LoadDefaultProfile to find the file by name,
				// sFilename must already end with the extension it appends.
				string tmp = Firefly.FireflyProfilesDirectory + sFilename;

				Xml.WaitForFileSave(xd, tmp);
			}
			catch( Exception e )
			{
				AppException.PrintException(e);
			}
		}
	}

	/// <summary>
	/// One window-matching rule: class name, file name and window text patterns, each with its own
	/// comparison mode; an empty pattern matches anything.
	/// </summary>
	public class Identifier
	{
		public enum IdentifierComparerType
		{
			Exact,
			Contains,
			StartsWith,
			EndsWith,
			CaseInsensitiveExact,
			CaseInsensitiveContains,
			CaseInsensitiveStartsWith,
			CaseInsensitiveEndsWith
		}

		private string m_sClassName = "";

		private string m_sWindowText = "";

		private string m_sFileName = "";

		private IdentifierComparer m_icClassName = null;

		private IdentifierComparer m_icWindowText = null;

		private IdentifierComparer m_icFileName = null;

		/// <summary>
		/// Read from and written to XML, and counted as content by the XML constructor's blank
		/// check, but IsSameWindow does not use it.
		/// </summary>
		private uint m_uiWindowOrder = 0;

		public uint WindowOrder
		{
			get
			{
				return m_uiWindowOrder;
			}
			set
			{
				m_uiWindowOrder = value;
			}
		}

		public string FileName
		{
			set
			{
				m_sFileName=value;
			}
			get
			{
				return m_sFileName;
			}
		}

		public string WindowText
		{
			get
			{
				return m_sWindowText;
			}
			set
			{
				m_sWindowText = value;
			}
		}

		public string ClassName
		{
			get
			{
				return m_sClassName;
			}
			set
			{
				m_sClassName = value;
			}
		}

		public IdentifierComparerType FileNameComparer
		{
			get
			{
				return m_icFileName.Type;
			}
			set
			{
				m_icFileName = new IdentifierComparer(value);
			}
		}


		public IdentifierComparerType WindowTextComparer
		{
			get
			{
				return m_icWindowText.Type;
			}
			set
			{
				m_icWindowText = new IdentifierComparer(value);
			}
		}

		public IdentifierComparerType ClassNameComparer
		{
			get
			{
				return m_icClassName.Type;
			}
			set
			{
				m_icClassName = new IdentifierComparer(value);
			}
		}

		/// <summary>
		/// Defaults are Contains for class name and window text and CaseInsensitiveContains for
		/// file name.
		/// </summary>
		public Identifier()
		{
			if (m_icClassName == null)
			{
				ClassNameComparer = IdentifierComparerType.Contains;
			}
			if (m_icFileName == null)
			{
				FileNameComparer  = IdentifierComparerType.CaseInsensitiveContains ;
			}
			if (m_icWindowText == null)
			{
				WindowTextComparer = IdentifierComparerType.Contains;
			}
		}

		public Identifier(string sWindowText, string sClassName, string sFileName) : this()
		{
			ClassName = sClassName;
			WindowText = sWindowText;
			FileName = sFileName;
			// At least one string must be non-empty; WindowOrder is not considered here, unlike in
			// the XML constructor.
			if (FileName.Length == 0 && WindowText.Length == 0 && ClassName.Length == 0)
			{
				throw new Exception("All Identifiers are blank");
			}
		}


		public Identifier(XmlElement xeIn) : this()
		{
			ClassName = xeIn.GetAttribute("ClassName");
			WindowText = xeIn.GetAttribute("WindowText");
			FileName = xeIn.GetAttribute("FileName");
			

			try
			{
				// A missing or unknown comparer name leaves the default from the parameterless
				// constructor.
				ClassNameComparer = (IdentifierComparerType)Enum.Parse(typeof(IdentifierComparerType), xeIn.GetAttribute("ClassNameComparer"), true);
			}
			catch{}

			try
			{
				WindowTextComparer = (IdentifierComparerType)Enum.Parse(typeof(IdentifierComparerType), xeIn.GetAttribute("WindowTextComparer"), true);
			}
			catch{}

			try
			{
				FileNameComparer = (IdentifierComparerType)Enum.Parse(typeof(IdentifierComparerType), xeIn.GetAttribute("FileNameComparer"), true);
			}
			catch{}

			try
			{
				// Parsed with the invariant culture; a missing value leaves WindowOrder at 0.
				WindowOrder = UInt32.Parse(xeIn.GetAttribute("WindowOrder"),NumberFormatInfo.InvariantInfo);

			}
			catch{}


			// A nonzero WindowOrder on its own lets an otherwise blank identifier load.
			if (WindowOrder == 0 && FileName.Length == 0 && WindowText.Length == 0 && ClassName.Length == 0)
			{
				throw new Exception("All Identifiers are blank");
			}
		}


		/// <summary>
		/// Writes every field, including the comparers and WindowOrder, so the XML constructor can
		/// restore the rule.
		/// </summary>
		public void GetXmlElement(XmlElement xeIdentifier)
		{
			xeIdentifier.SetAttribute("ClassName",ClassName);
			xeIdentifier.SetAttribute("WindowText",WindowText);
			xeIdentifier.SetAttribute("FileName",FileName);

			xeIdentifier.SetAttribute("ClassNameComparer",ClassNameComparer.ToString());
			xeIdentifier.SetAttribute("WindowTextComparer",WindowTextComparer.ToString());
			xeIdentifier.SetAttribute("FileNameComparer",FileNameComparer.ToString());
			xeIdentifier.SetAttribute("WindowOrder",WindowOrder.ToString());
		}

		public XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement xeIdentifier = xdIn.CreateElement("Identifier" );
			GetXmlElement( xeIdentifier );
			return xeIdentifier;
		}

		public bool IsSameWindow(string sWindowText, string sClassName, string sFileName)
		{
			int iStrength;
			return IsSameWindow(sWindowText, sClassName, sFileName, out iStrength);
		}

		public bool IsSameWindow(string sWindowText, string sClassName, string sFileName, out int iStrength)
		{
			// a value of zero will be returned on 'no match' or 'zero strength match'
			iStrength = 0;

			// class name
			if (this.ClassName.Length == 0 || m_icClassName.Compare(this.ClassName, sClassName) == 0)
			{
				// file name
				if (this.FileName.Length == 0 || m_icFileName.Compare(this.FileName, sFileName) == 0)
				{
					// window text
					if (this.WindowText.Length == 0 || m_icWindowText.Compare(this.WindowText, sWindowText) == 0)
					{
						// Every non-empty pattern matched; strength is the summed pattern length,
						// so more specific rules win. Example: class pattern Notepad (7) plus file
						// pattern notepad.exe (11) gives 18.
						iStrength = this.ClassName.Length + this.FileName.Length + this.WindowText.Length;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// IComparer over two strings, where x is the pattern and y the window's actual value; it
		/// returns 0 on a match and otherwise a culture-sensitive CompareTo of the original
		/// strings, so callers test only for 0.
		/// </summary>
		private class IdentifierComparer : IComparer
		{
			private IdentifierComparerType m_ict;

			public int Compare(object x, object y)
			{
				string s1 = (string)x;
				string s2 = (string)y;

				switch (this.m_ict)
				{
					case IdentifierComparerType.Exact:
						return s2.CompareTo(s1);
					case IdentifierComparerType.Contains:
						// Example: pattern pad matches Notepad but not NOTEPAD, which needs
						// CaseInsensitiveContains.
						if (s2.IndexOf( s1 ) >= 0)
							return 0;
						else
							return s2.CompareTo(s1);
					case IdentifierComparerType.EndsWith:
						if (s2.EndsWith(s1) )
							return 0;
						else
							return s2.CompareTo(s1);
					case IdentifierComparerType.StartsWith:
						if (s2.StartsWith(s1) )
							return 0;
						else
							return s2.CompareTo(s1);
					case IdentifierComparerType.CaseInsensitiveExact:
						// Both sides are lowered with the current culture before comparing.
						return s2.ToLower().CompareTo(s1.ToLower());
					case IdentifierComparerType.CaseInsensitiveContains:
						if (s2.ToLower().IndexOf( s1.ToLower() ) >= 0)
							return 0;
						else
							return s2.CompareTo(s1);
					case IdentifierComparerType.CaseInsensitiveEndsWith:
						if (s2.ToLower().EndsWith(s1.ToLower()) )
							return 0;
						else
							return s2.CompareTo(s1);
					case IdentifierComparerType.CaseInsensitiveStartsWith:
						if (s2.ToLower().StartsWith(s1.ToLower()) )
							return 0;
						else
							return s2.CompareTo(s1);
				}
				// Any value outside the enum counts as a match.
				return 0;
			}

			public IdentifierComparerType Type
			{
				set
				{
					m_ict = value;
				}
				get
				{
					return m_ict;
				}
			}

			public IdentifierComparer(IdentifierComparerType ict)
			{
				m_ict = ict;
			}
		
		}//class IdentifierComparer
	}//class Identifier

	/// <summary>
	/// Profile backed by an object created by reflection from an assembly file; matching and button
	/// handling go to that object's IsMyWindow and ExecuteActions methods.
	/// </summary>
	public class PluginProfile : ProfileBase
	{
		protected object m_oPluginApp;

		public PluginProfile(string sNameIn) : base(sNameIn)
		{
			// sNameIn is both the profile name and the assembly path; CreateInstance returns null
			// when there is no type pluginApp.pluginApp, and the profile then never matches.
			System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(sNameIn);
			m_oPluginApp = asm.CreateInstance("pluginApp.pluginApp");
		}

		public override bool IsMyWindow(string sWindowText, string sClassName, string sFileName, out int iStrength)
		{
			if ( m_oPluginApp == null )
			{
				iStrength = 0;
				return false;
			}
			else
			{
				// The plugin's IsMyWindow is called with no arguments; a true result gets strength
				// int.MaxValue, which beats any Identifier-based profile in GetCurrent.
				object oResult = m_oPluginApp.GetType().GetMethod("IsMyWindow").Invoke(m_oPluginApp, new object[]{});
				iStrength = int.MaxValue;
				return (bool)oResult;
			}
		}

		protected bool ExecuteActions(FireflyButton fbIn, FireflyButtonState fbsIn, ref bool bShowOSD, ref string sDescription)
		{
			sDescription = string.Empty;
			bShowOSD = false;

			if ( m_oPluginApp == null )
			{		
				return false;
			}

			// Button and state are passed as int values.
			System.Object oArg1 = (int)fbIn;
			System.Object oArg2 = (int)fbsIn;
			// The plugin must return an object array with the show-OSD bool first and the
			// description string second.
			object[] oaResult = (object[])m_oPluginApp.GetType().GetMethod("ExecuteActions").Invoke(m_oPluginApp, new object[]{oArg1,oArg2});
			
			bShowOSD = (bool)oaResult[0];
			if (bShowOSD)
			{
				sDescription = (string)oaResult[1];
			}
			// The show flag also serves as the performed-action result, so a plugin action with
			// the OSD off reports that no action ran.
			return bShowOSD;
		}

		public override void Execute(IntPtr ipHwnd, FireflyButton fbIn, FireflyButtonState fbsIn, ref bool bShowOSD, ref string sDescription, ref bool bPerformedAction)
		{
			// ipHwnd is not passed on to the plugin.
			bPerformedAction = ExecuteActions( fbIn, fbsIn, ref bShowOSD, ref sDescription );
		}
	}


	/// <summary>
	/// Profiles keyed by lower-cased path or name; GetCurrent scores them against a window and
	/// Execute runs the winner.
	/// </summary>
	public class ProfileCollection : IXmlAccessors
	{
		private HybridDictionary hdProfiles = null;

		public ProfileCollection()
		{
			hdProfiles = new HybridDictionary();
		}

		public void Add( ProfileBase p, string sPath )
		{
			// Keys are lower-cased, so adding under a path that differs only in case replaces the
			// earlier profile.
			hdProfiles[sPath.ToLower()] = p;
		}

		public bool Remove( string sPath )
		{
			if ( hdProfiles.Contains( sPath.ToLower() ) )
			{
				hdProfiles.Remove( sPath.ToLower() );
				return true;
			}
			return false;
		}

		public void Clear()
		{
			hdProfiles.Clear();
		}

		public ProfileBase GetCurrent( IntPtr ipHwnd )
		{
			string sFileName, sWindowText, sClassName;
			Win32.GetWindowInfo( ipHwnd, out sWindowText, out sClassName, out sFileName );

			//find the best match for the window
			int iBestStrength = 0;
			ProfileBase pBest = null;
			foreach (ProfileBase p in hdProfiles.Values )
			{
				//compare
				int iStrength = 0;
				// Only a strictly greater strength replaces the best, so zero-strength claims
				// never win and ties keep whichever profile the dictionary enumerates first.
				if (p.IsMyWindow(sWindowText, sClassName, sFileName, out iStrength ) && iStrength > iBestStrength)
				{
					pBest = p;
					iBestStrength = iStrength;
				}
			}

			// Null when no profile scored above zero.
			return pBest;

		}

		public void Execute(IntPtr ipHwnd, FireflyButton fbIn, FireflyButtonState fbsIn, ref bool bShowOSD, ref string sDescription, ref bool bFoundWindow, ref bool bPerformedAction)
		{
			bPerformedAction = bFoundWindow = false;

			ProfileBase pBest = GetCurrent(ipHwnd);
			
			// When nothing matched, bShowOSD and sDescription are left as the caller passed them.
			bFoundWindow = pBest != null;//success

			if ( bFoundWindow )
			{
				pBest.Execute(ipHwnd, fbIn, fbsIn, ref bShowOSD, ref sDescription, ref bPerformedAction);	
			}
		}

		public XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement xeProfileCollection = xdIn.CreateElement("ProfileCollection" );
			Xml.PutType( xeProfileCollection, this.GetType() );

			foreach ( ProfileBase pb in hdProfiles.Values )
			{
				// Only Profile instances, DefaultProfile included, are written; PluginProfile
				// entries are skipped.
				Profile p = pb as Profile;
				if ( p != null )
				{
					xeProfileCollection.AppendChild( p.GetXmlElement(xdIn) );
				}
			}
			return xeProfileCollection;
		}

		public void SetXmlElement(XmlElement xeIn)
		{
			Xml.CheckType( xeIn, this.GetType() );
			hdProfiles.Clear();

			// Each child is loaded as a plain Profile keyed by its Name; a child that fails, for
			// example one without identifiers, is logged and skipped.
			foreach( XmlElement xeProfile in xeIn )
			{
				try
				{
					Profile p = new Profile( );
					p.SetXmlElement( xeProfile );
					Add( p, p.Name );
				}
				catch( Exception e )
				{
					AppException.PrintException(e);
				}
			}
		}
	}

	/// <summary>
	/// SetXmlElement consumes the element that GetXmlElement produces.
	/// </summary>
	public interface IXmlAccessors
	{
		XmlElement GetXmlElement( XmlDocument xdIn );

		void SetXmlElement( XmlElement xeIn );
	}

	public enum MouseActionType
	{
		Up,
		Down,
		Left,
		Right,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight,
		None,
		ClickLeft,
		ClickRight,
		DoubleClickLeft,
		DoubleClickRight
	}

	public enum SpecialKeyActionType
	{
		None,
		Down,
		Up
	}
}
