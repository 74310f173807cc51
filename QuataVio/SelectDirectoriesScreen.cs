/*
 * Lets the user view, add and remove the directories stored in one configuration array, which the
 * SelectDirectoriesArgs screen arguments name. Activate loads that array into _directories and
 * relabels the main menu. Menu choices open a directory browser or selector, and additions and
 * removals pass through modal confirmation boxes before Add or Remove change the list. Changes are
 * held in memory behind a dirty flag, and Commit writes them back when the screen deactivates.
 * Back and exit input close an open panel first and return to the main menu.
 */
using Microsoft.Win32;
using System.IO; 
using System.Collections;
using System.Windows.Forms;

using RalnoVia.Action;
using RalnoVia.Configuration;
using RalnoVia.Performance;
using RalnoVia.Registration;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
  public class SelectDirectoriesScreen : ScreenBase
  {
    #region attached properties
    /// <summary>
    /// Attached property that tags each main menu item with the action it triggers; an untagged
    /// item reads None, which PerformSelectedAction answers with the NoMove sound.
    /// </summary>
    public static readonly DependencyProperty ActionProperty = DependencyProperty.RegisterAttached( "Action", typeof( SelectDirectoriesAction ), typeof( SelectDirectoriesScreen ), SelectDirectoriesAction.None );
    #endregion
    
    /// <summary>
    /// Builds every panel once; only the main menu starts visible and focused, while the browser,
    /// the selector and the three modal boxes stay hidden until an action fades them in.
    /// </summary>
    public SelectDirectoriesScreen()
    {
      _heading = new TextWindow(); 
      this.Add( _heading );

      _mainMenu = new TextList(); 
      _mainMenu.ItemActivated += new ItemActivatedEventHandler( OnMainMenuItemActivated );
      this.Add( _mainMenu );
      _mainMenu.Focus();

      _directoryBrowser = new DirectoryBrowser();
      _directoryBrowser.Visible = false;
      this.Add( _directoryBrowser );

      _directorySelector = new DirectorySelector();
      _directorySelector.Visible = false;
      _directorySelector.Canceled += new System.EventHandler( OnCanceled );
      _directorySelector.DirectoriesSelected += new System.EventHandler( OnDirectoriesSelected );
      this.Add( _directorySelector );

      _directoryBrowser = new DirectoryBrowser();
      _directoryBrowser.Visible = false;
      _directoryBrowser.Canceled += new System.EventHandler( OnCanceled );
      _directoryBrowser.DirectorySelected += new System.EventHandler( OnDirectoryBrowserSelected );
      this.Add( _directoryBrowser );

      _confirmDirectoryRemove = new MenuBox();
      _confirmDirectoryRemove.Visible = false;
      _confirmDirectoryRemove.Canceled += new MenuBoxEventHandler( OnMenuCanceled );			
      _confirmDirectoryRemove.Modal = true;
      this.Add( _confirmDirectoryRemove );

      _confirmDirectoryAdd = new MenuBox();
      _confirmDirectoryAdd.Visible = false;
      _confirmDirectoryAdd.Canceled += new MenuBoxEventHandler( OnMenuCanceled );			
      _confirmDirectoryAdd.Modal = true;
      this.Add( _confirmDirectoryAdd );

      _noDirectoriesWarning = new MenuBox();
      _noDirectoriesWarning.Visible = false;
      _noDirectoriesWarning.Canceled += new MenuBoxEventHandler( OnMenuCanceled );			
      _noDirectoriesWarning.Modal = true;
      this.Add( _noDirectoriesWarning );
    }

    public TextWindow Heading { get { return _heading; } }
    public TextList MainMenu { get { return _mainMenu; } }
    public DirectoryBrowser DirectoryBrowser { get { return _directoryBrowser; } }
    public DirectorySelector DirectorySelector { get { return _directorySelector; } }
    public MenuBox ConfirmDirectoryRemove { get { return _confirmDirectoryRemove; } }
    public MenuBox ConfirmDirectoryAdd { get { return _confirmDirectoryAdd; } }
    public MenuBox NoDirectoriesWarning { get { return _noDirectoriesWarning; } }

    /// <summary>
    /// Resets per-visit state by clearing the dirty flag, selecting the first menu item and
    /// emptying the working list, so edits left from an earlier visit are dropped, not saved.
    /// Without SelectDirectoriesArgs the list stays empty and Commit later does nothing.
    /// </summary>
    public override void Activate()
    {
      base.Activate();

      _dirty = false;
      _mainMenu.SelectedIndex = 0;

      _directories.Clear();

      _args = this.ScreenArgs as SelectDirectoriesArgs;
      if ( _args == null )
        return;

      _heading.Text = _args.HeadingText;

      // Labels come from the args according to each item's tagged action, so one layout serves any
      // directory setting; items with other actions keep their text.
      foreach( TextListItem item in _mainMenu.Items )
      {
        if ( (SelectDirectoriesAction)item.GetValue( ActionProperty ) == SelectDirectoriesAction.View )
          item.Text = _args.ReviewDirectoriesText;
        if ( (SelectDirectoriesAction)item.GetValue( ActionProperty ) == SelectDirectoriesAction.Add )
          item.Text = _args.AddDirectoryText;
        if ( (SelectDirectoriesAction)item.GetValue( ActionProperty ) == SelectDirectoriesAction.Remove )
          item.Text = _args.RemoveDirectoryText;
      }

      PropertyArray array;
      // When the setting has no stored array the list stays empty, and View or Remove then show
      // the no-directories warning.
      if ( SingletonConfig.Instance.GetPropertyArray( _args.SettingToConfigure, out array ) )
        _directories.AddRange( array.Values );

      _noDirectoriesWarning.Message = _args.NoDirectoriesWarningText;

      // Every panel is hidden and the main menu shown, so the screen always reopens at the menu,
      // whatever was visible when it was left.
      HideConfirmDirectoryAdd();
      HideConfirmDirectoryRemove();
      HideNoDirectoriesWarning();
      HideDirectoryBrowser();
      HideDirectorySelector();
      ShowMainMenu();
    }

    /// <summary>
    /// Saving on deactivation is the only point where edits reach the configuration.
    /// </summary>
    public override void Deactivate()
    {
      base.Deactivate();

      Commit();
    }
  
    /// <summary>
    /// Removes each directory that OnDirectoriesSelected queued; if the selector is still showing,
    /// it closes and the main menu returns.
    /// </summary>
    public void ConfirmDirectoryRemoval( object sender, System.EventArgs e )
    {
      foreach( string dir in _directoriesToRemove )
        Remove( dir );
     
      _directoriesToRemove.Clear();

      HideConfirmDirectoryRemove();

      if ( _directorySelector.Visible )
      {
        HideDirectorySelector();
        ShowMainMenu();
      }
    }

    /// <summary>
    /// Drops the queued removals and closes the box but leaves the selector open, so the user can
    /// pick again.
    /// </summary>
    public void CancelDirectoryRemoval( object sender, System.EventArgs e )
    {
      _directoriesToRemove.Clear();
      HideConfirmDirectoryRemove();
    }

    /// <summary>
    /// Adds the browser's current selection; Add ignores it if it is already listed or names a
    /// directory that does not exist.
    /// </summary>
    public void ConfirmDirectoryAddition( object sender, System.EventArgs e )
    {
      HideConfirmDirectoryAdd();
      HideDirectoryBrowser();
      Add( _directoryBrowser.SelectedDirectory );
      ShowMainMenu();
    }

    /// <summary>
    /// Closes only the box and leaves the browser open on the same folder.
    /// </summary>
    public void CancelDirectoryAddition( object sender, System.EventArgs e )
    {
      HideConfirmDirectoryAdd();
    }

    /// <summary>
    /// Goes from the no-directories warning straight to the browser without passing through the
    /// menu.
    /// </summary>
    public void AddDirectory( object sender, System.EventArgs e )
    {
      HideMainMenu();
      HideNoDirectoriesWarning();
      ShowDirectoryBrowser();
    }

    public void CancelNoDirectoriesWarning( object sender, System.EventArgs e )
    {
      HideNoDirectoriesWarning();
    }

    /// <summary>
    /// Only Back is acted on here, and it is marked handled only when GoBack closed a panel, so at
    /// the main menu the message stays unhandled for other receivers.
    /// </summary>
    public override void OnSSMsg( SSMsgEvent msg )
    {
      base.OnSSMsg( msg );

      if ( msg.Message != SSMsg.Back )
        return;

      if ( this.GoBack() )
        msg.Handled = true;
    }

    /// <summary>
    /// Keys outside GlobalKeys.Exit go to the base handler. An exit key is always consumed: it
    /// closes one open panel, and only when none is open does it raise the exit event, so leaving
    /// takes one press per open layer.
    /// </summary>
    public override void OnKeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
    {
      if ( !GlobalKeys.Exit.Contains( e.KeyData ) )
      {
        base.OnKeyDown( sender, e );
        return;
      }

      e.Handled = true;

      if ( this.GoBack() )
        return;

      this.RaiseExitEvent();
    }

    /// <summary>
    /// Checks panels in a fixed order, the modal boxes before the browser and the selector, hides
    /// the first one visible and shows the main menu. Returns false when nothing was open, which
    /// callers use to decide whether the input was consumed.
    /// </summary>
    private bool GoBack()
    {
      if ( _confirmDirectoryAdd.Visible )
      {
        HideConfirmDirectoryAdd();
        ShowMainMenu();
        return true;
      }

      if ( _confirmDirectoryRemove.Visible )
      {
        HideConfirmDirectoryRemove();
        ShowMainMenu();
        return true;
      }

      if ( _noDirectoriesWarning.Visible )
      {
        HideNoDirectoriesWarning();
        ShowMainMenu();
        return true;
      }

      if ( _directoryBrowser.Visible )
      {
        HideDirectoryBrowser();
        ShowMainMenu();
        return true;
      }

      if ( _directorySelector.Visible )
      {
        HideDirectorySelector();
        ShowMainMenu();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Does nothing while the menu is hidden, so an activation while another panel is in front has
    /// no effect.
    /// </summary>
    private void PerformSelectedAction()
    {
      if ( !_mainMenu.Visible )
        return;

      DependencyObject selectedItem = _mainMenu.SelectedItem;
      if ( selectedItem == null )
      {
        SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
        return;
      }

      SelectDirectoriesAction action = (SelectDirectoriesAction)selectedItem.GetValue( ActionProperty );
      switch( action )
      {
        case SelectDirectoriesAction.View:
          // View and Remove need at least one directory; with none, the warning box appears over
          // the menu instead of an empty selector.
          if ( _directories.Count == 0 )
          {
            ShowNoDirectoriesWarning();
            break;
          }

          HideMainMenu();
          // View and Remove open the same selector and differ only in the mode passed.
          ShowDirectorySelector( DirectorySelectorMode.View );
          break;

        case SelectDirectoriesAction.Add:
          HideMainMenu();
          ShowDirectoryBrowser();
          break;

        case SelectDirectoriesAction.Remove:
          if ( _directories.Count == 0 )
          {
            ShowNoDirectoriesWarning();
            break;
          }

          HideMainMenu();
          ShowDirectorySelector( DirectorySelectorMode.Select );
          break;

        default:
          SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
          break;
      }
    }

    /// <summary>
    /// Writes the whole list under the configured setting only when an Add or Remove changed it,
    /// then clears the flag so a second Deactivate does not write again.
    /// </summary>
    private void Commit()
    {
      if ( _args == null )
        return;

      if ( !_dirty )
        return;

      SingletonConfig.Instance.SetPropertyArray( _args.SettingToConfigure, _directories );

      _dirty = false;
    }

    /// <summary>
    /// The duplicate test is an exact string comparison, so C:\Music and c:\music count as
    /// different. A non-empty path must exist on disk at this moment, and only an accepted path
    /// sets the dirty flag.
    /// </summary>
    private void Add( string directory )
    {
      if ( _directories.Contains( directory ) )
        return;

      if ( directory != string.Empty && !Directory.Exists( directory ) )
        return;

      _directories.Add( directory );
      _dirty = true;
    }

    /// <summary>
    /// Unknown paths are ignored without marking the list dirty.
    /// </summary>
    private void Remove( string directory )
    {
      if ( !_directories.Contains( directory ) )
        return;

      _directories.Remove( directory );
      _dirty = true;
    }

    private void OnMainMenuItemActivated( object sender, ItemActivatedArgs args )
    {
      PerformSelectedAction();
    }

    /// <summary>
    /// A folder picked in the browser is not added yet; it waits for ConfirmDirectoryAddition.
    /// </summary>
    private void OnDirectoryBrowserSelected( object sender, System.EventArgs e )
    {
      ShowConfirmDirectoryAdd();
    }

    /// <summary>
    /// Shared by the browser and the selector: it hides both, whichever raised it, and returns to
    /// the menu.
    /// </summary>
    private void OnCanceled( object sender, System.EventArgs e )
    {
      HideDirectoryBrowser();
      HideDirectorySelector();
      ShowMainMenu();
    }

    /// <summary>
    /// An empty selection ends the selector with nothing queued; otherwise the choices are queued
    /// and the confirmation box opens while the selector stays visible behind it.
    /// </summary>
    private void OnDirectoriesSelected( object sender, System.EventArgs e )
    {
      ArrayList selectedDirectories = _directorySelector.SelectedDirectories;
      if ( selectedDirectories.Count == 0 )
      {
        HideDirectorySelector();
        ShowMainMenu();
        return;
      }
      
      _directoriesToRemove.AddRange( selectedDirectories );
      ShowConfirmDirectoryRemove();
    }

    /// <summary>
    /// Shared cancel for all three modal boxes; hiding the remove box also drops any queued
    /// removals.
    /// </summary>
    private void OnMenuCanceled( object sender, MenuBoxEventArgs e )
    {
      HideConfirmDirectoryAdd();
      HideConfirmDirectoryRemove();
      HideNoDirectoriesWarning();
    }

    private void ShowMainMenu()
    {
      _mainMenu.FadeIn();
      _mainMenu.Focus();
    }

    private void HideMainMenu()
    {
      _mainMenu.FadeOut();
    }

    /// <summary>
    /// Opens the browser with its preselected folder set to null.
    /// </summary>
    private void ShowDirectoryBrowser()
    {
      this.ShowDirectoryBrowser( null );
    }

    private void ShowDirectoryBrowser( DirectoryInfo di )
    {
      _directoryBrowser.SelectedDirectoryInfo = di;
      _directoryBrowser.FadeIn();
      _directoryBrowser.Focus();
    }

    private void HideDirectoryBrowser()
    {
      _directoryBrowser.FadeOut();
    }

    private void ShowConfirmDirectoryRemove()
    {
      // Resets the selection to item 0, so each showing starts from the same entry instead of the
      // last choice.
      _confirmDirectoryRemove.SetSelectedItem( 0 );
      _confirmDirectoryRemove.FadeIn();
    }

    private void HideConfirmDirectoryRemove()
    {
      // Clearing here means that every path that hides this box (confirm, cancel, back or menu
      // cancel) also drops the pending removals.
      _directoriesToRemove.Clear();
      _confirmDirectoryRemove.FadeOut();
    }

    private void ShowConfirmDirectoryAdd()
    {
      _confirmDirectoryAdd.SetSelectedItem( 0 );
      _confirmDirectoryAdd.FadeIn();
    }

    private void HideConfirmDirectoryAdd()
    {
      _confirmDirectoryAdd.FadeOut();
    }

    private void ShowNoDirectoriesWarning()
    {
      _noDirectoriesWarning.SetSelectedItem( 0 );
      _noDirectoriesWarning.FadeIn();
    }

    private void HideNoDirectoriesWarning()
    {
      _noDirectoriesWarning.FadeOut();
    }

    private void ShowDirectorySelector( DirectorySelectorMode mode )
    {
      _directorySelector.Mode = mode;
      // The working list is passed on each showing, so the selector sees the additions and
      // removals made since it was last open.
      _directorySelector.Directories = _directories;
      _directorySelector.FadeIn();
      _directorySelector.Focus();
    }

    private void HideDirectorySelector()
    {
      _directorySelector.FadeOut();
    }

    private TextWindow _heading;
    private TextList _mainMenu;
    private DirectoryBrowser _directoryBrowser;
    private DirectorySelector _directorySelector;
    private MenuBox _confirmDirectoryRemove;
    private MenuBox _confirmDirectoryAdd;
    private MenuBox _noDirectoriesWarning;

    private SelectDirectoriesArgs _args;
    /// <summary>
    /// Working copy of the configured directories; Add and Remove edit it and Commit saves it.
    /// </summary>
    private ArrayList _directories = new ArrayList();
    /// <summary>
    /// Directories chosen in the selector that are waiting for the remove confirmation.
    /// </summary>
    private ArrayList _directoriesToRemove = new ArrayList();
    /// <summary>
    /// Set by a successful Add or Remove and cleared by Activate and Commit.
    /// </summary>
    private bool _dirty = false;
  }
}
