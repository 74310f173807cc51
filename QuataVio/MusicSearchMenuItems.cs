/*
 * Offers one search menu item for each non-floppy drive whose root directory currently exists.
 * Each item runs SettingsMainMenuScreen.SearchForMusic with that drive as its argument. The items
 * are built once in the constructor and then only enumerated.
 */
using System;
using System.Collections;
using System.IO;

using RalnoVia.Action;
using RalnoVia.Configuration;

using RalnoVia.Menus;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia
{
  public class MusicSearchMenuItems : IEnumerable
  {
    public MusicSearchMenuItems()
    {
      _items = new ArrayList();
      ArrayList drives = MicrosoftWindows.GetNonFloppyDrives();
      foreach( string drive in drives )
      {
        DirectoryInfo directoryInfo = new DirectoryInfo( drive );
        // A drive whose root cannot be found gets no item, so the menu only shows the drives that
        // were ready when it was built.
        if ( directoryInfo.Exists )
        {
          MenuItem searchMenuItem = new MenuItem();
          searchMenuItem.Action = new ExecuteCommand( SettingsMainMenuScreen.SearchForMusic, drive );
          searchMenuItem.Label = "Search: " + drive;
          _items.Add( searchMenuItem );
        }
      }
    }

    #region IEnumerable Members
    public IEnumerator GetEnumerator()
    {
      return _items.GetEnumerator();
    }
    #endregion

    private ArrayList _items;
  }
}
