/*
 * Event arguments that carry a Windows Forms panel, settable by whoever raises the event.
 */
using System;
using System.Windows.Forms ;
using Microsoft.DirectX.Direct3D ;

namespace RalnoVia.ViewScape.Widgets
{
  /// <summary>
  /// Panel event args
  /// </summary>
  public class PanelEventArgs :  EventArgs
  {
    private System.Windows.Forms.Panel _panel;
    public System.Windows.Forms.Panel Panel
    {
      get { return _panel; }
      set { _panel = value; }
    }
  }
}
