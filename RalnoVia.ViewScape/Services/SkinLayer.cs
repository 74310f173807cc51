using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Xml;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Services
{
	using RalnoVia.Serialization;

	/// <summary>Prototype manages named-based prototypes.</summary>
	public class Prototype
	{
		/// <summary>Handle for prototype name</summary>
		public static readonly DependencyProperty NameProperty =
			DependencyProperty.RegisterAttached("Name",
			typeof(string),
			typeof(Prototype),
			string.Empty);

		/// <summary>Sets the 'Name' attached property</summary>
		public static void SetName(DependencyObject d, string name)
		{ d.SetValue(NameProperty, name); }

		/// <summary>Gets the 'Name' attached property</summary>
		public static string GetName(DependencyObject d)
		{ return d.GetValue(NameProperty) as string; }

		/// <summary>Handle for prototype based name</summary>
		public static readonly DependencyProperty BasedOnProperty =
			DependencyProperty.RegisterAttached("BasedOn",
			typeof(string),
			typeof(Prototype),
			string.Empty);

		/// <summary>Sets attached prototype.</summary>
		public static void SetBasedOn(DependencyObject d, string basedOn)
		{ 
			if (d == null)
				throw new ArgumentNullException("d");

			// set the default properties based on prototype
			object obj = SingletonSkinLayer.Instance.DefaultsFor(d.GetType(), basedOn);
			if (obj != null)
				SkinLayer.SetDefaultProperties(d, obj);
		}
	}

	/// <summary>Attribute to specify DefaultSkinnable property</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
	public class DefaultSkinnableAttribute : Attribute
	{
	}

	/// <summary>SkinStore stores default settings for properties</summary>
	public class SkinDefaults : IAddChild, IUriContext
	{
		/// <summary>SkinDefault constructor</summary>
		public SkinDefaults() { _table = new Hashtable(); }

		#region IAddChild Members
		void IAddChild.AddChild(object child)
		{ 
			if (child == null)
				return;

			string prototypeName = string.Empty;
			DependencyObject dependencyObject = child as DependencyObject;
			if (dependencyObject != null)
				prototypeName = Prototype.GetName(dependencyObject);
			
			SetDefaultsFor(child.GetType(), prototypeName, child);
		}

		void IAddChild.AddText(string text) { }
		#endregion

		#region Key class
		private class Key
		{
			#region Constructor
			public Key(string name, Type ownerType)
			{
				_name = name;
				_ownerType = ownerType;
				_hashCode = _name.GetHashCode() ^ _ownerType.GetHashCode();
			}
			#endregion

			#region Override Methods
			public override bool Equals(object obj)
			{
				Key key = (Key)obj;
				if (object.ReferenceEquals(_ownerType, key._ownerType) && _name.Equals(key._name))
					return true;
				return false;
			}
			public override int GetHashCode() { return _hashCode; }
			#endregion

			#region Members
			private int _hashCode;
			private string _name;
			private Type _ownerType;
			#endregion
		}
		#endregion

		#region IUriContext Members

		/// <summary>Base URI</summary>
		public string BaseUri
		{
			get { return _baseUri; }
			set { _baseUri = value; }
		}

		#endregion

		#region Public Methods
		/// <summary>Sets default value of a specific OwnerType and PrototypeName to value</summary>
		/// <param name="type">OwnerType</param>
		/// <param name="value">Value value</param>
		public void SetDefaultsFor(Type type, object value) { SetDefaultsFor(type, null, value); }


		/// <summary>Sets default value of a specific OwnerType and PrototypeName to value</summary>
		/// <param name="type">OwnerType</param>
		/// <param name="prototypeName">Prototype name</param>
		/// <param name="value">Value value</param>
		public void SetDefaultsFor(Type type, string prototypeName, object value)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (prototypeName == null)
				prototypeName = string.Empty;

			Key key = new Key(prototypeName, type);
			_table[key] = value; 
		}

		/// <summary>Get default value of a specific OwnerType</summary>
		/// <param name="type">OwnerType</param>
		/// <returns>Value object</returns>
		public object GetDefaultsFor(Type type) { return GetDefaultsFor(type, null); }

		/// <summary>Get default value of a specific OwnerType and PrototypeName</summary>
		/// <param name="type">OwnerType</param>
		/// <param name="prototypeName">Prototype name</param>
		/// <returns>Value object</returns>
		public object GetDefaultsFor(Type type, string prototypeName)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (prototypeName == null)
				prototypeName = string.Empty;

			Key key = new Key(prototypeName, type);
			return _table[key];
		}

		/// <summary>Include a skin defaults file at path</summary>
		/// <param name="path">Full path to .xaml skin defaults file</param>
		public void IncludeDefaults(string path)
		{
			// save the base uri because the include file may differ, and we'll
			// need to restore the saved working directory
			string baseUri = _baseUri;
			try
			{
				Parser.LoadFile(path, this);
			}
			catch {}
			_baseUri = baseUri;
		}

		/// <summary>Clears the store.</summary>
		public void Clear() { _table.Clear(); }
		#endregion

		#region Members
		private Hashtable _table;
		private string _baseUri;
		#endregion
	}

	/// <summary>SkinLayer maintains graphics for the application.</summary>
	public class SkinLayer : IDisposable, IUriContext
	{
		#region Constructor
		/// <summary>Create a SkinLayer object.</summary>
		public SkinLayer()
		{
			_images = new Hashtable();
			_meshes = new Hashtable();
			_skinDefaults = new SkinDefaults();
			_fontName = string.Empty;
			_screenPath = string.Empty;
		}
		#endregion

		#region Properties
		private const string _IMAGE_ID = "Image";
		private const string _MESH_ID = "Mesh";
		private const string _YAW_ID = "Yaw";
		private const string _PITCH_ID = "Pitch";
		private const string _ROLL_ID = "Roll";
		private const string _SCREENPATH_ID = "ScreenPath";
		private const string _PATH_TAG = "Path";
		private const string _FONT_ID = "DefaultFont";
		private const string _FONT_NAME_TAG = "Name";
		private const string _FONT_STYLE_TAG = "Style";
		private const string _DEFAULTS_ID = "SkinDefaults";
		/// <summary>Name of default font</summary>
		public string DefaultFont { get { return _fontName; } }
		/// <summary>Style of default font</summary>
		public FontStyle DefaultFontStyle { get { return _fontStyle; } }
		/// <summary>Path of default screens file</summary>
		public string ScreenPath { get { return _screenPath; } }
		#endregion

		#region Members
		private Hashtable _images;
		private Hashtable _meshes;
		private string _fontName;
		private FontStyle _fontStyle = FontStyle.Bold;
		private string _screenPath;
		private string _skinsDirectory;
		private string _baseUri;
		private SkinDefaults _skinDefaults;
		#endregion

		/// <summary>Get and set the base URI</summary>
		public string BaseUri
		{
			get { return _baseUri; }
			set { _baseUri = value; }
		}
	
		#region Methods
		/// <summary>Initializes the SkinLayer.</summary>
		/// <param name="config">File name of the skins configuration file e.g. "skins-default.xml"</param>
		/// <param name="skinsDir">Full path to the skins directory</param>
		public void Initialize(string config, string skinsDir)
		{
			if (config == null)
			{
				System.Diagnostics.Trace.WriteLine("SkinLayer was initialized with a null config file");
				return; //this may quietly mask a problem!, but w/o, we throw exceptions in app.cs 
			}
			if (!File.Exists(config))
			{
				System.Diagnostics.Trace.WriteLine("SkinLayer was initialized with an empty config file");
				return; //Just use the default settings
			}
			if (skinsDir == null)
				throw new NullReferenceException("Skins directory cannot be null");
			if (!Directory.Exists(skinsDir))
				throw new ApplicationException("Skins directory '" + skinsDir + "' was not found");

			_skinsDirectory = skinsDir;
			_baseUri = Path.GetDirectoryName(config);
			try
			{
				XmlDocument configDoc = new XmlDocument();
				configDoc.XmlResolver = null;
				configDoc.Load(config);
				XmlElement screenPathElem = (XmlElement)configDoc.GetElementsByTagName( _SCREENPATH_ID ).Item(0);
				if (screenPathElem != null)
					_screenPath = screenPathElem.GetAttribute(_PATH_TAG);
				foreach (XmlElement imageElem in configDoc.GetElementsByTagName( _IMAGE_ID ))
				{
					SkinImage dispTex = new SkinImage(imageElem, _skinsDirectory);
					if (!_images.ContainsKey(dispTex.Id)) 
					{
						_images.Add(dispTex.Id, dispTex);
					}
				}

				foreach (XmlElement meshElem in configDoc.GetElementsByTagName( _MESH_ID ))
				{
					SkinMesh dispMesh = new SkinMesh(meshElem, _skinsDirectory);
					if (!_meshes.ContainsKey(dispMesh.Id)) 
					{
						_meshes.Add(dispMesh.Id, dispMesh);
					}
				}
				
				XmlElement fontElem = (XmlElement)configDoc.GetElementsByTagName( _FONT_ID ).Item(0);
				if (fontElem == null)
					System.Diagnostics.Trace.WriteLine("SkinLayer could not find a valid font");
				else
				{
					this._fontName = fontElem.GetAttribute( _FONT_NAME_TAG );
					string fontStyleString = fontElem.GetAttribute( _FONT_STYLE_TAG );

					// may not have style.  keep the default
					if (fontStyleString != string.Empty)
					{
						try
						{
							this._fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), fontStyleString, true);
						}
						catch {}
					}
				}

				LoadSkinDefaults(configDoc);
			}
			catch (XmlException)
			{
				System.Diagnostics.Trace.WriteLine("SkinLayer had trouble parsing the XML skin config file");
			}
		}

		/// <summary>Initializes device.</summary>
		/// <param name="dev">Direct3D device</param>
		public void InitializeDeviceObjects(Microsoft.DirectX.Direct3D.Device dev)
		{
		}

		/// <summary>Releases device.</summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
		}

		/// <summary>Get a texture from the skin by ID.</summary>
		/// <param name="id">Id</param>
		/// <param name="baseUri">Base path to texture</param>
		/// <param name="tex">Texture</param>
		/// <returns>The texture and bool if it was actually full retrieved</returns>
		public CacheStatus Get(string id, string baseUri, out SSTexture tex)
		{
			tex = null;
			if (id == null)
				return CacheStatus.NotFound;

			SSTexture texture = null;
			bool doneLoading = false;

			// check images
			if (_images.ContainsKey(id))
			{
				// found match in images
				SkinImage dispTex = (SkinImage) _images[id];

				// make sure textures tagged Exists="0" return null
				if (!dispTex.Exists) return CacheStatus.NotFound;

				// prefix the skins directory to the path
				string path = _skinsDirectory;
				path = System.IO.Path.Combine(path, dispTex.Path);
				doneLoading = SingletonTextureCache.Instance.Get(path, out texture);
			}

			// for images: try as absolute path in images dir and relative path in images dir
			if (texture == null)
			{
				// relative path, pick up the file in the same directory
				string img_path;
				try
				{
					img_path = Path.Combine(baseUri, id);
					if (!File.Exists(img_path))
						img_path = id;  //use the path contained in index.xml
				}
				catch
				{
					img_path = id; 
				}
				doneLoading = SingletonTextureCache.Instance.Get(img_path, out texture);
			}
			tex = texture;

			if (doneLoading)
				return CacheStatus.Found;
			else
				return CacheStatus.Loading;
		}

		/// <summary>Get a mesh from the skin by ID.</summary>
		/// <param name="id">Id</param>
		/// <param name="baseUri">Mesh "url" to grab relative meshes</param>
		/// <param name="mesh">Mesh</param>
		/// <returns>Bool to tell if it couldn't find the mesh</returns>
		public bool Get(string id, string baseUri, out SSMesh mesh)
		{
			mesh = null;
			if (id == null || id == string.Empty)
				return false;

			SSMesh meshReturn = null;
			bool doneLoading = false;

			// check meshes
			if (_meshes.ContainsKey(id))
			{
				// found match in meshes
				SkinMesh dispMesh = (SkinMesh) _meshes[id];

				// make sure textures tagged Exists="0" return null
				if (!dispMesh.Exists) 
					return false;

				// prefix the skins directory to the path
				string path = _skinsDirectory;
				path = System.IO.Path.Combine(path, dispMesh.Path);
				doneLoading = SingletonMeshCache.Instance.Get(path, out meshReturn);
				if (meshReturn != null)
				{
					// set the roll, pitch, & yaw
					meshReturn.Yaw = dispMesh.Yaw;
					meshReturn.Pitch = dispMesh.Pitch;
					meshReturn.Roll = dispMesh.Roll;
				}
			}

			// for meshes: try as absolute path in meshes dir and relative path in meshes dir
			if (meshReturn == null)
			{
				// relative path, pick up the file in the same directory
				string mesh_path;
				mesh_path = System.IO.Path.Combine(baseUri, id);
				doneLoading = SingletonMeshCache.Instance.Get(mesh_path, out meshReturn);
			}
			mesh = meshReturn;
			return doneLoading;
		}

		/// <summary>Get skin defaults for a specific type</summary>
		/// <param name="type">The type of object to get defaults for</param>
		/// <returns>The defaults for the type, null if they don't exist</returns>
		public object DefaultsFor(Type type) { return _skinDefaults.GetDefaultsFor(type); }

		/// <summary>Get skin defaults for a specific object</summary>
		/// <param name="obj">The object to get defaults for</param>
		/// <returns>The defaults for the object, null if they don't exist</returns>
		public object DefaultsFor(object obj) { return _skinDefaults.GetDefaultsFor(obj.GetType()); }

		/// <summary>Get skin defaults for a specific type with a prototype name</summary>
		/// <param name="type">The type of object to get defaults for</param>
		/// <param name="prototypeName">The prototype name to get defaults for</param>
		/// <returns>The defaults for the type, null if they don't exist</returns>
		public object DefaultsFor(Type type, string prototypeName) { return _skinDefaults.GetDefaultsFor(type, prototypeName); }

		/// <summary>Get skin defaults for a specific object with a prototype name</summary>
		/// <param name="obj">The object to get defaults for</param>
		/// <param name="prototypeName">The prototype name to get defaults for</param>
		/// <returns>The defaults for the object, null if they don't exist</returns>
		public object DefaultsFor(object obj, string prototypeName) { return _skinDefaults.GetDefaultsFor(obj.GetType(), prototypeName); }

		/// <summary>Includes the defaults of a .xaml file into the defaults table</summary>
		/// <param name="path">Absolute path to .xaml file whose defaults to include</param>
		public void IncludeDefaults(string path) { _skinDefaults.IncludeDefaults(path); }


		/// <summary>Sets default properties of an object to prototype's properties</summary>
		/// <param name="instance">Instance to set default properties</param>
		/// <param name="prototype">Properties to set to default</param>
		public static void SetDefaultProperties(object instance, object prototype)
		{
			// marked default skinnable properties
			const BindingFlags flags = BindingFlags.Public|BindingFlags.Instance;

			PropertyInfo[] properties = instance.GetType().GetProperties(flags);
			foreach (PropertyInfo property in properties)
			{
				object[] attributes = property.GetCustomAttributes(typeof(DefaultSkinnableAttribute), true);
				if (attributes.Length > 0 && property.CanRead)
				{
					// find corresponding prototype defaults property
					PropertyInfo propertyToMatch = prototype.GetType().GetProperty(property.Name, property.PropertyType);

					if (propertyToMatch != null)
					{
						object defaults = propertyToMatch.GetValue(prototype, null);
						if (defaults != null)
						{
							// don't allow two properties to share an object!
							if (Type.GetTypeCode(property.PropertyType) != TypeCode.Object || property.PropertyType.IsValueType)
							{
								try { property.SetValue(instance, defaults, null); }
								catch (Exception) {}
							} 
							else
							{
								object copy;
								// Brushes can only be set once.  This is usually ourDefault, but may be screenpaths' ApplyProperties.
								if (property.CanWrite)
									copy = Activator.CreateInstance(property.PropertyType);
								else
									copy = property.GetValue(instance, null);

								// it's a user defined object.  recurse!
								if (copy != null)
								{
									SetDefaultProperties(copy, defaults);

									// write Defaults to copy
									if (property.CanWrite)
										property.SetValue(instance, copy, null);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>Loads the skin defaults from configDoc</summary>
		/// <param name="configDoc">Root xml of .xml configuration file.</param>
		private void LoadSkinDefaults(XmlDocument configDoc)
		{
			XmlElement pathElement = configDoc.GetElementsByTagName(_DEFAULTS_ID).Item(0) as XmlElement;
			if (pathElement != null)
			{
				string pathString = pathElement.GetAttribute(_PATH_TAG);
				if (pathString != string.Empty)
					Parser.LoadFile(System.IO.Path.Combine(_baseUri, pathString), _skinDefaults);
			}
		}

		/// <summary>Disposes of SkinLayer resources</summary>
		public void Dispose()
		{
			_images.Clear();
			_meshes.Clear();
			_skinDefaults.Clear();
			_fontName = string.Empty;
			_screenPath = string.Empty;
		}
		#endregion
	}

	/// <summary>SingletonSkinLayer is a singleton implementation of SkinLayer</summary>
	public sealed class SingletonSkinLayer : SkinLayer
	{
		/// <summary>SingletonSkinLayer constructor</summary>
		public SingletonSkinLayer() { }

		/// <summary>Singleton instance</summary>
		public static readonly SkinLayer Instance = new SkinLayer();
	}
}
