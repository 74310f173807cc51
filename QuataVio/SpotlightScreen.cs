/*
 * Hosts an embedded web panel as a full-screen screen and decides, key by key, whether input is
 * handled here or passed on to that panel. Activate builds a new panel and starts loading the
 * start URL. It also registers this screen as an application message filter, so raw key messages
 * become key events that are sent up through the parent; Deactivate undoes all of this. The
 * panel's events add the control to the player once the page is ready, replace it with an error
 * message if navigation fails, and close the screen on exit. Literal mode lets every key reach the
 * panel and switches itself off after a configurable idle period.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;

using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using static RalnoVia.ViewScape.Widgets.AppForm;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
  public class SpotlightScreen : ScreenBase, IMessageFilter
  {
    /// <summary>
    /// Shown on its own until the first page loads; when navigation fails, the failing URL is added
    /// after it.
    /// </summary>
    const string _ERROR_PREFIX = "Unable to load RalnoVia Spotlight location: ";
    const string _LOADING_TEXT = "Loading Spotlight...";

    SpotlightPanel _spotlight;

    TextWindow _statusMsg;
    public TextWindow StatusMsg { get  { return _statusMsg; }}

    /// <summary>
    /// Holds the page loaded on activation and the page at which Escape closes the screen instead
    /// of sending Backspace.
    /// </summary>
    string _startURL;
    public string StartURL
    {
      get { return _startURL; }
      set 
      { 
        // A null value, which includes any ScreenArgs that is not a string, falls back to the
        // SpotlightDefaultURL configuration value.
        if (value == null)
          SingletonConfig.Instance.GetPropertyAsString("SpotlightDefaultURL", out _startURL);
        else
          _startURL = value; 
      }
    }

    bool _literalModeEnabled;
    /// <summary>
    /// Time of the most recent literal-mode key event; FrameMove measures the idle timeout from
    /// here.
    /// </summary>
    DateTime _literalTime;
    /// <summary>
    /// While literal mode is on, OnKeyDown and OnKeyUp pass every key to the panel, and the setter
    /// keeps the panel's ShowKeyboard flag in step with it.
    /// </summary>
    public bool LiteralModeEnabled 
    {
      get { return _literalModeEnabled; }
      set 
      { 
        _literalModeEnabled = value; 
        // The panel exists only between Activate and Deactivate, so a value set outside that
        // window is not copied onto a panel.
        if (_spotlight != null)
          _spotlight.ShowKeyboard = value;
      }
    }

    const string _LITERAL_MODE_CONFIG = "LiteralModeTimeoutMs";
    ArrayList _navKeys;
    /// <summary>
    /// Each key-list setter passes the current list and the new text to ParseKeys and keeps
    /// whatever list it returns.
    /// </summary>
    public string NavKeys { set { _navKeys = InputHelpers.ParseKeys(_navKeys, value); } }

    ArrayList _enableLiteralModeKeys;
    public string EnableLiteralModeKeys { set { _enableLiteralModeKeys = InputHelpers.ParseKeys(_enableLiteralModeKeys, value);} }

    ArrayList _exitKeys;
    public string ExitKeys { set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value);} }

    ArrayList _playKeys;
    public string PlayKeys { set { _playKeys = InputHelpers.ParseKeys(_playKeys, value); } }

    ArrayList _togglePauseKeys;
    public string TogglePauseKeys { set { _togglePauseKeys = InputHelpers.ParseKeys(_togglePauseKeys, value); } }

    ArrayList _stopKeys;
    public string StopKeys { set { _stopKeys = InputHelpers.ParseKeys(_stopKeys, value); } }

    ArrayList _fastForwardKeys;
    public string FastForwardKeys { set { _fastForwardKeys = InputHelpers.ParseKeys(_fastForwardKeys, value); } }

    ArrayList _rewindKeys;
    public string RewindKeys { set { _rewindKeys = InputHelpers.ParseKeys(_rewindKeys, value); } }

    ArrayList _nextKeys;
    public string NextKeys { set { _nextKeys = InputHelpers.ParseKeys(_nextKeys, value); } }

    ArrayList _previousKeys;
    public string PreviousKeys { set { _previousKeys = InputHelpers.ParseKeys(_previousKeys, value); } }

    ArrayList _homeKeys;
    public string HomeKeys { set { _homeKeys = InputHelpers.ParseKeys(_homeKeys, value); } }

    public SpotlightScreen()
    {
      // Default bindings, which the string properties above can replace.
      _navKeys = new ArrayList();
      _navKeys.Add(Keys.Up);
      _navKeys.Add(Keys.Down);
      _navKeys.Add(Keys.Left);
      _navKeys.Add(Keys.Right);
      _navKeys.Add(Keys.Return);
      _navKeys.Add(Keys.Back);
      _navKeys.Add(Keys.Escape);
      _navKeys.Add(Keys.PageUp);
      _navKeys.Add(Keys.PageDown);

      _playKeys = new ArrayList();
      _playKeys.Add(Keys.P);
      _togglePauseKeys = new ArrayList();
      _togglePauseKeys.Add(Keys.Space);
      _stopKeys = new ArrayList();
      _stopKeys.Add(Keys.S);
      _fastForwardKeys = new ArrayList();
      // Right and Left are also navigation keys, and OnKeyDown tests navigation first, so with
      // these defaults they never reach FastForward or Rewind.
      _fastForwardKeys.Add(Keys.Right);
      _rewindKeys = new ArrayList();
      _rewindKeys.Add(Keys.Left);
      _nextKeys = new ArrayList();
      _nextKeys.Add(Keys.OemCloseBrackets);
      _previousKeys = new ArrayList();
      _previousKeys.Add(Keys.OemOpenBrackets);

      _enableLiteralModeKeys = new ArrayList();
      _enableLiteralModeKeys.Add(Keys.F12);

      _exitKeys = new ArrayList();
      _exitKeys.Add(Keys.Home);

      _homeKeys = new ArrayList();
      _homeKeys.Add(Keys.R);

      _statusMsg = new TextWindow();
      _statusMsg.Text = _ERROR_PREFIX;
      _statusMsg.Visible = false;
      Add(_statusMsg);

      PaintChildrenOverOverlay = true;

      // Passing null loads the configured default start URL.
      StartURL = null;
      // No panel exists yet, so only the field and its default are set here.
      LiteralModeEnabled = false;
    }

    public override void FrameMove(DateTime currentTime)
    {
      base.FrameMove(currentTime);

      RaiseVideoActiveEvent();

      if (LiteralModeEnabled)
      {
        // The timeout is read from configuration on every frame; if it is missing or not positive,
        // 3000 ms is used.
        long timeout;
        bool literalModeExists = SingletonConfig.Instance.GetPropertyAsLong(_LITERAL_MODE_CONFIG, out timeout);
        if (!literalModeExists || timeout <= 0)
          timeout = 3000;

        // A DateTime tick is 100 ns, so milliseconds are multiplied by 10000; with 3000 ms,
        // literal mode ends 30,000,000 ticks (3 s) after the last key.
        if (currentTime.Ticks - _literalTime.Ticks >= timeout * 10000)
        {
          LiteralModeEnabled = false;
          Trace.WriteLine("Literal mode time out LiteralModeEnabled=" + LiteralModeEnabled);
        }
      }
    }

    public override void OnKeyDown(object sender, KeyEventArgs e)
    {
      base.OnKeyDown(sender, e);  // execute any standard key processing
      if (e.Handled)
        return;

      // The toggle key turns literal mode on or off and is never passed to the panel.
      if (_enableLiteralModeKeys.Contains(e.KeyCode))
      {
        LiteralModeEnabled = !LiteralModeEnabled;

        Trace.WriteLine("Switching literal mode to LiteralModeEnabled=" + LiteralModeEnabled);

        e.Handled = true;
        _literalTime = DateTime.Now;
      }
      else if (LiteralModeEnabled || _spotlight.ReadyForTextInput)
      {
        // A key pressed while the panel is ready for text input switches literal mode on, so the
        // keys that follow go to the panel without being mapped to commands; every such key also
        // restarts the idle timeout.
        LiteralModeEnabled = true;
        e.Handled = true;
        _literalTime = DateTime.Now;
        // Only keys that come through PreFilterMessage can be let through to the panel; keys from
        // any other source are logged and consumed.
        if (!(e is SmartKeyEventArgs))
        {
          Logging.WriteLog("Warning: Spotlight was not able to ensure literal key mode (keydown)");
          return;
        }
        SpotlightKeyEventArgs spotlightArgs = e as SpotlightKeyEventArgs;
        if (spotlightArgs == null) return;
        // Clearing HaltExternalProcessing makes PreFilterMessage return false, so Windows still
        // delivers the original key message to the panel.
        spotlightArgs.HaltExternalProcessing = false;
        spotlightArgs.ContinueProcessing = false;
      }
      else if (e.KeyCode == Keys.Escape)
      {
        e.Handled = true;
        // At the start page Escape closes the screen; anywhere else a Backspace keystroke is sent
        // instead.
        if (_spotlight.LocationURL == StartURL)
        {
          SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
          RaiseExitEvent();
        }
        else
          SendKeys.Send("{backspace}");

      }
      else if (_navKeys.Contains(e.KeyCode))
      {
        // Navigation keys are marked handled so this screen takes no action on them, but the
        // underlying message is still passed on to the panel.
        e.Handled = true;
        if (!(e is SmartKeyEventArgs))
        {
          Logging.WriteLog("Warning: Spotlight was not able to allow navigation keys to reach the web browser (keydown)");
          return;
        }
        SpotlightKeyEventArgs spotlightArgs = e as SpotlightKeyEventArgs;
        if (spotlightArgs == null) return;
        spotlightArgs.HaltExternalProcessing = false;
        spotlightArgs.ContinueProcessing = false;
      }
      else if (_playKeys.Contains(e.KeyCode))
      {
        // Media keys are given to the panel as method calls and are not passed on as key messages.
        e.Handled = true;
        _spotlight.Play();
      }
      else if (_togglePauseKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.Pause();
      }
      else if (_stopKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.Stop();
      }
      else if (_nextKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.NextTrack();
      }
      else if (_previousKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.PreviousTrack();
      }
      else if (_fastForwardKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.FastForward();
      }
      else if (_rewindKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.Rewind();
      }
      else if (_homeKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _spotlight.GoHome();
      }
      else if (_exitKeys.Contains(e.KeyCode))
      {
        // Exit keys are checked last, so a key bound to any earlier action never closes the
        // screen.
        SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
        RaiseExitEvent();
        e.Handled = true;
      }
    }

    public override void OnKeyUp(object sender, KeyEventArgs e)
    {
      base.OnKeyUp(sender, e);  // execute any standard key processing
      if (e.Handled)
        return;

      // Key-up events follow the key-down rules, so each pair of events is either consumed or
      // passed on together; the toggle's key-up only restarts the idle timeout.
      if (_enableLiteralModeKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        _literalTime = DateTime.Now;
      }
      else if (LiteralModeEnabled)
      {
        // Unlike key-down, this branch does not check ReadyForTextInput and relies only on the
        // flag set during key-down.
        e.Handled = true;
        _literalTime = DateTime.Now;
        if (!(e is SmartKeyEventArgs))
        {
          Logging.WriteLog("Warning: Spotlight was not able to ensure literal key mode (keyup)");
          return;
        }
        SpotlightKeyEventArgs spotlightArgs = e as SpotlightKeyEventArgs;
        if (spotlightArgs == null) return;
        spotlightArgs.HaltExternalProcessing = false;
        spotlightArgs.ContinueProcessing = false;
      }
      else if (e.KeyCode == Keys.Escape)
      {
        // Consumes the Escape key-up to match the key-down, which always handles Escape.
        e.Handled = true;
      }
      else if (_navKeys.Contains(e.KeyCode))
      {
        e.Handled = true;
        if (!(e is SmartKeyEventArgs))
        {
          Logging.WriteLog("Warning: Spotlight was not able to allow navigation keys to reach the web browser (keyup)");
          return;
        }
        SpotlightKeyEventArgs spotlightArgs = e as SpotlightKeyEventArgs;
        if (spotlightArgs == null) return;
        spotlightArgs.HaltExternalProcessing = false;
        spotlightArgs.ContinueProcessing = false;
      }
    }

    public override object ScreenArgs
    {
      set
      {
        // The argument becomes the start URL when it is a string; otherwise the configured default
        // is used.
        StartURL = value as string;

        base.ScreenArgs = value;
      }
      get
      {
        return base.ScreenArgs;
      }
    }

    public override void Activate()
    {
      base.Activate();
      ShowSpotlight();
    }

    public override void Deactivate()
    {
      base.Deactivate();
      HideSpotlight();
    }

    /// <summary>
    /// Builds a new panel on every activation; the loading text stays on screen until the panel
    /// raises AddSpotlight or NavError.
    /// </summary>
    void ShowSpotlight()
    {
      _statusMsg.Text = _LOADING_TEXT;
      _statusMsg.Visible = true;

      _spotlight = new SpotlightPanel();
      _spotlight.AddSpotlight += new EventHandler(OnAddSpotlight);
      _spotlight.NavError += new SpotlightNavErrorHandler(OnNavError);
      _spotlight.Exit += new EventHandler(OnSpotlightExit);
      _spotlight.LoadPage(_startURL);
      // Dispatch messages we would otherwise miss because the spotlight panel activex control intercepts them
      Application.AddMessageFilter(this);

      // The hotbar stays off while the panel is shown, and HideSpotlight turns it back on.
      SingletonHotbar.Instance.Deactivate(0);
    }

    void HideSpotlight()
    {
      // The hotbar is turned back on even when no panel exists, so a Deactivate without a matching
      // Activate still restores it.
      SingletonHotbar.Instance.Activate(0);
      if (_spotlight == null)
        return;
      
      PlayerControlArgs playerArgs = new PlayerControlArgs();
      playerArgs.TheControl = _spotlight;
      playerArgs.FullScreen = true;
      // The control is removed from the player before it is disposed.
      RemoveControlCommand.Fire(new CommandExecuteArgs(playerArgs));

      _spotlight.Dispose();
      _spotlight = null;
      // Once the panel is gone, key messages are no longer intercepted.
      Application.RemoveMessageFilter(this);
    }

    void OnAddSpotlight(object sender, EventArgs e)
    {
      _statusMsg.Visible = false;
      PlayerControlArgs playerArgs = new PlayerControlArgs();
      playerArgs.TheControl = _spotlight;
      playerArgs.FullScreen = true;
      // Raised by the panel when its page is ready, this shows the panel full-screen in place of
      // the loading text.
      AddControlCommand.Fire(new CommandExecuteArgs(playerArgs));
    }

    void OnNavError(object sender, SpotlightNavErrorArgs e)
    {
      PlayerControlArgs playerArgs = new PlayerControlArgs();
      playerArgs.TheControl = _spotlight;
      playerArgs.FullScreen = true;
      RemoveControlCommand.Fire(new CommandExecuteArgs(playerArgs));

      // Removes the panel from the player and shows the error prefix followed by the URL that
      // failed.
      _statusMsg.Text = _ERROR_PREFIX + e.URL;
      _statusMsg.Visible = true;
    }

    void OnSpotlightExit(object sender, EventArgs e)
    {
      SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
      RaiseExitEvent();
    }

    private class SpotlightKeyEventArgs : SmartKeyEventArgs
    {
      /// <summary>
      /// Defaults to true, so a key message is kept from the panel unless a key handler clears this
      /// flag.
      /// </summary>
      private bool _haltExternalProcessing = true;
      public bool HaltExternalProcessing
      {
        get { return _haltExternalProcessing; }
        set { _haltExternalProcessing = value; }
      }

      public SpotlightKeyEventArgs(Keys keyData)
        : base(keyData)
      {
      }
    }

    #region IMessageFilter Members

    /// <summary>
    /// Turns WM_KEYDOWN and WM_KEYUP into SpotlightKeyEventArgs, sends them through the parent's
    /// key handlers, and returns HaltExternalProcessing; a return value of true stops WinForms from
    /// delivering the message, and all other messages pass through.
    /// </summary>
    public bool PreFilterMessage(ref Message m)
    {
      bool handled = false;
      switch (m.Msg)
      {
        case 0x0100: // WM_KEYDOWN
          {
            Keys k = InputHelpers.GetKeyCodeFromWinMsg(m.WParam, m.LParam);
            SpotlightKeyEventArgs args = new SpotlightKeyEventArgs(k);
            // Sent through the parent rather than straight to this screen, so the parent's own key
            // handling runs first.
            Parent.OnKeyDown(this, args);
            handled = args.HaltExternalProcessing;
          }
          break;

        case 0x0101: // WM_KEYUP
          {
            Keys k = InputHelpers.GetKeyCodeFromWinMsg(m.WParam, m.LParam);
            SpotlightKeyEventArgs args = new SpotlightKeyEventArgs(k);
            Parent.OnKeyUp(this, args);
            handled = args.HaltExternalProcessing;
          }
          break;
      }
      return handled;
    }

    #endregion
  }
}
