/*
 * Copies the settings menu items the plugin repository returns into a new ArrayList and enumerates
 * that copy, so items the repository gains later only appear in a new instance.
 */
using System.Collections;

using RalnoVia.Menus;
using RalnoVia.Configuration;

using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.BeyondMedia
{
  public class PluginSettingsMenuItems : IEnumerable
  {
    public PluginSettingsMenuItems()
    {
      _items = new ArrayList( SingletonPluginRepository.Instance.GetSettingsMenuItems() );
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
