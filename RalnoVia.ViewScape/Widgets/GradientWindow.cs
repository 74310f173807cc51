/*
 * Draws a row of color gradients as DirectX triangles across the window's screen rectangle, and
 * can pulse their alpha over time. Spans are added through AddSpan or AddChildCore, and each keeps
 * its width as a fraction of the window width. The cached vertex array is cleared whenever the
 * spans, bounds, window alpha or oscillation level change, and Render rebuilds it when it next
 * runs. FrameMove advances the oscillator and raises the dirty event. Render ends the sprite
 * batch, draws the triangles with alpha blending, then begins the sprite again.
 */
using System;
using System.Drawing;
using System.Collections;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Widgets
{
    public class GradientWindow : AnimationWindow
    {
        /// <summary>
        /// Spans in left-to-right order; each starts where the previous one ended and covers its
        /// SpanPercent of the window width.
        /// </summary>
        private ArrayList                              _spans                = new ArrayList();
        /// <summary>
        /// Six screen-space vertices per span; null means Render must rebuild them before drawing.
        /// </summary>
        private Microsoft.DirectX.Direct3D.CustomVertex.TransformedColored[] _verts;
        /// <summary>
        /// Current oscillation level on a 0 to 255 scale, multiplied into each span color's alpha;
        /// 255 leaves the colors unchanged.
        /// </summary>
        private int                                    _oscillationAlpha     = 255;
        private Animator                               _oscillator;
        private bool                                   _oscillate            = false;
        private GradientType                           _gradientType;
        public GradientWindow()
        {
            _oscillator = new Animator(64, 255);
            // The default cycle lasts two seconds; OscillateAlphaSpan replaces it.
            _oscillator.AnimationSpan = new TimeSpan(TimeSpan.TicksPerSecond * 2);
            _oscillator.Reset(DateTime.Now);
        }
        public override int WindowAlpha
        {
            get
            {
                return base.WindowAlpha;
            }
            set
            {
                _verts = null; //this also forces a rebuild since we reset our cached verts
                base.WindowAlpha = value;
            }
        }

        public GradientType GradientType{get{return _gradientType;}set{_gradientType = value;}}
        public bool OscillateAlpha
        {
            get
            {
                return _oscillate;
            }
            set
            {
                if(_oscillate == value)
                {
                    return;
                }
                _oscillate = value;
                // Turning oscillation off restores full alpha and drops the cached vertices so
                // colors go back to their own alpha; turning it on restarts the cycle from the
                // current time.
                if(!_oscillate)
                {
                    _oscillationAlpha = 255;
                    _verts = null;
                }
                else
                {
                    _oscillator.Reset(DateTime.Now);
                }
                RaiseDirtyEvent();
            }
        }
        public int OscillateAlphaSpan
        {
            get
            {
                // Both getter and setter work in ticks, 10,000,000 per second, not milliseconds.
                return (int)_oscillator.AnimationSpan.Ticks;
            }
            set
            {
                _oscillator.AnimationSpan = new TimeSpan(value);
            }
        }
        public int StartAlpha
        {
            get
            {
                return _oscillator.MinimumValue;
            }
            set
            {
                _oscillator.MinimumValue = value;
            }
        }
        public int EndAlpha
        {
            get
            {
                return _oscillator.MaximumValue;
            }
            set
            {
                _oscillator.MaximumValue = value;
            }
        }
        protected override void AddChildCore(object child)
        {
            //Our gradients should only add spans and nothing else
            if(child is GradientSpan)
            {
                AddSpan(child as GradientSpan);
                return;
            }
            base.AddChildCore(child);
        }
        public void AddSpan(int width, Color start, Color end)
        {
            // Pixel width becomes a fraction of the current width, e.g. 50 in a 200-wide window
            // gives 0.25, so the span scales if the window is resized later.
            AddSpan(new GradientSpan((double)width / Bounds.Width, start, end));
        }
        public void AddSpan(GradientSpan span)
        {
            if(span == null)
            {
                return;
            }
            _spans.Add(span);
            _verts = null;
        }
        public override void FrameMove(DateTime now)
        {
            if(!_oscillate)
            {
                return;
            }
            _oscillationAlpha = _oscillator.Oscillate(now);
            // A changed level invalidates the cached vertices so the next Render bakes the new
            // alpha into them.
            if(_oscillationAlpha != WindowAlpha)
            {
                _verts = null; //force a rebuild
                RaiseDirtyEvent();
            }
            if(_spans.Count == 0)
            {
                // With no spans there is nothing to rebuild, so the level drives the window's own
                // alpha instead.
                WindowAlpha = _oscillationAlpha;
            }
        }
        //Doesn't animate
        public override void Render()
        {
            base.Render();
            if(_spans.Count == 0)
            {
                return;
            }

            // The sprite batch is ended before raw primitives are drawn and begun again
            // afterwards.
            Sprite sprite = Painter;
            if(sprite != null)
            {
                sprite.End();
            }

            if(_verts == null)
            {
                // Two triangles per span, three vertices each.
                _verts = new CustomVertex.TransformedColored[_spans.Count * 2 * 3];
                // Transformed vertices are in screen pixels, so the window origin is converted to
                // screen coordinates.
                Rectangle bounds = new Rectangle(PointToScreen(new Point(0, 0)), new Size(Bounds.Width, Bounds.Height));
                int xPosBkg = bounds.Left;
                int spanCount = 0;
                foreach(GradientSpan span in _spans)
                {
                    // This is the span's right edge in screen x. For Left 100, width 200 and spans
                    // 0.25 and 0.75, the spans run 100 to 150 and 150 to 300. The int cast
                    // truncates each edge.
                    int widthScreen = xPosBkg + (int)(bounds.Width * span.SpanPercent);
                    Color spanStart = span.StartColor;
                    Color spanEnd = span.EndColor;
                    //Let the window be our alpha channel
                    spanStart = Color.FromArgb(spanStart.A * _oscillationAlpha / 255, spanStart);
                    spanEnd = Color.FromArgb(spanEnd.A * _oscillationAlpha / 255, spanEnd);
                    // The two scalings stack with integer division, e.g. A 255, oscillation 128
                    // and window 200 give 255*128/255 = 128, then 128*200/255 = 100.
                    spanStart = Color.FromArgb(spanStart.A * WindowAlpha / 255 , spanStart);
                    spanEnd = Color.FromArgb(spanEnd.A * WindowAlpha / 255 , spanEnd);
                    // Triangles are (top-left, top-right, bottom-left) and (top-right,
                    // bottom-right, bottom-left). Left vertices take the start color and right
                    // ones the end color, so color blends horizontally.
                    _verts[spanCount*6+0].SetPosition(new Microsoft.DirectX.Vector4(xPosBkg, bounds.Top, 0.0f, 1.0f));
                    _verts[spanCount*6+0].Color = spanStart.ToArgb();
                    _verts[spanCount*6+1].SetPosition(new Microsoft.DirectX.Vector4(widthScreen, bounds.Top, 0.0f, 1.0f));
                    _verts[spanCount*6+1].Color = spanEnd.ToArgb();
                    _verts[spanCount*6+2].SetPosition(new Microsoft.DirectX.Vector4(xPosBkg, bounds.Bottom, 0.0f, 1.0f));
                    _verts[spanCount*6+2].Color = spanStart.ToArgb();
                    _verts[spanCount*6+3].SetPosition(new Microsoft.DirectX.Vector4(widthScreen, bounds.Top, 0.0f, 1.0f));
                    _verts[spanCount*6+3].Color = spanEnd.ToArgb();
                    _verts[spanCount*6+4].SetPosition(new Microsoft.DirectX.Vector4(widthScreen, bounds.Bottom, 0.0f, 1.0f));
                    _verts[spanCount*6+4].Color = spanEnd.ToArgb();
                    _verts[spanCount*6+5].SetPosition(new Microsoft.DirectX.Vector4(xPosBkg, bounds.Bottom, 0.0f, 1.0f));
                    _verts[spanCount*6+5].Color = spanStart.ToArgb();
                    spanCount++;
                    xPosBkg = widthScreen;
                }
            }
            _device.VertexFormat = VertexFormats.Transformed | VertexFormats.Diffuse;
            _device.RenderState.AlphaBlendEnable = true;
            // Standard source-alpha blending lets the baked vertex alpha show what lies
            // underneath.
            _device.RenderState.SourceBlend = Blend.SourceAlpha;
            _device.RenderState.DestinationBlend = Blend.InvSourceAlpha; 
            // The primitive count is triangles, two per span, not vertices.
            _device.DrawUserPrimitives(PrimitiveType.TriangleList, 2 * _spans.Count, _verts);

            if(sprite != null)
            {
                sprite.Begin(SpriteFlags.SortDepthBackToFront | SpriteFlags.AlphaBlend);
            }
        }
        protected override void SetBoundsCore(int x, int y, int width, int height)
        {
            base.SetBoundsCore(x, y, width, height);
            //force a rebuild of our vertices on the next render, since we probably just changed
            _verts = null;
        }
    }
}
