/*
 * Lists the skins found in the application's skins directory. Each file there whose extension is
 * exactly .xml and whose root element is BeyondMediaSkin becomes a SettingValue pairing its name
 * without extension, as the label, with its file name, as the value. The scan runs once, in the
 * constructor, under a PerformanceMonitor.
 */
using System.IO;
using System.Xml;
using System.Collections;

using RalnoVia.Apps;
using RalnoVia.Configuration;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

using RalnoVia.Performance;

namespace RalnoVia.BeyondMedia
{
  public class SkinFileSettings : IEnumerable
  {
    /// <summary>
    /// The XPath is evaluated against the document node, so it matches only when the root element
    /// has this name.
    /// </summary>
    private const string _XPATH_SKIN_NODE = "BeyondMediaSkin";

    public SkinFileSettings()
    {
      using( new PerformanceMonitor( "Loading SkinFileSettings" ) )
      {
        _items = new ArrayList();
        DirectoryInfo skinDirectoryInfo = new DirectoryInfo( RalnoVia.Apps.BeyondMedia.SkinsDirectory );
        // A missing skins directory leaves the list empty.
        if ( skinDirectoryInfo.Exists )
        {
          // Only files directly in the directory are read; subdirectories are not searched.
          FileInfo[] files = skinDirectoryInfo.GetFiles();
          foreach( FileInfo file in files )
          {
            if ( file.Extension == ".xml" )
            {
              // A file that cannot be read or parsed is skipped without error, so one broken file
              // does not stop the list.
              try
              {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load( file.FullName );
                XmlNode xmlSkinNode = xmlDoc.SelectSingleNode( _XPATH_SKIN_NODE );
                if ( xmlSkinNode != null )
                {
                  // For Blue.xml the label is Blue and the stored value is Blue.xml.
                  string skinName = Path.GetFileNameWithoutExtension( file.Name );
                  _items.Add( new SettingValue( skinName, file.Name ) );
                }
              }
              catch
              {
              }
            }
          }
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
