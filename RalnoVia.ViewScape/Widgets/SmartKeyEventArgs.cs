using System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
 /**
  * Args for keyUp/Down that are smarter than the native .NET ones
  *
  * In particular, they allow you to reliably tell when and if other
  * handles, such as base classes, should process the input. In addition,
  * it is possible to cancel bubbling for events beyond Handled. All of
  * this is supported due to the ContinueProcessing property
  */
 public class SmartKeyEventArgs : KeyEventArgs
 {
  #region ContinueProcessing
  private bool _continueProcessing;

  /**
   * This property tells whether we should continue after a Handle has been handled
   *
   * When Handled is set, all the default handlers in the base classes (or default
   * implementations in the new control) handle this. There are special cases where
   * we may want to preempt that processing, but still continue to the base classes.
   * This variable, when set to true, allows that. By default it is set to true, so
   * as to allow default behavior to proceed unless the programmer explicitly says
   * otherwise. If this value is set to false, then ShouldContinueProcessing will
   * return false in all cases
   */
  public bool ContinueProcessing
  {
   get
   {
    return _continueProcessing;
   }
   set
   {
    _continueProcessing=value;
   }
  }

  /**
   * This tells us whether we should continue with routing.
   * 
   * Acts as a combination of ContinueProcessing and Handled
   */
  public bool ShouldContinueProcessing()
  {
   // Both branches return ContinueProcessing, so Handled never changes the result; only clearing
   // ContinueProcessing stops routing.
   if (Handled)
   {
    if (ContinueProcessing)
    {
     return true;
    }
    return false;
   }
   return ContinueProcessing;
  }

  #endregion

  public SmartKeyEventArgs(Keys keyData) : base(keyData)
  {
   // Starts true so that routing to base classes continues, even after Handled is set, unless a
   // handler clears it.
   _continueProcessing=true;
  }
 }
}
