using System;
using System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
 /**
  * Whenever there is a request to place a player control, this type of event triggers
  *
  * This event corresponds to a request to display a control. TheControl is either
  * the control or null, which indicates that all existing controls should be 
  * removed.
  *
  * Many skins will have two types of displays. One of them -- the video -- is
  * typically composed from either a full screen or a smaller version located within
  * a panel. Thus, the FullScreen flag determines whether the area being requested
  * needs to be full screen.
  * 
  */
 public class PlayerControlArgs : EventArgs
 {
  /// <summary>
  /// A new instance has TheControl null and FullScreen false, so unless a field is set it asks for
  /// all existing controls to be removed.
  /// </summary>
  public Control TheControl=null;
  public bool FullScreen=false;

  public PlayerControlArgs() {}
 }
}
