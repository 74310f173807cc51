using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
 /**
  * This control represents the standard vertical scrollbar. This is
  * typically the bar on the right side of the windows (sometimes the left)
  */
 public class VScrollBar : ScrollBar
 {
  //MIN_HEIGHT is the minimum absolute height for the control. Less than
  //this, it doesn't make sense to try to draw a control. Best to just
  //not draw at all.
  private const int _MIN_HEIGHT=10;

  #region IndicatorPad

  private float _indicatorPad=0.0f;

  /**
   * The amount of pad to include at the top and bottom of the indicator
   *
   * This pad is relative to the width of the scrollbar.
   */
  [DefaultSkinnable]
  public float IndicatorPad
  {
   get
   {
    return _indicatorPad;
   }
   set
   {
    _indicatorPad=value;
   }
  }

  #endregion

  #region EffectiveNonVisibleRegion

  private Rectangle EffectiveNonVisibleRegion
  {
   get
   {
    int top=_nonVisibleRegion.X;
    int left=_nonVisibleRegion.Y;
    int width=_nonVisibleRegion.Width;
    int height=_nonVisibleRegion.Height;

    // The pad scales with the region's width. For example, a 16x100 region with IndicatorPad 0.25
    // gives pad 4 and becomes 8x92, inset by 4 on every side.
    int pad=(int)(IndicatorPad*width);

    //Can't have pad larger than half the height
    if (2*pad>height || 2*pad>width)
    {
     return _nonVisibleRegion;
    }

    left+=pad;
    height-=2*pad;

    top+=pad;
    width-=2*pad;

    return new Rectangle(top,left,width,height);
   }
  }

  #endregion

  public VScrollBar()
  {
   // Defaults are applied only when the object is exactly VScrollBar, not a derived type.
   if (typeof(VScrollBar)==GetType())
   {
    ApplyDefaults();
   }
  }

  #region MouseEventHandler methods

  public override void OnMouseMove(Object sender, MouseEventArgs e)
  {
   // Dragging is tracked only while the mouse is captured. OnMouseUp releases it.
   if (!Capture)
   {
    return;
   }

   // The offset is measured from the drag's saved start positions, so the thumb follows the total
   // drag rather than accumulating per-move steps.
   int pixelDelta=e.Y-_lastMousePosition.Y;

   //Suggest a new visible position
   _visibleRegion.Y=_lastVisibleRegion.Top+pixelDelta;

   Rectangle nonVisibleRegion=EffectiveNonVisibleRegion;

   int min=nonVisibleRegion.Top;
   int max=nonVisibleRegion.Bottom-_visibleRegion.Height;

   //Prevent visible region from exceeding bounds
   _visibleRegion.Y=Math.Max(_visibleRegion.Top,min);
   // The Min clamp runs last, so if the thumb is taller than the track, max wins.
   _visibleRegion.Y=Math.Min(_visibleRegion.Top,max);

   //Now, set value to reflect this change
   float percent=(float)(_visibleRegion.Y-min)/(float)(max-min);
   // For example, min 10, max 110 and Y 60 give percent 0.5. With Minimum 0 and Maximum 200, Value
   // becomes 100.
   Value=(long)(Math.Round(percent*(Maximum-Minimum)));

   this.RaiseScrollEvent(
    new ScrollEventArgs(
     ScrollEventType.ThumbTrack,Value));
  }

  public override void OnMouseUp(Object sender, MouseEventArgs e)
  {
   Capture=false;
  }

  #endregion

  protected override void SetBoundsCore(int x, int y, int width, int height)
  {
   //Setup the buttons. The decrement (i.e. "up") button goes at the top,
   //the increment (i.e. "down") button goes at the bottom.
   //The region for each corresponds to the square of dimension width or
   //height, whichever is smaller

   _incButton.Bounds=new Rectangle(
    0,
    height-Math.Min(width,height),
    width,
    Math.Min(width,height)
    );

   _decButton.Bounds=new Rectangle(
    0,
    0,
    width,
    Math.Min(width,height)
    );

   base.SetBoundsCore(x,y,width,height);
  }
 }
}
