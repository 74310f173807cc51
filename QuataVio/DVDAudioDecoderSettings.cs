/*
 * Builds, once in the constructor, a list of SettingValue pairs from the audio filters DVDPlayer
 * reports, each key cast to string as the label with its value kept as is, timed by
 * PerformanceMonitor and exposed only by enumeration.
 */
using System.Windows.Forms;
using System.Collections;

using RalnoVia.Apps;
using RalnoVia.Configuration;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

using RalnoVia.Performance;

namespace RalnoVia.BeyondMedia
{
  public class DVDAudioDecoderSettings : IEnumerable
  {
    public DVDAudioDecoderSettings()
    {
      using( new PerformanceMonitor( "Loading DVDAudioDecoderSettings" ) )
      {
        _items = new ArrayList();

        // A SortedList enumerates in key order, so the options come out sorted by name.
        SortedList decoders = DVDPlayer.GetAudioFilters();
        if ( decoders.Count > 0 )
        {
          foreach( DictionaryEntry decoder in decoders )
            _items.Add( new SettingValue( (string)decoder.Key, decoder.Value ) );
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
