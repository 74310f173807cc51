/*
 * Describes skin resources read from XML elements. SkinMesh reads a path, an id and optional yaw,
 * pitch and roll angles, and SkinImage reads a path and an id. Both resolve the path under the
 * skins directory, record whether the file exists, and precache the existing ones in the mesh or
 * texture cache.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;

using Microsoft.DirectX;

using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class SkinMesh
	{
		const string _PATH_ID = "Path";
		const string _ID_ID   = "Id";
		const string _YAW_ID = "Yaw";
		const string _PITCH_ID = "Pitch";
		const string _ROLL_ID = "Roll";

		public string Id
		{
			get { return _id; }
		}
		public string Path
		{
			get { return _path; }
		}
		public float Yaw
		{
			get { return _yaw; }
		}
		public float Pitch
		{
			get { return _pitch; }
		}
		public float Roll
		{
			get { return _roll; }
		}
		public bool Exists
		{
			get { return _exists; }
		}

		string _path = null;
		string _id = null;
		float _yaw = 0.0f;
		float _pitch = 0.0f;
		float _roll = 0.0f;
		bool _exists = false;

		public SkinMesh(XmlElement xel, string skinsDir)
		{
			// Load from XML and save the data.
			_path = xel.GetAttribute(_PATH_ID);
			_id   = xel.GetAttribute(_ID_ID);
			// XmlElement.GetAttribute returns an empty string for a missing attribute, so absent
			// angles stay 0. A parse failure is logged, and angles not yet parsed when it happens
			// also stay 0.
			try
			{
				string strYaw = xel.GetAttribute(_YAW_ID);
				// Invariant culture means "1.5" parses the same whatever the machine's locale.
				if (strYaw != string.Empty)
					_yaw = Convert.ToSingle(strYaw, NumberFormatInfo.InvariantInfo); 
				string strPitch = xel.GetAttribute(_PITCH_ID);
				if (strPitch != string.Empty)
					_pitch = Convert.ToSingle(strPitch, NumberFormatInfo.InvariantInfo); 
				string strRoll = xel.GetAttribute(_ROLL_ID);
				if (strRoll != string.Empty)
					_roll = Convert.ToSingle(strRoll, NumberFormatInfo.InvariantInfo); 
			}
			catch(Exception ex)
			{
				Logging.WriteLog("Unable to load skin mesh '" + _id + "' angles:" + ex.ToString());
			}
			// Path.Combine returns Path unchanged when it is already rooted. Only files that exist
			// are precached, and Exists records that result.
			string path = System.IO.Path.Combine(skinsDir, Path);
			if(File.Exists(path) == false)
			{
				_exists = false;
			}
			else
			{
				_exists = true;
				SingletonMeshCache.Instance.Precache(path);
			}
		}
	}

	public class SkinImage
	{
		const string _PATH_ID = "Path";
		const string _ID_ID   = "Id";

		public string Id
		{
			get { return _id; }
		}
		public string Path
		{
			get { return _path; }
		}
		public bool Exists
		{
			get { return _exists; }
		}
		string _path = null;
		string _id = null;
		bool _exists = false;

		public SkinImage(XmlElement xel, string skinsDir)
		{
			// Load from XML and save the data.
			_path = xel.GetAttribute(_PATH_ID);
			_id   = xel.GetAttribute(_ID_ID);
			// Same existence check as SkinMesh, with the texture cache instead of the mesh cache.
			string path = System.IO.Path.Combine(skinsDir, Path);
			if(File.Exists(path) == false)
			{
				_exists = false;
			}
			else
			{
				_exists = true;
				SingletonTextureCache.Instance.Precache(path);
			}
		}
	}
}
