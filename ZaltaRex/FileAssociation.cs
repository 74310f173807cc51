namespace RalnoVia.BeyondMedia.SetupWizard
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	using Microsoft.Win32;

	using RalnoVia.ViewScape.Input;
	using RalnoVia.ViewScape.Services;
	using RalnoVia.ViewScape.Widgets;
	using RalnoVia.Util;

	#region FileClass Class
	/// <summary>
	/// FileClass is used to represent common file types that OBRALIX
	/// wants to associate itself with.
	/// </summary>
	public class FileClass
	{
		#region Member Fields
		private string _registeredFileClass = string.Empty;
		private string _displayName = string.Empty;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public FileClass()
		{

		}
		#endregion

		#region Properties
		/// <summary>
		/// RegisteredFileClass
		/// </summary>
		public string RegisteredFileClass
		{
			get { return _registeredFileClass; }
			set { _registeredFileClass = ( value== null)? string.Empty: value; }
		}

		/// <summary>
		/// DisplayName
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = (value == null)? string.Empty: value; }
		}
		#endregion

	}
	#endregion

	#region FileAssociation Class
	/// <summary>
	/// FileAssociation
	/// This class represents an extension and it's associated file class
	/// in regards to the user's current configuration.
	/// </summary>
	public class FileAssociation
	{

		#region Member Fields
		private string _extension = string.Empty;
		private string _contentType = string.Empty;
		private string _dotExtension = string.Empty;
		private string _currentFileClass = string.Empty;
		private string _perceivedType = string.Empty;
		private string _currentTypeName = string.Empty;
		private string _configuredFileClass = string.Empty;
		private string _otherExtensions = string.Empty;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public FileAssociation()
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Extension
		/// This method also populates the rest of the fields used by this class,
		/// except ConfiguredFileClass.
		/// </summary>
		public string Extension 
		{
			get { return _extension; }
			set 
			{
				//Set the extension parameter.
				_extension = (value == null)? string.Empty: value;
				_dotExtension = _extension;
 
				//Get the FileClass and PerceivedType
				if(_extension  == string.Empty)
				{
					_currentFileClass = string.Empty;
				}
				else
				{
					if(_extension[0]!= '.')
					{
						_dotExtension = '.' + _extension;
					}
					RegistryKey checkOpen = Registry.ClassesRoot.OpenSubKey(_dotExtension);
					if(checkOpen != null)
					{
						_currentFileClass = checkOpen.GetValue("") as string;
						_perceivedType = checkOpen.GetValue("PerceivedType") as string;
						_contentType = checkOpen.GetValue("Content Type") as string;
						checkOpen.Close();

						ConfigureAssociationsPage.SHFILEINFO shfi;

						//Always use Windows the Grand Old (Ugly) Way.
						IntPtr result = ConfigureAssociationsPage.SHGetFileInfo("file" + _dotExtension,
							0x80u /* FILE_ATTRIBUTE_NORMAL */,
							out shfi,
							Marshal.SizeOf(typeof(ConfigureAssociationsPage.SHFILEINFO)),
							0x410u /* SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES */);
						if(result.ToInt32() != 0)
							_currentTypeName = shfi.szTypeName;
					}
					else
					{
						_currentFileClass = string.Empty;
						_perceivedType = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// OtherExtensions
		/// </summary>
		public string OtherExtensions
		{
			get {return _otherExtensions;}
			set {_otherExtensions = (value == null)? string.Empty: value;}
		}

		/// <summary>
		/// DotExtension
		/// This is used to avoid adding a dot every time we want to query for
		/// something.
		/// </summary>
		public string DotExtension 
		{
			get {return _dotExtension;}
		}

		/// <summary>
		/// CurrentFileClass
		/// This is the file class that the  extension  is currently associated 
		/// with, or null if it's unregistered.
		/// </summary>
		public string CurrentFileClass 
		{
			get { return _currentFileClass; }
		}

		/// <summary>
		/// PerceivedType
		/// This is the perceived type, should it exist, of the current file class.
		/// </summary>
		public string PerceivedType
		{
			get { return _perceivedType; }
		}

		/// <summary>
		/// CurrentTypeName
		/// This is the type name that a file with this extension currently has.
		/// </summary>
		public string CurrentTypeName
		{
			get { return _currentTypeName; }
		}

		/// <summary>
		/// ConfiguredFileClass
		/// This is the file class that the extension will be associated with.
		/// If ConfiguredFileClass is empty, then this file class is it's CurrentFileClass.
		/// </summary>
		public string ConfiguredFileClass 
		{
			get 
			{ 
				return (_configuredFileClass == string.Empty)
					? _currentFileClass : _configuredFileClass; 
			}
			set { _configuredFileClass = (value == null)? string.Empty: value;}
		}
		#endregion

	}
	#endregion

	#region FileAssociationListItem Class
	/// <summary>
	/// FileAssociationListItem
	/// This class represents an item in the file association list for
	/// the third page of the wizard.
	/// </summary>
	public class FileAssociationListItem : CheckBoxListItem
	{
		#region Member Fields
		private Rectangle _iconBounds;
		private string _extension = string.Empty;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public FileAssociationListItem()
		{
			//Apply defaults.
			if(this.GetType() == typeof(FileAssociationListItem))
				ApplyDefaults();
		}

		/// <summary>
		/// Sets the text and the file extension.
		/// </summary>
		/// <param name="extension">Specifies a file extension for this item</param>
		public FileAssociationListItem(string text, string extension): base(text)
		{
			this._extension = extension;

			//Apply defaults.
			if(this.GetType() == typeof(FileAssociationListItem))
				ApplyDefaults();
		}
		#endregion

		#region Rendering Methods
		/// <summary>
		/// Renders this list item..
		/// </summary>
		public override void Render()
		{
			base.Render();

			if(_extension != string.Empty)
			{
				SSTexture tex;
				SingletonThumbnailCache.Instance.Get(_extension, out tex);
				DrawTextureToScale(tex, _iconBounds, 
					Color.FromArgb(WindowAlpha, Color.White), true);
			}
		}
		#endregion
	}
	#endregion
}
