/*
 * Runs full-screen DVD playback and holds two hidden prompt boxes: one shown when DVD playback is
 * not enabled, and one offering to retry with any DVD filters when opening fails. Activation opens
 * the player and sets the mini music HUD to its inactive mode; deactivation closes the file and
 * restores the HUD. OpenPlayer is reached from three places: from Activate, from the global
 * PlayDVD command (which first replaces ScreenArgs with the command data), and from a Yes in the
 * retry box. Every prompt answer raises the exit event except that Yes, which is stored in the
 * TryAnyDVDFilters config property.
 */
using System;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Web;

using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

using RalnoVia.Menus;
using RalnoVia.Action;
using RalnoVia.Commands;
using RalnoVia.Registration;

namespace RalnoVia.BeyondMedia
{
  public class DVDScreen : ScreenBase, IDisposable
  {
    /// <summary>
    /// Compared with the ID of the executed retry-box item; an item with this ID is handled as No
    /// and any other ID is handled as Yes.
    /// </summary>
    const int _NO_ID = 0;
    const string _NO_TEXT = "No";
    const string _YES_TEXT = "Yes";
    const string _OK_TEXT = "Ok";
    const string _TRIAL_HEADER = "Upgrade Beyond Media for DVD support with Dolby Digital sound.";
    const string _TRY_ANY_HEADER = "Your specified filters failed.  Would you like to try any DVD filters?";

    DVDPlayer _player = null;
    MenuBox _trialBox = null;
    MenuBox _tryAnyBox = null;

    public DVDPlayer DVDPlayer { get { return _player; } }
    public MenuBox TrialBox { get { return _trialBox; } }
    public MenuBox TryAnyBox { get { return _tryAnyBox; } }

    public DVDScreen() : base()
    {
      _player = new DVDPlayer();
      Add(_player);
      // The player takes focus so that it receives input while the screen is shown.
      _player.Focus();
      _player.Exit += new EventHandler(Player_Exit);

      _trialBox = new MenuBox();
      Add(_trialBox);
      // Both boxes start hidden and become visible only through PopUpTrialBox or PopUpTryAnyBox.
      _trialBox.Visible = false;
      _trialBox.Message = _TRIAL_HEADER;
      _trialBox.AddMenuItem(_OK_TEXT);
      _trialBox.Canceled += new MenuBoxEventHandler(OnTrialBoxCanceled);
      _trialBox.Executed += new MenuBoxEventHandler(OnTrialBoxExecuted);

      _tryAnyBox = new MenuBox();
      Add(_tryAnyBox);
      _tryAnyBox.Visible = false;
      _tryAnyBox.Message = _TRY_ANY_HEADER;
      _tryAnyBox.AddMenuItem(_NO_TEXT);
      _tryAnyBox.AddMenuItem(_YES_TEXT);
      _tryAnyBox.Canceled += new MenuBoxEventHandler(OnTryAnyBoxCanceled);
      _tryAnyBox.Executed += new MenuBoxEventHandler(OnTryAnyBoxExecuted);

      PaintChildrenOverOverlay = true;

      // These handlers sit on static commands and stay attached until DisposeCore, so they fire
      // even when this screen is not the one being shown.
      StandardCommands.Player.PlayDVD.Execute += new CommandExecuteHandler(PlayDVD_Execute);
      StandardCommands.Player.StopDVD.Execute += new CommandExecuteHandler(StopDVD_Execute);
    }

    public override void Activate()
    {
      base.Activate();
      SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.Inactive);
      OpenPlayer();
    }

    public override void Deactivate()
    {
      base.Deactivate();
      ClosePlayer();
      SingletonMiniMusicHud.Instance.Restore();
    }

    protected override void SetBoundsCore(int x, int y, int width, int height)
    {
      // The player fills the screen's whole rectangle and is resized before the base class applies
      // the same bounds to the screen.
      _player.Bounds = new Rectangle(x, y, width, height);
      base.SetBoundsCore(x, y, width, height);
    }

    protected override void DisposeCore()
    {
      // A failure to detach is logged rather than rethrown, so disposal still completes.
      base.DisposeCore();
      try
      {
        StandardCommands.Player.PlayDVD.Execute -= new CommandExecuteHandler(PlayDVD_Execute);
        StandardCommands.Player.StopDVD.Execute -= new CommandExecuteHandler(StopDVD_Execute);
      }
      catch (Exception e)
      {
        Logging.WriteLog("DVDScreen.Dispose failed to detach event handlers\r\n" + e);
      }
    }

    void OpenPlayer()
    {
      // When neither the feature flag nor the config flag allows playback, only the trial box is
      // shown and no file is opened.
      if (!ShouldPlayDVD())
      {
        PopUpTrialBox();
        return;
      }

      // ScreenArgs is used as the path; a value that is not a string reaches OpenFile as null.
      VideoPlayer.GraphBuildStatus status = _player.OpenFile(ScreenArgs as string);

      switch (status)
      {
        case VideoPlayer.GraphBuildStatus.OK:
          break;

        // indicates some issue with the file or the swith to success decoder filters
        // either way we shouldn't try any filters because it will only produce a modal dialog
        case VideoPlayer.GraphBuildStatus.WmpAssert:
          break;

        default:
          // The retry prompt appears only while TryAnyDVDFilters is off. After a Yes sets it on
          // and reopens, a second failure reaches this branch with the flag on, so the prompt does
          // not loop.
          if (ShouldTryAnyFilters())
          {
            // do nothing we would have passed in the second go around
          }
          else
          {
            PopUpTryAnyBox();
          }
          break;
      }
    }

    void ClosePlayer()
    {
      _player.CloseFile();
    }

    // We need to check to see if we should play DVD here because our main filter
    // could have been disabled
    bool ShouldPlayDVD()
    {
      // Both flags are read again on every open. Example: the feature is false and the config is
      // true, so playback is still attempted.
      bool shouldDisplayBeyondVideo = false;

      SingletonFeatureManager.Instance.GetFeatureAsBool("ShouldPlaybackDVD", out shouldDisplayBeyondVideo);
      if (shouldDisplayBeyondVideo)
      {
        Trace.WriteLine("DVD Screen found that the feature manager said DVD playback should be enabled");
        return true;
      }

      // If try any filters is on then let's try to play the dvd again
      if (ShouldTryAnyFilters())
      {
        Trace.WriteLine("DVD Screen found that TryAnyDVDFilters was set.");
        return true;
      }

      Trace.WriteLine("DVD Screen thinks we shouldn't try to play DVD.");
      return false;
    }

    bool ShouldTryAnyFilters()
    {
      bool bTryAnyFilters = false;

      // if the user said try this ask them to try any DVD stuff again.
      // it might have been changed while they where launching this in the 
      // system tray.
      SingletonConfig.Instance.GetPropertyAsBool("TryAnyDVDFilters", out bTryAnyFilters);

      return bTryAnyFilters;
    }

    void PopUpTrialBox()
    {
      // A box with zero width or height is treated as not skinned, so the message is logged and
      // nothing is shown; the screen stays open without a prompt.
      if (_trialBox.Bounds.Width < 1 || _trialBox.Bounds.Height < 1)
      {
        Logging.WriteLog("DVD Screen Trial Box is not skinned properly.  Unable to show options.");
        return;
      }
      _trialBox.FadeIn();
    }

    void PopUpTryAnyBox()
    {
      // The same size check as the trial box, with the same result: when it fails, no prompt and
      // no exit.
      if (_tryAnyBox.Bounds.Width < 1 || _tryAnyBox.Bounds.Height < 1)
      {
        Logging.WriteLog("DVD Screen Try Any Box is not skinned properly.  Unable to show options.");
        return;
      }
      _tryAnyBox.FadeIn();
    }

    void Player_Exit(object o, EventArgs e)
    {
      // The player's own exit is passed on as the screen's exit.
      RaiseExitEvent();
    }

    #region Command Handlers
    void PlayDVD_Execute(object sender, CommandExecuteArgs args)
    {
      string filename = null;

      // When args or Data is null, or Data is not a string, the filename stays null.
      if (args != null && args.Data != null)
      {
        filename = args.Data as string;
      }

      // ScreenArgs is overwritten, so later activations open this file until ScreenArgs changes
      // again.
      ScreenArgs = filename;
      OpenPlayer();
    }

    void StopDVD_Execute(object sender, CommandExecuteArgs args)
    {
      // If we get a request to stop the dvd playback and its the active screen then
      // exit
      if (Visible)
      {
        RaiseExitEvent();
      }
    }

    void OnTrialBoxCanceled(object sender, MenuBoxEventArgs e)
    {
      _trialBox.FadeOut();
      SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
      RaiseExitEvent();
    }

    /// <summary>
    /// The trial box has only the Ok item, so choosing it ends the same way as cancelling.
    /// </summary>
    void OnTrialBoxExecuted(object sender, MenuBoxEventArgs e)
    {
      _trialBox.FadeOut();
      SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
      RaiseExitEvent();
    }

    void OnTryAnyBoxCanceled(object sender, MenuBoxEventArgs e)
    {
      _tryAnyBox.FadeOut();
      SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
      RaiseExitEvent();
    }

    void OnTryAnyBoxExecuted(object sender, MenuBoxEventArgs e)
    {
      _tryAnyBox.FadeOut();
      // No stores "False", so the next failure shows this prompt again. Yes stores "True" and
      // reopens at once, which lets ShouldPlayDVD pass even when the feature flag is off.
      if (e.ID == _NO_ID)
      {
        SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
        SingletonConfig.Instance.SetProperty("TryAnyDVDFilters", false.ToString());
        RaiseExitEvent();
      }
      else
      {
        SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
        SingletonConfig.Instance.SetProperty("TryAnyDVDFilters", true.ToString());
        OpenPlayer();
      }
    }
    #endregion
  }
}
