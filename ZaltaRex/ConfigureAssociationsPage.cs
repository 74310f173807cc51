/*
 * Builds a wizard page that lists file types as groups of checkboxes. Each FileClass whose
 * perceived type appears among the associations becomes a heading row, followed by one row for
 * each association of that type. Load fills the list, and the click handlers keep each heading
 * consistent with its rows. Commit writes the checked state through Shared.AssociateFileType or
 * DissociateFileType, and SummarizeActions reports the checked extensions. The handlers and Commit
 * rely on the row order Load produces, where each heading is followed directly by its own rows
 * until the next heading.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using RalnoVia.Apps;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia.SetupWizard
{
	public class ConfigureAssociationsPage : WizardPage
	{
		/// <summary>
		/// Bit flags for the uFlags argument of SHGetFileInfo, combined with bitwise OR; LARGEICON
		/// is 0, so it applies whenever SMALLICON is not set.
		/// </summary>
		internal const uint SHGFI_ICON = 0x100;
		internal const uint SHGFI_DISPLAYNAME = 0x200;
		internal const uint SHGFI_TYPENAME = 0x400;
		internal const uint SHGFI_ATTRIBUTES = 0x800;
		internal const uint SHGFI_ICONLOCATION = 0x1000;
		internal const uint SHGFI_EXETYPE = 0x2000;
		internal const uint SHGFI_SYSICONINDEX = 0x4000;
		internal const uint SHGFI_LINKOVERLAY = 0x8000;
		internal const uint SHGFI_SELECTED = 0x00010000;
		internal const uint SHGFI_ATTR_SPECIFIED = 0x20000;
		internal const uint SHGFI_LARGEICON = 0x0;
		internal const uint SHGFI_SMALLICON = 0x1;
		internal const uint SHGFI_OPENICON = 0x2;
		internal const uint SHGFI_SHELLICONSIZE = 0x4;
		internal const uint SHGFI_PIDL = 0x8;
		internal const uint SHGFI_USEFILEATTRIBUTES = 0x10;
		internal const uint SHGFI_ADDOVERLAYS = 0x000000020;
		internal const uint SHGFI_OVERLAYINDEX = 0x000000040;

		/// <summary>
		/// File attribute bits for dwFileAttributes, which the shell uses in place of the disk when
		/// SHGFI_USEFILEATTRIBUTES is set.
		/// </summary>
		internal const uint FILE_ATTRIBUTE_READONLY = 0x00000001;
		internal const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;
		internal const uint FILE_ATTRIBUTE_SYSTEM = 0x00000004;
		internal const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
		internal const uint FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
		internal const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
		internal const uint FILE_ATTRIBUTE_TEMPORARY = 0x00000100;

		[DllImport("shell32.dll",CharSet=CharSet.Auto,EntryPoint="SHGetFileInfo")]
		static extern IntPtr SHGetFileInfoNative(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi,int cbFileInfo,uint uFlags);

		// Where shell32 is absent (Mono on Linux) there is no type name: 0, as when Windows finds none
		internal static IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi,int cbFileInfo,uint uFlags)
		{
			// psfi is an out parameter, so it must be assigned before any return; on other
			// platforms callers get a default struct whose strings are null.
			psfi = new SHFILEINFO();
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return IntPtr.Zero;
			return SHGetFileInfoNative(pszPath, dwFileAttributes, out psfi, cbFileInfo, uFlags);
		}
 
		/// <summary>
		/// Sequential layout with fixed 260- and 80-character buffers mirrors the native struct,
		/// whose size goes in cbFileInfo; CharSet.Auto selects the wide form on NT.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
			internal struct SHFILEINFO 
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string szTypeName;
		}

		public ConfigureAssociationsPage()
		{
			_associations = new ArrayList();
			_fileClasses = new Hashtable();
			_associationsMenu = new TextList();
			_associationsMenu.GridPadding = .01;
			_associationsMenu.VisibleItems = 7;
			_associationsMenu.X = 20;
			_associationsMenu.Y = 155;
			_associationsMenu.Width = 600;
			_associationsMenu.Height = 220;
			// This second assignment replaces the 7 set above, so the list shows four rows.
			_associationsMenu.VisibleItems = 4;
			Add(_associationsMenu);
			_associationsMenu.Focus();
			// Activation toggles the row in OnItemActivated, while direct clicks on a box reach
			// the handlers through the Click subscriptions made in Load.
			_associationsMenu.ItemActivated += new ItemActivatedEventHandler(OnItemActivated);
		}
		
		public TextList AssociationsMenu
		{
			get { return _associationsMenu; }
		}

		TextList _associationsMenu;

		public ArrayList Associations
		{
			get { return _associations; }
		}

		ArrayList _associations;
		
		public string AssociationFormatString
		{
			get { return _associationFormatString; }
			// Null becomes an empty format, which gives every association row an empty label.
			set { _associationFormatString = (value != null ? value : String.Empty); }
		}

		/// <summary>
		/// The arguments are {0} current type name, {1} extension and {2} dotted extension, so
		/// Extension "mp3" with type name "MP3 Audio" renders as "mp3 ( MP3 Audio )".
		/// </summary>
		string _associationFormatString = "{1} ( {0} )";

		/// <summary>
		/// Keyed by perceived-type string with FileClass values; Load, Commit and SummarizeActions
		/// find each association's class through its PerceivedType.
		/// </summary>
		public Hashtable FileClasses
		{
			get { return _fileClasses; }
		}

		Hashtable _fileClasses;

		public Color HeaderItemTextColor
		{
			get { return _headerItemTextColor; }
			set { _headerItemTextColor = value; }
		}
		/// <summary>
		/// Left as Color.Empty, the list's own colours stay on heading rows; the same holds for
		/// _itemTextColor on association rows.
		/// </summary>
		Color _headerItemTextColor;

		public Color ItemTextColor
		{
			get { return _itemTextColor; }
			set { _itemTextColor = value; }
		}
		Color _itemTextColor;

		public double CheckBoxPadding
		{
			get { return _checkBoxPadding; }
			set
			{
				// Only a real change raises the dirty event, so assigning the same value sends no
				// notification.
				if(_checkBoxPadding != value)
				{
					_checkBoxPadding = value;
					RaiseDirtyEvent();
				}
			}
		}
		double _checkBoxPadding = 0.3;

		bool ConfiguringFilesOfType(string type)
		{
			// Linear, case-sensitive scan that is true once any association has this perceived
			// type, so Load skips classes with nothing to show.
			foreach(FileAssociation association in _associations)
			{
				if(association.PerceivedType == type)
					return true;
			}
			
			return false;
		}
		
		//--section overridden methods--//

		public override void Load()
		{
			
			// Set after the first association row is added, so only that row is selected and a
			// heading is never the initial selection.
			bool highlight = false;
			
			// Hashtable enumeration order is unspecified, so groups appear in no fixed order,
			// though each heading is still followed by its own rows.
			foreach(DictionaryEntry pair in _fileClasses)
			{
				string type = pair.Key as string;
				FileClass fileClass = pair.Value as FileClass;
				if(type == null || type == String.Empty || fileClass == null
					|| !ConfiguringFilesOfType(type))
				{
					continue;
				}

				CheckBoxListItem heading
					= new CheckBoxListItem(fileClass.DisplayName, fileClass, _checkBoxPadding);
				heading.CheckBox.Click += new EventHandler(HeadingCheckBoxClicked);
				_associationsMenu.AddItem(heading);
				if(!_headerItemTextColor.IsEmpty)
				{
					heading.DefaultTextColor = _headerItemTextColor;
					heading.HighlightTextColor = _headerItemTextColor;
				}
				
				// Starts true and drops on any unchecked row, so a group whose rows are all
				// checked, or which has no rows, shows a checked heading.
				bool headingChecked = true;
								
				foreach(FileAssociation association in _associations)
				{
					// Rows without a dotted extension are left out of the list, and so out of
					// Commit and the summary.
					if(association.PerceivedType != type
						|| association.DotExtension == String.Empty)
					{
						continue;
					}
					
					FileAssociationListItem item = new FileAssociationListItem(
						string.Format(_associationFormatString,association.CurrentTypeName,association.Extension,association.DotExtension)
						,association.DotExtension);
					item.Value = association;
					item.CheckBoxPadding = _checkBoxPadding;
					item.CheckBox.Click += new EventHandler(ItemCheckBoxClicked);
					if(!_itemTextColor.IsEmpty)
					{
						item.DefaultTextColor = _itemTextColor;
						item.HighlightTextColor = _itemTextColor;
					}
					// A row starts checked when the association's configured class equals this
					// class's registered one.
					item.CheckBox.Checked
						= (association.ConfiguredFileClass == fileClass.RegisteredFileClass);
					if(!item.CheckBox.Checked)
						headingChecked = false;

					_associationsMenu.AddItem(item);
					if(!highlight)
					{
						// Count - 1 is the row just added.
						_associationsMenu.SelectedIndex = _associationsMenu.Items.Count - 1;
						highlight = true;
					}
				}
				heading.CheckBox.Checked = headingChecked;
				
			}
		}

		public override void Commit()
		{
			// Headings carry a FileClass Value and fail the first test, so only association rows
			// reach the write step.
			foreach(TextListItem listItem in _associationsMenu.Items)
			{
				FileAssociation association = listItem.Value as FileAssociation;
				if(association == null)
					continue;
				CheckBoxListItem item = listItem as CheckBoxListItem;
				if(item == null)
					continue;
				FileClass fileClass = _fileClasses[association.PerceivedType] as FileClass;
				if(fileClass == null)
					continue;

				if(item.CheckBox.Checked)
				{
					// Checked rows are written only when the association does not already point at
					// the registered class, so unchanged types cause no calls.
					if(association.CurrentFileClass != fileClass.RegisteredFileClass)
					{
						// OtherExtensions is comma-separated: "" splits to one empty entry and
						// "a,,b" leaves an empty middle, both skipped below. The dotted extension
						// is appended so the whole set is associated together.
						string[] otherExtensions = association.OtherExtensions.Split(',');
						ArrayList extensions = new ArrayList(otherExtensions);
						extensions.Add(association.DotExtension);
						foreach(string ext in extensions)
						{
							if(ext == String.Empty)
							{
								continue;
							}
							Shared.AssociateFileType(ext,fileClass.RegisteredFileClass);
						}
					}
				}
				else
				{
					// Unchecked rows are dissociated only when they currently point at this class,
					// so extensions set to another class are left alone.
					if(association.CurrentFileClass == fileClass.RegisteredFileClass)
					{
						string[] otherExtensions = association.OtherExtensions.Split(',');
						ArrayList extensions = new ArrayList(otherExtensions);
						extensions.Add(association.DotExtension);

						foreach(string ext in extensions)
						{
							if(ext == String.Empty)
								continue;
							Shared.DissociateFileType(ext);
						}
					}							
				}
			}
		}
		
		/// <summary>
		/// Lists every checked row, whether or not Commit would change it, and always returns true;
		/// when nothing is checked, no items are added.
		/// </summary>
		public override bool SummarizeActions(ArrayList items)
		{
			StringBuilder sb = new StringBuilder();
			foreach(TextListItem listItem in _associationsMenu.Items)
			{
				FileAssociation association = listItem.Value as FileAssociation;
				if(association == null)
					continue;
				CheckBoxListItem item = listItem as CheckBoxListItem;
				if(item == null)
					continue;
				FileClass fileClass = _fileClasses[association.PerceivedType] as FileClass;
				if(fileClass == null || !item.CheckBox.Checked)
					continue;

				// With rows mp3 (others "m3u") and wav, the text becomes "mp3, m3u, wav".
				if(sb.Length > 0)
					sb.Append(", ");
				sb.Append(association.Extension);
				string[] otherExtensions = association.OtherExtensions.Split(',');
				for(int i = 0; i < otherExtensions.Length; ++i)
				{
					if(otherExtensions[i] != String.Empty)
					{
						sb.Append(", ");
						sb.Append(otherExtensions[i]);
					}
				}
			}

			if(sb.Length == 0)
				return true;

			// Two blocks are added, a heading at indent 1 and the extension list at indent 2, each
			// followed by a break.
			TextPane.Indent indent1 = new TextPane.Indent(1);
			{
				TextPane.Font header
					= new TextPane.Font(Color.BurlyWood);
				header.AddText(_summaryFormat);
				indent1.AddItem(header);
			}
			items.Add(indent1);
			items.Add(new TextPane.Break());

			TextPane.Indent indent2 = new TextPane.Indent(2);
			{
				TextPane.Font text = new TextPane.Font(Color.Cornsilk);
				text.AddText(sb.ToString());
				indent2.AddItem(text);
			}
			items.Add(indent2);
			items.Add(new TextPane.Break());
			
			return true;
		}

		void OnItemActivated(object sender,ItemActivatedArgs args)
		{
			// Rows that are not CheckBoxListItem are ignored.
			CheckBoxListItem item = _associationsMenu.Items[args.ActivatedIndex] as CheckBoxListItem;
			if(item == null)
				return;
			// After toggling, the matching handler is called directly, so a heading pushes its
			// state down and a row updates its heading, as a click does.
			item.CheckBox.Checked = !item.CheckBox.Checked;
			if(item.Value is FileClass)
			{
				HeadingCheckBoxClicked(item.CheckBox,EventArgs.Empty);
			}
			else
			{
				ItemCheckBoxClicked(item.CheckBox,EventArgs.Empty);
			}
		}

		void ItemCheckBoxClicked(object sender,EventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if(checkBox == null)
				return;
			CheckBoxListItem item = null;
			CheckBoxListItem heading = null;
			// Walks rows in order while remembering the last heading seen, so when the clicked row
			// is found, heading is the one above it; the foreach cast expects every row to be a
			// CheckBoxListItem.
			foreach(CheckBoxListItem scanItem in _associationsMenu.Items)
			{
				if(scanItem.Value is FileClass)
				{
					heading = scanItem;
				}
				else if(scanItem.CheckBox == checkBox)
				{
					item = scanItem;
					break;
				}
			}
			if(item == null || heading == null)
				return;

			// Unchecking any row means the group is incomplete, so the heading clears without a
			// scan.
			if(!checkBox.Checked)
			{
				heading.CheckBox.Checked = false;
				return;
			}

			int baseIndex = _associationsMenu.Items.IndexOf(heading);
			bool allChecked = true;
			// Scans from the heading to the next heading or the list end; rows checked, unchecked,
			// checked leave the heading unchecked.
			for(int i = baseIndex + 1; i < _associationsMenu.Items.Count; ++i)
			{
				CheckBoxListItem scanItem = _associationsMenu.Items[i] as CheckBoxListItem;
				if(scanItem == null)
					continue;
				if(scanItem.Value is FileClass)
					break;
				if(!scanItem.CheckBox.Checked)
				{
					allChecked = false;
					break;
				}
			}
			heading.CheckBox.Checked = allChecked;
		}

		void HeadingCheckBoxClicked(object sender,EventArgs e)
		{
			// A direct cast, so a sender that is not a CheckBox throws.
			CheckBox checkBox = (CheckBox)sender;
			bool check = checkBox.Checked;

			// feeding turns on after the clicked heading, and the loop stops at the next heading,
			// so only that group's rows take the heading's new state.
			bool feeding = false;
			foreach(CheckBoxListItem item in _associationsMenu.Items)
			{
				if(item.CheckBox == checkBox)
				{
					feeding = true;
					continue;
				}
				if(feeding)
				{
					if(item.Value is FileClass)
						break;
					item.CheckBox.Checked = check;
				}
			}
		}
	}
}
