/*
 * Lays out and draws a tree of text formatters inside a clipped pane, and turns a vertical scroll
 * bar on or off depending on whether the text overflowed. Render builds a DrawingContext that
 * carries a pen position, the line start, the remaining size, font size, colour and alpha. It
 * walks the root formatter, whose nested items change that shared state in order: Font and Indent
 * change it and put it back, while Break and NextLine move the pen. Items reach the root formatter
 * through AddItem, and the mouse wheel and Up/Down keys move the scroll bar by LargeChange.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

using RalnoVia.Serialization;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public partial class TextPane : AnimationWindow
	{
		/// <summary>
		/// Implementations draw by reading and advancing the shared DrawingContext, so the order of
		/// Draw calls sets the layout.
		/// </summary>
		public interface ITextFormatter {
			void Draw(DrawingContext dc);
		}
		
		#region Drawing Context Logic
		
		public partial class DrawingContext
		{
			public TextPane Pane
			{
				get
				{
					return _pane;
				}
			}
			
			public System.Drawing.Rectangle BoundingBox
			{
				get
				{
					return _boundingBox;
				}
			}
			
			public int BoundingX
			{
				get
				{
					return _boundingBox.X;
				}
			}
			
			public int BoundingY
			{
				get
				{
					return _boundingBox.Y;
				}
			}
			
			public int BoundingWidth
			{
				get
				{
					return _boundingBox.Width;
				}
			}
			
			public int BoundingHeight
			{
				get
				{
					return _boundingBox.Height;
				}
			}

			public int FontSize
			{
				get
				{
					return _fontSize;
				}
				set
				{
					if(_fontSize == value)
						return; // Ensure that we don't do extra work
						
					_fontSize = value;
					// Line height and space width come from measuring a single space at the
					// pane-mapped pixel size. DrawText, Break, NextLine and Indent read them, so
					// they always follow the current font.
					Rectangle rect = SingletonFontManager.Instance.StaticMeasure(new Rectangle(0, 0, 100, 100), this.Pane.MapFontSize(_fontSize), TextFormatFlags.Top | TextFormatFlags.Left, " ");
                    _lineHeight = rect.Height;
                    _spaceWidth = rect.Width;
				}
			}

			public int LineHeight
			{
				get
				{
					return _lineHeight;
				}
			}

			public int SpaceWidth
			{
				get
				{
					return _spaceWidth;
				}
			}

			/// <summary>
			/// LineStart is the left edge that a Break returns the pen to, and Indent shifts it.
			/// Width and Height are the room left to the right of and below the pen.
			/// </summary>
			public int LineStart;
			public int CurrentX;
			public int CurrentY;
			public int Width;
			public int Height;
			public Color Color;
			/// <summary>
			/// Alpha runs from 0 to 255 and is scaled into Color.A when drawing: Alpha 128 with
			/// Color.A 255 gives 128*255/255 = 128.
			/// </summary>
			public int Alpha;
			public TextFormatFlags FormatFlags;
			
			public Sprite Painter
			{
				get
				{
					return _painter;
				}
			}
			
			public Rectangle CurrentRectangle
			{
				get
				{
					return new Rectangle(CurrentX, CurrentY, Width, Height);
				}
			}
			
			public Point CurrentLocation
			{
				get
				{
					return new Point(CurrentX, CurrentY);
				}
			}
			
			public Size CurrentSize
			{
				get
				{
					return new Size(Width, Height);
				}
			}

			/// <summary>
			/// Once set, this is never cleared for the life of the context. Render reads it
			/// afterwards to decide whether to show the scroll bar.
			/// </summary>
			public bool OutputClipped
			{
				get
				{
					return _clipped;
				}
			}

			public void DrawText(string text)
			{
                Rectangle rectNew = this.CurrentRectangle;
                Rectangle rectSize = Rectangle.Empty;

                // A line is drawn only while a full line still fits above the bottom of the
                // bounding box. Below that the text is only measured, with a height of 2^30-1 so
                // nothing is cut off. This lets the pen keep advancing, which gives Render the
                // full content height for the scroll range.
                if (rectNew.Y + this.LineHeight <= _boundingBox.Bottom)
                {
                    rectNew.Height += this.LineHeight;
                    // Draw
                    rectSize = SingletonFontManager.Instance.StaticDraw(rectNew, this.Pane.MapFontSize(_fontSize), Color.FromArgb(this.Alpha * this.Color.A / 255, this.Color), this.FormatFlags, _painter, text);
                }
                else
                {
                    rectNew.Height = (1 << 30) - 1;
                    // Just measure
                    rectSize = SingletonFontManager.Instance.StaticMeasure(rectNew, this.Pane.MapFontSize(_fontSize), this.FormatFlags, text);
                }
				
				// X moves by the measured width, and Y moves only by the lines past the first.
				// With LineHeight 20 and a measured 120x60, CurrentX grows by 120 and CurrentY by
				// 40. Width and Height shrink by the same amounts.
				this.CurrentX += rectSize.Width;
				this.CurrentY += rectSize.Height - LineHeight;
				this.Width -= rectSize.Width;
				this.Height -= rectSize.Height - LineHeight;

				// The check uses the already-advanced CurrentY plus the full measured height, so
				// text that was drawn can still mark the output as clipped.
				if(this.CurrentY + rectSize.Height > _boundingBox.Bottom)
				{
					_clipped = true;	
				}
			}
			
			private TextPane _pane;
			private int _fontSize;
			private int _lineHeight;
			private int _spaceWidth;
			private Rectangle _boundingBox;
			private Sprite _painter;
			private bool _clipped;
		}

		#endregion

		#region TextFormatter Classes

		public class TextFormatter : 
			IAddChild, 
			ITextFormatter
		{
			/// <summary>
			/// The list is created on first use, and null items are accepted here but skipped when
			/// drawing. Returning this lets calls be chained.
			/// </summary>
			public TextFormatter AddItem(Object o)
			{
				if(_items == null)
					_items = new ArrayList();
					
				_items.Add(o);

				return this;
			}
			
			void IAddChild.AddChild(Object o)
			{
				AddItem(o);
			}
			
			public void AddText(string text)
			{
				AddItem(text);
			}

			/// <summary>
			/// Items are drawn in insertion order into the same context. A string goes straight to
			/// DrawText, and any other object is first tried through TypeConversion and then
			/// through ToString.
			/// </summary>
			public virtual void Draw(DrawingContext dc)
			{
				if(_items == null)
					return;

				foreach(Object o in _items)
				{
					if(o == null)
						continue;

					if(o is TextFormatter)
					{
						TextFormatter p = o as TextFormatter;
						p.Draw(dc);
					}
					else if(o is string)
					{
						dc.DrawText(o as string);
						}
					else
					{
						string s = TypeConversion.Convert(o, typeof(string)) as string;
						
						// If conversion failed, just try a regular toString
						if(s == null)
							s = o.ToString();
						
						if(s != null)
						{
							dc.DrawText(s);
						}
					}
				}
			}

			private ArrayList _items;
		}

		public class Break : TextFormatter
		{
			/// <summary>
			/// Starts a new line at LineStart and rebuilds the remaining size from the bounding
			/// box. Example: BoundingX 10, BoundingWidth 300 and LineStart 30 give Width 280;
			/// BoundingY 0, BoundingHeight 200 and CurrentY 40 give Height 160.
			/// </summary>
			public new static void StaticBreak(DrawingContext dc)
			{
				dc.CurrentY += dc.LineHeight;
				dc.CurrentX = dc.LineStart;
				dc.Width = dc.BoundingWidth - (dc.LineStart - dc.BoundingX);
				dc.Height = dc.BoundingHeight - (dc.CurrentY - dc.BoundingY);
			}

			/// <summary>
			/// Only the break is applied; any items added to a Break are not drawn.
			/// </summary>
			public override void Draw(DrawingContext dc)
			{
				Break.StaticBreak(dc);
			}
		}
		
		public class NextLine : TextFormatter
		{
			/// <summary>
			/// Only Y moves, so the following text keeps its column, and Width and Height are left
			/// as they were.
			/// </summary>
			public new static void StaticNextLine(DrawingContext dc)
			{
				dc.CurrentY += dc.LineHeight;
			}

			public override void Draw(DrawingContext dc)
			{
				NextLine.StaticNextLine(dc);
			}
		}

		/// <summary>
		/// A size or alpha of -1, or Color.Empty, means that setting is left as the enclosing
		/// context had it.
		/// </summary>
		public class Font : TextFormatter
		{
			public Font() : 
				this(-1, Color.Empty, -1, -1)
			{}
			
			public Font(int size) :
				this (size, Color.Empty, -1, -1)
			{}
			
			public Font(Color color) :
				this (-1, color, -1, -1)
			{}
			
			public Font(int size, Color color) :
				this (size, color, -1, -1)
			{}

			public Font(int size, Color color, int alpha) :
				this (size, color, alpha, -1)
			{}
							
			public Font(int size, Color color, int alpha, int absAlpha)
			{
				_size = size;
				_color = color;
				_alpha = alpha;
				_absAlpha = absAlpha;
			}
			
			public int Size
			{
				get
				{
					return _size;
				}
				set
				{
					_size = value;
				}
			} 
			public Color Color
			{
				get
				{
					return _color;
				}
				set
				{
					_color = value;
				}
			} 
			public int Alpha
			{
				get
				{
					return _alpha;
				}
				set
				{
					// Only this setter wraps the value modulo 256; the constructor stores alpha as
					// given.
					_alpha = value % 256;
				}
			} 
			public int AbsAlpha
			{
				get
				{
					return _absAlpha;
				}
				set
				{
					_absAlpha = value;
				}
			} 
			
			/// <summary>
			/// The context's size, colour and alpha are saved, changed for the children, then put
			/// back, so a Font only affects its own items.
			/// </summary>
			public override void Draw(DrawingContext dc)
			{
				int size = dc.FontSize;
				Color color = dc.Color;
				int alpha = dc.Alpha;
				
				if(_size != -1)
					dc.FontSize = _size;
					
				if(_color != Color.Empty)
					dc.Color = _color;

				if(_absAlpha != -1)
					dc.Alpha = _absAlpha;					

				// An absolute alpha is applied first and the relative alpha then scales it:
				// absAlpha 200 with alpha 128 gives 200*128/255 = 100.
				if(_alpha != -1)
					dc.Alpha = dc.Alpha * _alpha / 0xFF;				

				base.Draw(dc);

				// Putting the size back goes through the FontSize setter, which measures the line
				// height and space width again whenever the size really changed.
				dc.FontSize = size;
				dc.Color = color;
				dc.Alpha = alpha;
			}
			
			private int _size = -1;
			private Color _color = Color.Empty;
			private int _alpha = -1;
			private int _absAlpha = -1;
		}

		public class Indent : TextFormatter
		{
			public static readonly int SpacesPerTab = 2;

			public Indent()
			{}
			
			public Indent(int tabs)
			{
				Tabs = tabs;
			}

			/// <summary>
			/// Each setter clears the other modes, so only one way of giving the offset is active.
			/// With no setter called, _tabs defaults to 1, so a plain Indent is one tab of
			/// SpacesPerTab spaces.
			/// </summary>
			public int Tabs
			{
				get
				{
					return _tabs;
				}
				set
				{
					Clear();
					_tabs = value;
				}
			}

			public int AbsPixels
			{
				get
				{
					return _absPixels;
				}
				set
				{
					Clear();
					_absPixels = value;
				}
			}
			
			public int Pixels
			{
				get
				{
					return _pixels;
				}
				set
				{
					Clear();
					_pixels = value;
				}
			}

			public int Spaces
			{
				get
				{
					return _spaces;
				}
				set
				{
					Clear();
					_spaces = value;
				}
			}

			private void Clear()
			{
				// Int32.MinValue marks a mode as unset.
				_tabs = Int32.MinValue;
				_absPixels = Int32.MinValue;
				_pixels = Int32.MinValue;
				_spaces = Int32.MinValue;
			}
		
			/// <summary>
			/// The modes are checked in the order tabs, spaces, pixels, absolute pixels. Absolute
			/// pixels returns the offset that puts LineStart at BoundingX+absPixels: BoundingX 10,
			/// absPixels 50 and LineStart 30 give 30.
			/// </summary>
			private int GetPixelOffset(DrawingContext dc)
			{
                if (_tabs != Int32.MinValue)
                {
                    return dc.SpaceWidth * _tabs * SpacesPerTab;
                }
                else if (_spaces != Int32.MinValue)
                {
                    return dc.SpaceWidth * _spaces;
                }
                else if (_pixels != Int32.MinValue)
                {
                    return _pixels;
                }
                else if (_absPixels != Int32.MinValue)
                {
                    return dc.BoundingX + _absPixels - dc.LineStart;
                }
                else
                {
                    return 0;
                }
			}
			
			/// <summary>
			/// The pen moves to the new line start right away. Afterwards only LineStart and Width
			/// are restored, so the pen stays where the children left it until the next Break.
			/// </summary>
			public override void Draw(DrawingContext dc)
			{
				int px = this.GetPixelOffset(dc);
				dc.LineStart += px;
				dc.CurrentX = dc.LineStart;
				dc.Width -= px;
				
				base.Draw(dc);
				
				dc.LineStart -= px;
				dc.Width += px;
			}

			private int _tabs = 1;
			private int _absPixels = Int32.MinValue;
			private int _pixels = Int32.MinValue;
			private int _spaces = Int32.MinValue;
		}
		
		#endregion
		
		public TextPane()
		{
			_fontPosition = new Position();

			// The scroll bar stays hidden until Render finds that the output was clipped.
			_scrollBar = new VScrollBar();
			this.Add(_scrollBar);
			_scrollBar.Visible = false;
			_scrollBar.Scroll += new ScrollEventHandler(this.OnScroll);
			_scrollBar.Minimum = 0;
			
			// Defaults are applied only when the object is exactly a TextPane, not a subclass.
			if(typeof(TextPane) == this.GetType())
				ApplyDefaults();
		}

		#region DefaultSkinnable Properties

		[DefaultSkinnable]
		public TextFormatFlags FormatFlags
		{
			get
			{
				return _formatFlags;
			}
			set
			{
				_formatFlags = value;
			}
		}
		
		[DefaultSkinnable]
		public System.Drawing.Color Color
		{
			get
			{
				return this._textColor;
			}
			set
			{
				this._textColor = value;
			}
		}

		/// <summary>
		/// The unscaled size lives in the Y field of _fontPosition, while FontPixelSize reads the
		/// scaled pixel size cached by AdjustBounds.
		/// </summary>
		[DefaultSkinnable]
		public int FontSize
		{
			get
			{
				return _fontPosition.Y;
			}

			set
			{
				_fontPosition.Y = value;
			}
		}

		public int FontPixelSize
		{
			get
			{
				return _fontSize;
			}
			
			set
			{
				_fontPosition.AbsY = value;
			}
		}
		
		[DefaultSkinnable]
		public ITextFormatter BaseFormatter
		{
			get
			{
				return _formatter;
			}
			set
			{
				_formatter = value;
			}
		}

		/// <summary>
		/// Returns the negated scroll value, or 0 when the bar is hidden.
		/// </summary>
		public int CurrentScrollOffset
		{
			get
			{
				if(_scrollBar.Visible)
					return (int) (-_scrollBar.Value);
				else
					return 0;
			}
		}

		[DefaultSkinnable]
		public VScrollBar ScrollBar
		{
			get
			{
				return _scrollBar;
			}
		}

		#endregion

		/// <summary>
		/// The size travels through Position.AdjustRectangle in the Y field of a rectangle, so it
		/// is scaled against the top-level control and the base dimensions the same way as other
		/// positions, and Y is read back out.
		/// </summary>
		public int MapFontSize(int fontSize)
		{
			System.Drawing.Rectangle temp = new System.Drawing.Rectangle(0, fontSize, 0, 0);

			int baseWidth, baseHeight;
			this.GetBaseDimensions(out baseWidth, out baseHeight);
			
			temp = _fontPosition.AdjustRectangle(temp, this.TopLevelControl.Bounds.Width, this.TopLevelControl.Bounds.Height, baseWidth, baseHeight);
							
			return temp.Y;
		}
		
		public void Clear()
		{
			_formatter = null;
		}
		
		/// <summary>
		/// A root TextFormatter is created on first use. Window items are also registered through
		/// base.AddChildCore, which does not come back into this override.
		/// </summary>
		public TextPane AddItem(Object item)
		{
			if(_formatter == null)
				_formatter = new TextFormatter();

			// If we can take it, send it to the text formatter
			if(_formatter is IAddChild)
				((IAddChild)_formatter).AddChild(item);
				
			// Always add windows, even if they're rendered through the formatter
			if(item is Window)
				base.AddChildCore(item);

			return this;
		}
		
		protected override void AddChildCore(Object child)
		{
			// For now, always add items to the text formatter
			AddItem(child);
		}

		protected override void AddTextCore(String text)
		{
			// For now, always add items to the text formatter
			AddItem(text);
		}
		
		#region Render
		
		/// <summary>
		/// The painter is flushed before the scissor change so that queued sprites drawn by the
		/// base class are not clipped. It is flushed again so the text is drawn under the scissor
		/// before the old device settings come back.
		/// </summary>
		public override void Render()
		{
			base.Render();

			if(_formatter == null)
				return;

			// Flush any child rendering before we mess with the device
            this.Painter.Flush();

            // Save relevant device settings
			bool oldScissorTestEnable = _device.RenderState.ScissorTestEnable;
			System.Drawing.Rectangle oldScissorRect = _device.ScissorRectangle;

            // Set device settings for our rendering
			_device.RenderState.ScissorTestEnable = true;
				
			DrawingContext dc = new DrawingContext(this);
			
			// Set device settings based on the drawing text context
			_device.ScissorRectangle = dc.BoundingBox;

			// Actually draw
			_formatter.Draw(dc);

            // Ensure that the painter is fully flushed before resetting these properties
			this.Painter.Flush();

            // Restore old device settings
			_device.ScissorRectangle = oldScissorRect;
			_device.RenderState.ScissorTestEnable = oldScissorTestEnable;
			
			// Maximum is the content height minus the pane height. With BoundingY 0, offset 0,
			// CurrentY 480, LineHeight 20 and height 300, the content is 500 and Maximum is 200.
			// Value is then clamped into 0..Maximum, and any visible change raises a dirty event
			// so the pane is drawn again.
			if(dc.OutputClipped)
			{
				if(!_scrollBar.Visible)
				{
					_scrollBar.Visible = true;
					_scrollBar.Value = _scrollBar.Minimum;
					this.RaiseDirtyEvent();
				}

			    int newMaximum = (dc.CurrentY + dc.LineHeight) - (dc.BoundingY + this.CurrentScrollOffset);

				if(_scrollBar.Maximum != newMaximum - this._bounds.Height)
				{
					_scrollBar.Maximum = newMaximum - this._bounds.Height;
					this.RaiseDirtyEvent();
				}

				if(_scrollBar.Value > _scrollBar.Maximum)
					_scrollBar.Value = _scrollBar.Maximum;

				if(_scrollBar.Value < 0)
					_scrollBar.Value = 0;
			}
			else if(_scrollBar.Visible)
			{
				_scrollBar.Visible = false;
				this.RaiseDirtyEvent();
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// Delegate to base
			base.SetBoundsCore(x, y, width, height);

			// The bar fills the rightmost 3% of the width: a width of 400 puts it at x 388 with
			// width 12.
			_scrollBar.Bounds = new Rectangle((int) (0.97 * width), 0, (int) (0.03 * width), height);
		}

		/// <summary>
		/// The cached pixel font size is worked out again from _fontPosition, scaled the same way
		/// as in MapFontSize.
		/// </summary>
		public override void AdjustBounds()
		{
			base.AdjustBounds();

			System.Drawing.Rectangle temp = new System.Drawing.Rectangle(0, _fontSize, 0, 0);

			int baseWidth, baseHeight;
			this.GetBaseDimensions(out baseWidth, out baseHeight);
			
			Rectangle rect = _fontPosition.AdjustRectangle(temp, this.TopLevelControl.Bounds.Width, this.TopLevelControl.Bounds.Height, baseWidth, baseHeight);

			// Actually adjust the bounds
			_fontSize = rect.Y;
		}

		/// <summary>
		/// When the bar is shown, one and a half bar widths are taken off: a 12-pixel bar makes the
		/// text area 18 pixels narrower.
		/// </summary>
		public Rectangle ClippedTextBounds
		{
			get
			{
				Rectangle rect = base.ClippedBounds;

				if(_scrollBar.Visible)
					rect.Width -= _scrollBar.Bounds.Width + _scrollBar.Bounds.Width/2;
				
				return rect;
			}
		}
		
		#endregion

		/// <summary>
		/// A scroll only needs a redraw, because Render reads the scroll value each time.
		/// </summary>
		private void OnScroll(object sender, ScrollEventArgs args)
		{
			this.RaiseDirtyEvent();
		}
		
		#region Events
		
		#region Mouse
		
		/// <summary>
		/// A positive delta scrolls up and any other delta scrolls down, one LargeChange per event,
		/// clamped to Minimum or Maximum.
		/// </summary>
		public override void OnMouseWheel(object sender, MouseEventArgs e)
		{
			if(!_scrollBar.Visible)
				return;
			
			if(e.Delta > 0)
			{
				if(_scrollBar.Value - _scrollBar.LargeChange >= _scrollBar.Minimum)
				{
					_scrollBar.Value -= _scrollBar.LargeChange;
				}
				else
				{
					_scrollBar.Value = _scrollBar.Minimum;
				}
			}
			else
			{
				if(_scrollBar.Value + _scrollBar.LargeChange <= _scrollBar.Maximum)
				{
					_scrollBar.Value += _scrollBar.LargeChange;
				}
				else
				{
					_scrollBar.Value = _scrollBar.Maximum;
				}
			}
		}

		#endregion

		#region Keyboard

		/// <summary>
		/// Unlike the wheel handler, this runs even while the bar is hidden. The key is marked
		/// handled only when a full step fits; at an edge the value is clamped and the no-move
		/// sound plays instead.
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			if(GlobalKeys.Up.Contains(e.KeyData))
			{
				if(_scrollBar.Value - _scrollBar.LargeChange >= _scrollBar.Minimum)
				{
					_scrollBar.Value -= _scrollBar.LargeChange;
					e.Handled = true;
				}
				else
				{
					_scrollBar.Value = _scrollBar.Minimum;
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
			}
			else if(GlobalKeys.Down.Contains(e.KeyData))
			{
				if(_scrollBar.Value + _scrollBar.LargeChange <= _scrollBar.Maximum)
				{
					_scrollBar.Value += _scrollBar.LargeChange;
					e.Handled = true;
				}
				else
				{
					_scrollBar.Value = _scrollBar.Maximum;
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
			}
		}

		#endregion

		#endregion
		
		private ITextFormatter _formatter;
		private System.Drawing.Color _textColor;
		/// <summary>
		/// This is the pixel size cached by AdjustBounds, as opposed to the unscaled size held in
		/// _fontPosition.
		/// </summary>
		private int _fontSize;
		private TextFormatFlags _formatFlags = TextFormatFlags.Top | TextFormatFlags.Left;
		private Position _fontPosition;
		private VScrollBar _scrollBar;
	}
}
