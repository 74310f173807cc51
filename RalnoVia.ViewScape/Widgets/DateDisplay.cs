/*
 * Shows today's date in long form as text, reset each frame.
 */
using System;
using Microsoft.DirectX.Direct3D ;
using Microsoft.DirectX ;
using Microsoft.DirectX.DirectSound;
using RalnoVia.ViewScape.DirectShow;

namespace RalnoVia.ViewScape.Widgets
{
  public class DateDisplay : TextWindow
  {
    public DateDisplay()
    {
    }
    
    public override void FrameMove( DateTime currentTime )
    {
      base.FrameMove(currentTime);
			// Uses the wall clock; currentTime is only handed to the base.
			DateTime _dt = DateTime.Now;
      Text = _dt.ToLongDateString(); 
    }
  }
}
