/*
 * Builds menu items from the files in the BeyondMedia shortcuts directory the first time the
 * object is enumerated, and reuses that list afterwards. Each file becomes an item labelled with
 * its name without the extension; its image is a PNG icon cached in the shortcut icons directory,
 * and its action shell-executes the file. The separator flags are read only during that first
 * build.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using RalnoVia.Action;
using RalnoVia.Apps;
using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.Util.Helpers;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// This class will load an apps shortcut directory and create a menu of all
  /// the shortcuts dynamically.
	/// </summary>
  public class MainMenuShortcutsLoader : System.Collections.IEnumerable
  {
    /// <summary>
    /// Stays null until the first GetEnumerator call.
    /// </summary>
    ArrayList _items;
    bool _leadingSeparator = false;
    bool _trailingSeparator = false;

    public MainMenuShortcutsLoader()
    {
    }

    public bool LeadingSeparator
    {
      get { return _leadingSeparator; }
      set { _leadingSeparator = value; }
    }

    public bool TrailingSeparator
    {
      get { return _trailingSeparator; }
      set { _trailingSeparator = value; }
    }

    #region IEnumerable Members

    public System.Collections.IEnumerator GetEnumerator()
    {
      // The list is built only once, so later changes to the directory or to the separator flags
      // are not picked up.
      if (_items == null)
        Initialize();
      return _items.GetEnumerator();
    }

    #endregion

    private void Initialize()
    {
      _items = new ArrayList();

      // Search for any shortcuts
      string[] shortcuts = System.IO.Directory.GetFiles(RalnoVia.Apps.BeyondMedia.ShortcutsDirectory);
      foreach (string shortCut in shortcuts)
			{
        MenuItem item = new MenuItem();
        String label = System.IO.Path.GetFileNameWithoutExtension(shortCut);

        // The cache file is named after the label, so an existing PNG is reused without extracting
        // the icon again.
        String icon = System.IO.Path.Combine(RalnoVia.Apps.BeyondMedia.ShortcutIconsDirectory, label + ".png");
        // Extract the icon into our cache directory if it doesn't already exist
        if (!System.IO.File.Exists(icon))
        {
          Bitmap image = FileAndFolder.GetIcon(shortCut);
          // When no icon is extracted, nothing is written and the image path is empty, so
          // extraction is tried again on the next build.
          if (image != null)
          {
            image.Save(icon, ImageFormat.Png);
            image.Dispose();
          }
          else
            icon = string.Empty;
        }
        
        item.Label  = label;
        item.Id = shortCut;
        item.Image  = icon;
        item.Action = new ShellExecute(System.IO.Path.Combine( RalnoVia.Apps.BeyondMedia.ShortcutsDirectory, shortCut));

        _items.Add(item);
      }

      // Add in our leading and trailing separators
      if (_items.Count != 0)
      {
        if (_leadingSeparator)
        {
          MenuItem separator = new MenuItem();
          separator.IsSeparator = true;
          _items.Insert(0, separator);	
        }

        if (_trailingSeparator)
        {
          MenuItem separator = new MenuItem();
          separator.IsSeparator = true;
          _items.Add(separator);	
        }
      }
    }
  }
}
