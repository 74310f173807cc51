/*
 * Provides a picture-box button that cannot take focus and switches between a Normal and a Pressed
 * picture and text colour. A docked DotLabel carries the text and forwards its mouse events to the
 * overrides here. Instead of tracking enter and leave, each mouse move tests whether the pointer
 * lies inside the control's bounds. As a result, Pressed shows only while the left button is held
 * with the pointer inside, and a release raises Click only inside.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVia.Windows.Forms
{
	public class NoFocusSizeModeButton : System.Windows.Forms.PictureBox
	{
		/// <summary>
		/// Values index m_ai and m_ac, so they must stay 0-based and contiguous.
		/// </summary>
		private enum ImageTypes
		{
			Normal = 0,
			Pressed = 1
		}

		protected Image[]	   m_ai;
		protected Color[]	   m_ac;

		protected System.Windows.Forms.Label	m_lText				= null;

		protected bool m_bMouseDown			= false;
		
		public NoFocusSizeModeButton()
		{
			this.SetStyle(ControlStyles.Selectable, false);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			
			//create image and color arrays
			m_ai = new Image[Enum.GetValues(typeof(ImageTypes)).Length];
			m_ac = new Color[Enum.GetValues(typeof(ImageTypes)).Length];
			// Images start null and colours Transparent; only the Normal colour is replaced below,
			// so Pressed text stays Transparent until PressedColor is set.
			for (int i=0; i< m_ai.Length; i++)
			{
				m_ai[i] = null;
				m_ac[i] = Color.Transparent;
			}

			//create label
			m_lText = new DotLabel();
			// Uses the Font override, which copies the font to the label as well.
			this.Font = m_lText.Font;
			m_lText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			m_ac[(int)ImageTypes.Normal] = m_lText.ForeColor;

			// The label fills the control, so it receives the mouse input that the handlers below
			// forward.
			m_lText.Dock = DockStyle.Fill;
			m_lText.BackColor = Color.Transparent;

			//set events
			m_lText.MouseDown += new MouseEventHandler(OnMouseDown);
			m_lText.MouseUp += new MouseEventHandler(OnMouseUp);
			m_lText.MouseMove += new MouseEventHandler(OnMouseMove);

			//add stuff
			this.Controls.Add(m_lText);

			//set display properties
			this.BackColor = Color.Transparent;
			this.SizeMode = PictureBoxSizeMode.StretchImage;
		}

		public void DisposeImages() 
		{
			for(int i=0; i < m_ai.Length; i++)
			{
				if(m_ai[i] != null)
				{
					m_ai[i].Dispose();
					m_ai[i] = null;
				}
			}
		}

		#region access members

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

		public ContentAlignment TextAlign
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
		/// Hides PictureBox.Image: callers work with the Normal slot, while base.Image shows the
		/// current state's picture.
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
				base.Image = value;

				if(!m_bMouseDown)
				{
					base.Image = value;
				}

				m_ai[(int)ImageTypes.Normal] = value;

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
					base.Image = value;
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
				if(!m_bMouseDown)
				{
					if(!this.Focused)
					{
						m_lText.ForeColor = value;
					}
				}

				m_ac[(int)ImageTypes.Normal] = value;
				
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

		/// <summary>
		/// Only the left button enters the Pressed state; any button still reaches base handling.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) 
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				base.Image = m_ai[(int)ImageTypes.Pressed];
				m_lText.ForeColor = m_ac[(int)ImageTypes.Pressed];
				m_bMouseDown = true;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) 
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// Mouse input keeps going to the control that got the press, so a release can
				// arrive with coordinates outside it. With Width 80 and Height 30, a release at
				// (40, 10) is inside and clicks. Releases at (80, 10) and (0, 10) are outside,
				// because both bounds are exclusive.
				bool bIn = (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height);

				base.Image = m_ai[(int)ImageTypes.Normal];
				m_lText.ForeColor = m_ac[(int)ImageTypes.Normal];
				
				// Cleared before Click is raised, so handlers see the button as released.
				m_bMouseDown = false;

				if(bIn)
					InvokeOnClick(this, EventArgs.Empty);
			
			}

			base.OnMouseUp(e);		
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Same exclusive bounds test as the release, rerun on every move so dragging out and
			// back toggles the Pressed look.
			bool bIn = (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height);

			if(m_bMouseDown && bIn)
			{
				base.Image = m_ai[(int)ImageTypes.Pressed];
				m_lText.ForeColor = m_ac[(int)ImageTypes.Pressed];
			}
			else
			{
				// With the button up, or with the pointer dragged outside, each move reapplies the
				// Normal picture and colour.
				base.Image = m_ai[(int)ImageTypes.Normal];
				m_lText.ForeColor = m_ac[(int)ImageTypes.Normal];
			}

			base.OnMouseMove(e);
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
