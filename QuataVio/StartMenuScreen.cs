/*
 * Shows a start-menu browser with a hidden list searcher that is shown over it when the shared
 * SearchList command runs. When the user picks an item in the searcher, the browser's selection
 * moves to that index; either outcome, pick or cancel, hides the searcher again. The command is
 * static, so each instance attaches its handler in the constructor and must detach it in
 * DisposeCore.
 */
using System;
using System.Windows.Forms;

using RalnoVia.Commands;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
  public class StartMenuScreen : ScreenBase, IDisposable
  {
    public static readonly Command SearchList = SingletonCommandManager.Instance.Register("StartMenuScreen.SearchList");

    StartMenuBrowser _browser;
    public StartMenuBrowser Browser{ get { return _browser; } }

    ListSearcher _listSearcher;
    public ListSearcher ListSearcher { get { return _listSearcher; } }

    /// <summary>
    /// Reset in the constructor and filled with GlobalKeys.Exit, which ExitKeys can then replace.
    /// </summary>
    System.Collections.ArrayList _exitKeys = new System.Collections.ArrayList();
    public string ExitKeys { set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); } }

    public StartMenuScreen()
    {
      _exitKeys = new System.Collections.ArrayList();
      _exitKeys.AddRange(GlobalKeys.Exit);

      _browser = new StartMenuBrowser();
      Add(_browser);
      _browser.Focus();

      _listSearcher = new ListSearcher();
      Add(_listSearcher);
      _listSearcher.Visible = false;

      _listSearcher.ItemSelected += new EventHandler(OnSearchItemSelected);
      _listSearcher.Cancel += new EventHandler(OnSearchCanceled);

      SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);
    }

    public override void OnKeyDown(object sender, KeyEventArgs e)
    {
      base.OnKeyDown(sender, e);  // execute any standard key processing
      if (e.Handled)
        return;

      // Matches on KeyData, which includes modifier keys, so Shift+Home does not count as a press
      // of Home.
      if (_exitKeys.Contains(e.KeyData))
      {
        SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
        RaiseExitEvent();
        e.Handled = true;
      }
    }

    #region IDisposable Members

    protected override void DisposeCore()
    {
      base.DisposeCore();
      try
      {
        // Removing a new delegate still detaches the handler, because delegates compare equal when
        // they have the same target and method; without this, the static command would keep the
        // disposed screen alive.
        SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);
      }
      catch (Exception ex)
      {
        Logging.WriteLog("StartMenuScreen.Dispose failed to detach event handlers\r\n" + ex);
      }
    }
    #endregion


    private void SearchList_Execute(object sender, CommandExecuteArgs args)
    {
      // The browser is passed in so the searcher can search its items.
      _listSearcher.StartSearch(_browser);
    }

    private void OnSearchItemSelected(object sender, EventArgs e)
    {
      // SelectedItem is used as an index into the browser's list.
      _browser.SelectedIndex = _listSearcher.SelectedItem;
      _listSearcher.Visible = false;
    }

    private void OnSearchCanceled(object sender, EventArgs e)
    {
      _listSearcher.Visible = false;
    }
  }
}
