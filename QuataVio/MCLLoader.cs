/*
 * Builds one menu item per MCL file found by Shared.GetMCLFiles and enumerates over them. Each
 * file is loaded as XML. The root element's name and startimage attributes become the item's label
 * and image, and its url becomes the arguments of a ShowScreen action that opens the Spotlight
 * screen. Files that fail to load are logged and left out.
 */
using System;
using System.Collections;
using System.Xml;



using RalnoVia.Action;
using RalnoVia.Apps;
using RalnoVia.Menus;
using RalnoVia.OEM;
using RalnoVia.Registration;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;


namespace RalnoVia.BeyondMedia
{
	public class MCLLoader : IEnumerable
	{
		const string _SPOTLIGHT_SCREEN = "Spotlight";

		ArrayList _mcls;

		public MCLLoader()
		{
			_mcls = new ArrayList();

			// Find the MCL files
			ArrayList MCLFiles = Shared.GetMCLFiles();

			// Create a menu item for each MCL
			if (MCLFiles.Count < 1)
				return;

			foreach (System.IO.FileInfo fileInfo in MCLFiles)
			{
				MenuItem menuItem = LoadMenuItem(fileInfo);
				if (menuItem == null)
					Logging.WriteLog("MCLLoader was unable to load a MCL from file: " + fileInfo.FullName);
				else
					_mcls.Add(menuItem);
			}
		}

		/// <summary>
		/// Returns null for a missing file or any parse failure. A null from DeserializeMCL makes
		/// the Id assignment throw, so that case is also logged and returns null.
		/// </summary>
		public static MenuItem LoadMenuItem(System.IO.FileInfo info)
		{
			if (info == null)
				return null;

			if (!info.Exists)
				return null;

			try
			{			
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(info.FullName);

				MenuItem item = DeserializeMCL(doc.DocumentElement);
				item.Id = info.Name;
				return item;
			}
			catch (Exception e)
			{
				Logging.WriteLog("MCLLoader encountered an exception: " + e.ToString());
			}

			return null;
		}

		static MenuItem DeserializeMCL(XmlNode mcl)
		{
			MenuItem item = new MenuItem();

			// Read info about the mcl
			try
			{
				item.Label = mcl.Attributes["name"].Value;
				item.Image = mcl.Attributes["startimage"].Value;
			}
			catch (Exception e)
			{
				Logging.WriteLog("DeserializeMCL encountered an exception: " + e.ToString());
				return null;
			}

			// Define what happens when you select this item
			ShowScreen action = new ShowScreen();
			action.Screen = _SPOTLIGHT_SCREEN;
			// Unlike name and startimage, a missing url attribute throws out of this method;
			// LoadMenuItem catches and logs it.
			action.ScreenArgs = mcl.Attributes["url"].Value;
			item.Action = action;

			return item;
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return _mcls.GetEnumerator();
		}

		#endregion
	}
}
