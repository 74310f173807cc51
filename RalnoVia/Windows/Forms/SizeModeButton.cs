/*
 * Builds a Button whose look comes from child controls: a stretched DoubleBufferPictureBox fills
 * it and holds the state picture, with a DotLabel inside it for the text, while OnPaint draws
 * nothing. Three states are kept in arrays indexed by ImageTypes. Normal applies when unfocused,
 * Highlight when focused, and Pressed while the left button is down with the pointer inside. Focus
 * changes, mouse events from the button or its label, and the property setters each choose a state
 * from Focused and m_bMouseDown and copy that state's image and colour onto the children.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVia.Windows.Forms
{
	public class SizeModeButton : Button
	{
		/// <summary>
		/// Values index m_ai and m_ac, so they must stay 0-based and contiguous.
		/// </summary>
		private enum ImageTypes
		{
			Normal = 0,
			Highlight = 1,
			Pressed = 2
		}

		protected Image[]	   m_ai;
		protected Color[]	   m_ac;

		protected PictureBox	m_pbBackground		= null;
		protected Label			m_lText				= null;

		protected bool m_bMouseDown			= false;

		
		public SizeModeButton()
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			
			//create image and color arrays
			m_ai = new Image[Enum.GetValues(typeof(ImageTypes)).Length];
			m_ac = new Color[Enum.GetValues(typeof(ImageTypes)).Length];
			// Images start null and colours Transparent; only the Normal colour is replaced below,
			// so Highlight and Pressed text stays Transparent until those colours are set.
			for (int i=0; i< m_ai.Length; i++)
			{
				m_ai[i] = null;
				m_ac[i] = Color.Transparent;
			}

			//create background and label
			m_pbBackground		= new DoubleBufferPictureBox();
			m_lText				= new DotLabel();
			this.Font = m_lText.Font;
			m_lText.TextAlign = ContentAlignment.MiddleCenter;
			m_ac[(int)ImageTypes.Normal] = m_lText.ForeColor;

			m_lText.Dock = DockStyle.Fill;
			
			m_pbBackground.BackColor	= Color.Transparent;
			m_lText.BackColor			= Color.Transparent;
			this.BackColor				= Color.Transparent;

			//set events
			m_lText.MouseDown				+= new MouseEventHandler(OnMouseDown);
			m_lText.MouseUp					+= new MouseEventHandler(OnMouseUp);
			m_lText.MouseMove				+= new MouseEventHandler(OnMouseMove);

			//add stuff
			m_pbBackground.Controls.Add(m_lText);
			
			m_pbBackground.Dock				= DockStyle.Fill;
			m_pbBackground.SizeMode			=  PictureBoxSizeMode.StretchImage;
			// Added through base.Controls, because the Controls property below is redirected to
			// the picture box.
			base.Controls.Add(m_pbBackground);
		}

		/// <summary>
		/// Set by a left press, and cleared on release or when focus is lost.
		/// </summary>
		public bool MouseIsDown
		{
			get {return m_bMouseDown;}
		}

		#region access members
		public PictureBoxSizeMode SizeMode
		{
			get
			{
				return m_pbBackground.SizeMode;
			}
			set
			{
				m_pbBackground.SizeMode = value;
			}
		}
		public override string Text
		{
			get
			{
				return m_lText.Text;
			}
			set
			{
				m_lText.Text = value;
			}
		}
		public override ContentAlignment TextAlign
		{
			get
			{
				return m_lText.TextAlign;
			}
			set
			{
				m_lText.TextAlign = value;
			}
		}
		/// <summary>
		/// Hides any base Image: callers work with the Normal slot, and the picture actually shown
		/// lives in m_pbBackground.Image.
		/// </summary>
		public Image Image
		{
			get
			{
				return NormalImage;
			}
			set
			{
				NormalImage = value;
			}
		}
		public Image NormalImage
		{
			get
			{
				return  m_ai[(int)ImageTypes.Normal];
			}
			set
			{
				// Normal is shown only when the button has neither focus nor a held left button.
				if(!m_bMouseDown && !this.Focused)
				{
					m_pbBackground.Image = value;
				}

				m_ai[(int)ImageTypes.Normal] = value;
				
			}
		}
		/// <summary>
		/// Hides Control.Controls, so children added by callers land on the background picture box
		/// rather than directly on the button.
		/// </summary>
		public System.Windows.Forms.Control.ControlCollection Controls
		{
			get
			{
				return m_pbBackground.Controls;
			}
		}
		public Image HighlightImage
		{
			get
			{
				return  m_ai[(int)ImageTypes.Highlight];
			}
			set
			{
				if( this.Focused && !m_bMouseDown)		//has focus, but the mouse isn't down
				{
					m_pbBackground.Image = value;
				}

				m_ai[(int)ImageTypes.Highlight] = value;
			}
		}
		public Image PressedImage
		{
			get
			{
				return  m_ai[(int)ImageTypes.Pressed];
			}
			set
			{
				if(m_bMouseDown)
				{
					m_pbBackground.Image = value;
				}


				m_ai[(int)ImageTypes.Pressed] = value;
			}
		}
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				m_lText.Font = value;
			}
		}
		public override Color ForeColor
		{
			get
			{
				return NormalColor;
			}
			set
			{
				NormalColor = value;
			}
		}
		public Color NormalColor
		{
			get
			{
				return  m_ac[(int)ImageTypes.Normal];
			}
			set
			{
				if(!m_bMouseDown && !this.Focused)
				{
					m_lText.ForeColor = value;
				}

				m_ac[(int)ImageTypes.Normal] = value;
				
			}
		}
		public Color HighlightColor
		{
			get
			{
				return  m_ac[(int)ImageTypes.Highlight];
			}
			set
			{
				if(this.Focused && !m_bMouseDown)
				{
					m_lText.ForeColor = value;
				}

				m_ac[(int)ImageTypes.Highlight] = value;
				
			}
		}
		public Color PressedColor
		{
			get
			{
				return  m_ac[(int)ImageTypes.Pressed];
			}
			set
			{
				if(m_bMouseDown)
				{
					m_lText.ForeColor = value;
				}

				m_ac[(int)ImageTypes.Pressed] = value;
			}
		}
		#endregion 
		#region miscellaneous useful stuff
		//those focus functions are called for Keyboard events
		protected override void OnGotFocus(System.EventArgs e) 
		{
			// A press calls Focus with m_bMouseDown already true, so this keeps Pressed; otherwise
			// gaining focus shows Highlight.
			if(m_bMouseDown)
			{
				m_pbBackground.Image = m_ai[(int)ImageTypes.Pressed];
			}
			else
			{
				m_pbBackground.Image = m_ai[(int)ImageTypes.Highlight];
			}

			if(m_bMouseDown)
			{
				m_lText.ForeColor = m_ac[(int)ImageTypes.Pressed];
			}
			else
			{
				m_lText.ForeColor = m_ac[(int)ImageTypes.Highlight];
			}

			
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(System.EventArgs e) 
		{
			m_pbBackground.Image = m_ai[(int)ImageTypes.Normal];
			m_lText.ForeColor = m_ac[(int)ImageTypes.Normal];

			// Clearing the press flag means later mouse moves, with no focus, leave the Normal
			// look in place.
			m_bMouseDown = false;

			base.OnLostFocus(e);
		}

		//use these for fixing +focus and -focus
		protected override void OnMouseDown(MouseEventArgs e) 
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				m_pbBackground.Image = m_ai[(int)ImageTypes.Pressed];
				m_lText.ForeColor = m_ac[(int)ImageTypes.Pressed];
				// Set before Focus(), so the OnGotFocus that Focus can trigger sees the press and
				// shows Pressed rather than Highlight.
				m_bMouseDown = true;
				this.Focus();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) 
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// Take Width 100 and Height 40. A release at (50, 20) is inside and raises Click.
				// Releases at (100, 20) and (-5, 20) are outside, since captured mouse input can
				// arrive past the edges.
				bool bIn = (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height);
				
				if(this.Focused)
				{
					m_pbBackground.Image = m_ai[(int)ImageTypes.Highlight];
				}
				else
				{
					m_pbBackground.Image = m_ai[(int)ImageTypes.Normal];
				}
				
				if(this.Focused)
				{
					m_lText.ForeColor = m_ac[(int)ImageTypes.Highlight];
				}
				else
				{
					m_lText.ForeColor = m_ac[(int)ImageTypes.Normal];
				}
				
				m_bMouseDown = false;

				// InvokeGotFocus runs OnGotFocus again, and with m_bMouseDown now false it applies
				// the Highlight image and colour.
				InvokeGotFocus(this, EventArgs.Empty);

				if(bIn)
					InvokeOnClick(this, EventArgs.Empty);
			
			}

			base.OnMouseUp(e);		
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			bool bIn = (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height);
			
			if(m_bMouseDown && bIn)
			{
				m_pbBackground.Image = m_ai[(int)ImageTypes.Pressed];
			}
			else
			{
				// Dragging outside while held falls back to Highlight. With the button up and no
				// focus, the current look is left unchanged.
				if(this.Focused || m_bMouseDown)
				{
					m_pbBackground.Image = m_ai[(int)ImageTypes.Highlight];
				}
			}

			if(m_bMouseDown && bIn)
			{
				m_lText.ForeColor = m_ac[(int)ImageTypes.Pressed];
			}
			else
			{
				if(this.Focused || m_bMouseDown)
				{
					m_lText.ForeColor = m_ac[(int)ImageTypes.Highlight];
				}
			}

			base.OnMouseMove(e);
		}

		/// <summary>
		/// Because base is not called, Paint handlers attached to this button are not raised.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			//do not paint anything; everything will be handled in subcontrols
		}

		/// <summary>
		/// Adapters with the event-handler signature, so the label's events reach the protected
		/// overrides.
		/// </summary>
		protected void OnMouseUp(object o, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		protected void OnMouseDown(object o, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		protected void OnMouseMove(object o, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		/// <summary>
		/// Public wrappers that expose protected Control members.
		/// </summary>
		public void InvokeResize() 
		{
			this.OnResize(EventArgs.Empty);
		}

		public void InvokeClick()
		{
			InvokeOnClick(this, EventArgs.Empty);
		}

		public void DestroyHandle() 
		{
			base.DestroyHandle();

		}
		#endregion
	}
}
