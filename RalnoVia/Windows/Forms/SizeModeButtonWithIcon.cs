/*
 * Extends SizeModeButton with an icon shown in its own stretched picture box on the background,
 * placed on every resize from the client height. The label is docked left and narrowed by the icon
 * size and its paddings, both of which are fractions of the client height. The icon box forwards
 * its mouse events to the same press, move and release handling as the label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Windows.Forms
{
	public class SizeModeButtonWithIcon : SizeModeButton
	{
		public delegate void SetIconHandler(Image i);

		protected double   m_dVerticalIconPadding;
		protected double   m_dHorizontalIconPadding;

		protected PictureBox	m_pbIcon			= null;

		public SizeModeButtonWithIcon()
		{
			m_pbIcon				= new DoubleBufferPictureBox();
			m_pbIcon.SizeMode		= PictureBoxSizeMode.StretchImage;
			m_pbIcon.BackColor		= Color.Transparent;
			m_pbIcon.Image			= null;
			// Presses on the icon go through the same handlers as the label, so the icon acts as
			// part of the button.
			m_pbIcon.MouseDown		+= new MouseEventHandler(OnMouseDown);
			m_pbIcon.MouseUp		+= new MouseEventHandler(OnMouseUp);
			m_pbIcon.MouseMove		+= new MouseEventHandler(OnMouseMove);
			
			m_lText.Dock			= DockStyle.Left;//for understanding on resize event
			m_pbBackground.Controls.Add(m_pbIcon);

			// By default the vertical pad is 1/11 of the height, applied top and bottom, and the
			// horizontal offset is 8/11 of the height.
			m_dVerticalIconPadding      = 1.0/11;
			m_dHorizontalIconPadding    = 8*m_dVerticalIconPadding;
		}

		/// <summary>
		/// Matches the SetIconHandler signature, so it can be passed as that delegate.
		/// </summary>
		public void SetIcon(Image i)
		{
			Icon = i;
		}


		public Image Icon 
		{
			get
			{
				return m_pbIcon.Image;
			}
			set
			{
				// Layout is redone only when the image actually changes.
				if(value!=m_pbIcon.Image)
				{
					m_pbIcon.Image = value;
					OnResize(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Changing a padding does not redo the layout by itself; it takes effect on the next
		/// resize or icon change.
		/// </summary>
		public 	double 				HorizontalIconPadding
		{
			get {return m_dHorizontalIconPadding;}
			set {m_dHorizontalIconPadding = value;}
		}
		public 	double 				VerticalIconPadding
		{
			get {return m_dVerticalIconPadding;}
			set {m_dVerticalIconPadding = value;}
		}

		protected override void OnResize(EventArgs ea)
		{
			try
			{

			int iHeight;

			// Without an icon the icon box collapses to zero width and the label takes the full
			// width.
			if(m_pbIcon.Image==null)
			{
			    m_pbIcon.Width = 0;
			    m_lText.Width = this.ClientSize.Width;
			}
			else 
			{
				//two pads plus space for icon
				iHeight = (int)(this.ClientSize.Height - 
					this.m_dVerticalIconPadding*this.ClientSize.Height*2);

				// Take a 110x44 client area with the default paddings. iHeight is about 44 - 2*4 =
				// 36, since the cast truncates. A 20x40 icon is taller than wide, so it gets
				// height 36 and width 36*20/40 = 18. Left is about 8/11*44 = 32, Top is (44-36)/2
				// = 4, and the label width is 110 - 36 - 64 = 10.
				if(m_pbIcon.Image.Height > m_pbIcon.Image.Width)
				{
					m_pbIcon.Height = iHeight;
					m_pbIcon.Width = (int)((m_pbIcon.Height*m_pbIcon.Image.Width)/m_pbIcon.Image.Height); 
				}
				else
				{
					m_pbIcon.Width = iHeight;
					m_pbIcon.Height = (int)((m_pbIcon.Width*m_pbIcon.Image.Height)/m_pbIcon.Image.Width);
				}

				m_pbIcon.Left = (int)(m_dHorizontalIconPadding*this.ClientSize.Height);
				m_pbIcon.Top = (this.ClientSize.Height-m_pbIcon.Height)/2;

				m_lText.Width = (this.ClientSize.Width-iHeight-m_pbIcon.Left*2);
			}

			}
			catch(Exception e)
			{AppException.PrintException(e);}
			// Runs even when the layout throws, because the exception is caught and only printed.
			base.OnResize(ea);
		}
	}

}
