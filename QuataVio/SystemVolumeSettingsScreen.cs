/*
 * Builds a two-item settings list: a mute option and a volume item. It keeps the mute option in
 * step with the sound cache in both directions. Choosing an option sets the cache's SystemMute
 * from the option's string value, and a SystemVolumeChanged event from the cache selects the
 * matching option. Exit keys play the cancel sound and close the screen.
 */
using System;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
  public class SystemVolumeSettingsScreen : ScreenBase
  {
    /// <summary>
    /// Stored as the mute item's ConfigName so the volume-change handler can find that item in the
    /// list.
    /// </summary>
    const string _SYSTEM_MUTE_ID = "SystemMute";
    const string _SYSTEM_MUTE_TEXT = "System Mute";
    const string _SOUNDON_TEXT = "Sound On";
    const string _SOUNDOFF_TEXT = "Sound Off";
    const string _SYSTEM_VOLUME_TEXT = "System Volume";

    GenericList _menu;
    public GenericList Menu { get { return _menu; } }

    VolumeListItem _systemVolume;
    public VolumeListItem SystemVolume { get { return _systemVolume; } }

    System.Collections.ArrayList _exitKeys = new System.Collections.ArrayList();
    public string ExitKeys { set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); } }

    public SystemVolumeSettingsScreen()
    {
      _menu = new GenericList();
      Add(_menu);
      _menu.Focus();

      BuildSystemVolumeSettings();

      // Added after the menu is built; the ExitKeys setter can then replace this list.
      _exitKeys.AddRange(GlobalKeys.Exit);

      SingletonSoundCache.Instance.SystemVolumeChanged += new SoundCache.VolumeEventHandler(SingletonSoundCache_SystemVolumeChanged);
    }

    public override void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      base.OnKeyDown(sender, e);  // execute any standard key processing
      if (e.Handled)
        return;

      if (_exitKeys.Contains(e.KeyData))
      {
        SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
        RaiseExitEvent();
        e.Handled = true;
      }
    }

    private void BuildSystemVolumeSettings()
    {
      OptionListItem systemMute = new OptionListItem();
      systemMute.Text = _SYSTEM_MUTE_TEXT;
      systemMute.ConfigName = _SYSTEM_MUTE_ID;
      // Option values are bool.ToString results ("False" for sound on, "True" for sound off), so
      // they parse back with Boolean.Parse and match Sound.GetMute().ToString().
      systemMute.AddSelectorItem(_SOUNDON_TEXT, false.ToString());
      systemMute.AddSelectorItem(_SOUNDOFF_TEXT, true.ToString());
      // Starts from the current system mute state, not from a stored setting.
      systemMute.Selector.SelectedValue = Sound.GetMute().ToString();
      systemMute.SelectorValueChanged += new SelectorValueChangedEventHandler(SystemMute_SelectorValueChanged);
      _menu.AddItem(systemMute);

      _systemVolume = new VolumeListItem();
      _systemVolume.Text = _SYSTEM_VOLUME_TEXT;
      _menu.AddItem(_systemVolume);
    }

    protected void SystemMute_SelectorValueChanged(Object o, SelectorValueChangedEventArgs args)
    {
      try
      {
        // A value that does not parse is ignored and leaves the mute state unchanged.
        bool theValue = System.Boolean.Parse(args.SelectedValue);
        SingletonSoundCache.Instance.SystemMute = theValue;
      }
      catch (Exception)
      {
      }
    }

    protected void SingletonSoundCache_SystemVolumeChanged(Object o, VolumeEventArgs args)
    {
      // Finds the mute option by its ConfigName and updates only the first match; the volume item
      // is left alone.
      foreach(BaseListItem item in _menu.Items)
      {
        OptionListItem optionItem = item as OptionListItem;
        if (optionItem != null && optionItem.ConfigName == _SYSTEM_MUTE_ID)
        {
          // Selects "True" or "False" to match the event's Mute flag.
          optionItem.Selector.SelectedValue = args.Mute.ToString();
          break;
        }
      }
    }
  }
}
