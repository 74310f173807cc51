/*
 * Draws a skinned vertical scroll bar from child controls: a background picture box fills the
 * panel and holds two arrow buttons and three stretched picture boxes that form the thumb. Each
 * real change of the clamped Value notifies ValueChanged subscribers and then calls
 * PositionScrollBar, which sizes the thumb and places it in the gap between the arrows. Arrow
 * clicks step by SmallChange, track clicks page by LargeChange, and dragging a thumb piece maps
 * mouse travel to Value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.Util.Helpers;
namespace RalnoVia.Windows.Forms {
	[DesignerCategory("Code")]
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public partial class CustomVScrollBar : Panel {
		/// <summary>
		/// The gap from m_nfsmbUp.Bottom to m_nfsmbDown.Top is the track that both the thumb layout
		/// and the drag math use.
		/// </summary>
		NoFocusSizeModeButton	m_nfsmbUp;
		NoFocusSizeModeButton	m_nfsmbDown;
		PictureBox				m_pbBackground;
		PictureBox				m_pbScrollBarMiddle;
		PictureBox				m_pbScrollBarTop;
		PictureBox				m_pbScrollBarBottom;
		/// <summary>
		/// Thumb images; the Pressed set is shown while m_bScrolling is true.
		/// </summary>
		Image m_iScrollBarTopPressed;
		Image m_iScrollBarBottomPressed;
		Image m_iScrollBarMiddlePressed;
		Image m_iScrollBarTop;
		Image m_iScrollBarBottom;
		Image m_iScrollBarMiddle;

		/// <summary>
		/// Drag anchor in background coordinates: the piece's Top plus the mouse Y.
		/// </summary>
		Point	m_pScrollStart;
		/// <summary>
		/// Value when the drag began; each MouseMove recomputes from it, so rounding does not build
		/// up.
		/// </summary>
		int		m_iScrollValue;

		public event EventHandler ValueChanged;

		/// <summary>
		/// All three thumb pieces share the drag handlers, so any of them can be grabbed.
		/// </summary>
		void InitPictureBox(out PictureBox pbIn) {
			pbIn = new DoubleBufferPictureBox();
			pbIn.BackColor = Color.Transparent;
			pbIn.SizeMode = PictureBoxSizeMode.StretchImage;

			pbIn.MouseDown += new MouseEventHandler(ScrollBar_MouseDown);
			pbIn.MouseMove += new MouseEventHandler(ScrollBar_MouseMove);
			pbIn.MouseUp += new MouseEventHandler(ScrollBar_MouseUp);
		}

		int		m_iValue		=	0;
		int		m_iSmallChange	=	1;
		int		m_iLargeChange	=	10;
		int		m_iMinimum		=	0;
		int		m_iMaximum		=	100;

		bool	m_bScrolling	=	false;

		public CustomVScrollBar() {
			// Not Selectable
			SetStyle(ControlStyles.Selectable, false);
			// Double Buffered
			SetStyle(ControlStyles.DoubleBuffer, true);
			// Paint ourselves
			SetStyle(ControlStyles.UserPaint, true);
			// Paint everything in WM_PAINT
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			m_nfsmbUp = new NoFocusSizeModeButton();
			m_nfsmbDown = new NoFocusSizeModeButton();

			m_nfsmbUp.Click += new EventHandler(Up_Click);
			m_nfsmbDown.Click += new EventHandler(Down_Click);

			// Init Pictureboxes
			InitPictureBox(out m_pbScrollBarTop);
			InitPictureBox(out m_pbScrollBarMiddle);
			InitPictureBox(out m_pbScrollBarBottom);

			BackColor = Color.Transparent;

			m_pbBackground = new DoubleBufferPictureBox();
			m_pbBackground.BackColor = Color.Transparent;
			m_pbBackground.SizeMode = PictureBoxSizeMode.StretchImage;
			m_pbBackground.Dock = DockStyle.Fill;
			m_pbBackground.MouseDown += new MouseEventHandler(Background_MouseDown);

			// Arrows and thumb are children of the background, so their Top values share its
			// origin, which is the client origin because it docks Fill.
			Controls.Add(m_pbBackground);

			m_pbBackground.Controls.Add(m_nfsmbUp);
			m_pbBackground.Controls.Add(m_nfsmbDown);

			m_pbBackground.Controls.Add(m_pbScrollBarTop);
			m_pbBackground.Controls.Add(m_pbScrollBarMiddle);
			m_pbBackground.Controls.Add(m_pbScrollBarBottom);
		}

		int ScrollBarHeight {
			get {
				return m_pbScrollBarTop.Height + m_pbScrollBarMiddle.Height + m_pbScrollBarBottom.Height;
			}
		}

		public int Minimum {
			get {
				return m_iMinimum;
			}
			set {
				// A value above Maximum is ignored, and Value is not re-clamped to the new range.
				if (m_iMinimum != value)
					if (value <= Maximum)
						m_iMinimum = value;
			}
		}

		public int Maximum {
			get {
				return m_iMaximum;
			}
			set {
				if (m_iMaximum != value)
					if (value >= Minimum)
						m_iMaximum = value;
			}
		}

		public int Value {
			get {
				return m_iValue;
			}
			set {
				if (value < Minimum)
					value = Minimum;
				else if (value > Maximum)
					value = Maximum;

				if (m_iValue != value) {
					m_iValue = value;
					// Each handler runs on its own, so an exception from one is printed while the
					// rest still run and the thumb still moves.
					if (ValueChanged != null)
						foreach (EventHandler h in ValueChanged.GetInvocationList())
							try {
								h(this, EventArgs.Empty);
							} catch (Exception e) {
								AppException.PrintException(e);
							}
					PositionScrollBar();
				}
			}
		}

		public int SmallChange {
			get {
				return m_iSmallChange;
			}
			set {
				if (m_iSmallChange != value)
					m_iSmallChange = value;
			}
		}

		public int LargeChange {
			get {
				return m_iLargeChange;
			}
			set {
				if (m_iLargeChange != value)
					m_iLargeChange = value;
			}
		}

		public Image UpArrow {
			get {
				return m_nfsmbUp.NormalImage;
			}
			// A non-null image also replaces the down arrow's image with a vertically flipped copy
			// and disposes the old one; the button bounds follow on the next resize.
			set {
				m_nfsmbUp.NormalImage =	value;

				if (value != null) {
					if (m_nfsmbDown.NormalImage != null)
						m_nfsmbDown.NormalImage.Dispose();
					
					m_nfsmbDown.NormalImage = new Bitmap(value);
					m_nfsmbDown.NormalImage.RotateFlip(RotateFlipType.RotateNoneFlipY);
				}
			}
		}

		public Image UpArrowPressed {
			get {
				return m_nfsmbUp.PressedImage;
			}
			set {
				m_nfsmbUp.PressedImage = value;

				if (value != null) {
					if (m_nfsmbDown.PressedImage != null)
						m_nfsmbDown.PressedImage.Dispose();
					
					m_nfsmbDown.PressedImage = new Bitmap(value);
					m_nfsmbDown.PressedImage.RotateFlip(RotateFlipType.RotateNoneFlipY);
				}
			}
		}

		/// <summary>
		/// Thumb images take effect at the next PositionScrollBar, such as through ApplySkin.
		/// </summary>
		public Image ScrollBarTopPressed {
			set {
				m_iScrollBarTopPressed = value;
			}
			get {
				return m_iScrollBarTopPressed;
			}
		}

		public Image ScrollBarMiddlePressed {
			set {
				m_iScrollBarMiddlePressed = value;
			}
			get {
				return m_iScrollBarMiddlePressed;
			}
		}

		public Image ScrollBarBottomPressed {
			set {
				m_iScrollBarBottomPressed = value;
			}
			get {
				return m_iScrollBarBottomPressed;
			}
		}

		public Image ScrollBarTop {
			set {
				m_iScrollBarTop = value;
			}
			get {
				return m_iScrollBarTop;
			}
		}

		public Image ScrollBarMiddle {
			set {
				m_iScrollBarMiddle = value;
			}
			get {
				return m_iScrollBarMiddle;
			}
		}

		public Image ScrollBarBottom {
			set {
				m_iScrollBarBottom = value;
			}
			get {
				return m_iScrollBarBottom;
			}
		}

		public override Image BackgroundImage {
			get {
				return m_pbBackground.Image;
			}
			set {
				m_pbBackground.Image = value;
			}
		}

		/// <summary>
		/// Maps mouse travel over the free track onto the range. With range 0..100, a 200 px track
		/// and a 40 px thumb, moving 16 px down gives Value = start + 16*100/160 = start + 10. The
		/// check avoids dividing by zero when the thumb fills the track.
		/// </summary>
		void ScrollBar_MouseMove(object sender, MouseEventArgs e) {
			if (m_bScrolling)
				if (ScrollBarHeight != m_nfsmbDown.Top - m_nfsmbUp.Bottom)
					Value = m_iScrollValue - (m_pScrollStart.Y - (((Control)sender).Top + e.Y)) *
						(Maximum - Minimum) / ((m_nfsmbDown.Top - m_nfsmbUp.Bottom) - ScrollBarHeight);
		}

		void ScrollBar_MouseDown(object sender, MouseEventArgs e) {
			m_bScrolling = true;
			m_iScrollValue = Value;
			m_pScrollStart = new Point(((Control)sender).Left + e.X, ((Control)sender).Top + e.Y);
			PositionScrollBar();
		}

		void ScrollBar_MouseUp(object sender, MouseEventArgs e) {
			m_bScrolling = false;
			PositionScrollBar();
		}

		/// <summary>
		/// Only clicks outside the thumb reach here: a click below the thumb's top pages down, a
		/// click above pages up, and the Value setter clamps.
		/// </summary>
		void Background_MouseDown(object sender, MouseEventArgs e) {
			if (e.Y > m_pbScrollBarTop.Top)
				Value += LargeChange;
			else
				Value -= LargeChange;
		}

		void Down_Click(object sender, EventArgs e) {
			if (Value + SmallChange <= Maximum)
				Value += SmallChange;
			else
				Value = Maximum;
		}

		void Up_Click(object sender, EventArgs e) {
			if (Value - SmallChange >= Minimum)
				Value -= SmallChange;
			else
				Value = Minimum;
		}

		/// <summary>
		/// Arrow heights keep each image's aspect ratio at the control width, so a 16x20 image at
		/// width 32 is 40 px tall; the arrows are laid out first because the thumb fits between
		/// them.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			if (m_nfsmbUp.NormalImage != null)
				m_nfsmbUp.Bounds = new Rectangle(0, 0, ClientSize.Width, m_nfsmbUp.NormalImage.Height * ClientSize.Width / m_nfsmbUp.NormalImage.Width);
			
			int iHeight;

			if (m_nfsmbDown.NormalImage != null) {
				iHeight = m_nfsmbDown.NormalImage.Height * ClientSize.Width / m_nfsmbDown.NormalImage.Width;
				m_nfsmbDown.Bounds = new Rectangle(0, ClientSize.Height - iHeight, ClientSize.Width, iHeight);
			}

			PositionScrollBar(false);

			base.OnResize(e);
		}

		void PositionScrollBar() {
			PositionScrollBar(true);
		}

		void PositionScrollBar(bool bUpdate) {
			// Invalidates the thumb's old area before moving it, so the vacated pixels repaint.
			Invalidate(new Rectangle(0, m_pbScrollBarTop.Top, ClientSize.Width, ScrollBarHeight));

			if (m_bScrolling) {
				m_pbScrollBarTop.Image = m_iScrollBarTopPressed;
				m_pbScrollBarMiddle.Image = m_iScrollBarMiddlePressed;
				m_pbScrollBarBottom.Image = m_iScrollBarBottomPressed;
			}
			else {
				m_pbScrollBarTop.Image = m_iScrollBarTop;
				m_pbScrollBarMiddle.Image = m_iScrollBarMiddle;
				m_pbScrollBarBottom.Image = m_iScrollBarBottom;
			}

			int iTrackSpace = m_nfsmbDown.Top - m_nfsmbUp.Bottom;
			int iTrackHeight = 0;

			// Thumb length is LargeChange's share of the range: LargeChange 10, track 200 and
			// range 0..100 give 10*200/101 = 19 px.
			if (Maximum == Minimum)
				iTrackHeight = iTrackSpace;
			else
				iTrackHeight = LargeChange * iTrackSpace / (Maximum - Minimum + 1);

			// Verify track size
			if (iTrackHeight > iTrackSpace)
				iTrackHeight = iTrackSpace;

			// Calculate value to snap track to
			int iTrackTop = 0;

			// With those numbers and Value 50, the top lands (200-19)*50/100 = 90 px below the up
			// arrow.
			if (Maximum == Minimum)
				iTrackTop = m_nfsmbUp.Bottom;
			else
				iTrackTop = m_nfsmbUp.Bottom + (iTrackSpace - iTrackHeight) * (Value - Minimum) / (Maximum - Minimum);

			int iTopHeight = 0;

			// Cap heights scale the image height to the control width.
			if (m_pbScrollBarTop.Image != null)
				iTopHeight = m_pbScrollBarTop.Image.Height * ClientSize.Width / m_pbScrollBarTop.Image.Width;

			int iEndHeight = 0;

			if (m_pbScrollBarBottom.Image != null)
				iEndHeight = m_pbScrollBarBottom.Image.Height * ClientSize.Width / m_pbScrollBarBottom.Image.Width;

			int iMidHeight = 0;

			// Caps taller than the track split it equally; caps that fit within the thumb length
			// leave the rest to the middle; otherwise the middle is zero and the thumb is just the
			// caps.
			if ((iEndHeight + iTopHeight) > iTrackSpace) {
				iEndHeight = iTopHeight = iTrackSpace / 2;
			}
			else if ((iEndHeight + iTopHeight) <= iTrackHeight) {
				iMidHeight = iTrackHeight - iTopHeight - iEndHeight;
			}

			// Pulls the thumb up so it cannot overlap the down arrow.
			if ((((iTopHeight + iEndHeight + iMidHeight) + iTrackTop) > m_nfsmbDown.Top))
				iTrackTop = m_nfsmbDown.Top - iTopHeight - iEndHeight - iMidHeight;

			// These moves skip redraw; the invalidation above and the optional Update make them
			// visible.
			Helpers.MoveAndSizeNoUpdate(m_pbScrollBarTop, 0, iTrackTop, ClientSize.Width, iTopHeight);
			Helpers.MoveAndSizeNoUpdate(m_pbScrollBarMiddle, 0, iTrackTop + iTopHeight, ClientSize.Width, iMidHeight);
			Helpers.MoveAndSizeNoUpdate(m_pbScrollBarBottom, 0, iTrackTop + iTopHeight + iMidHeight, ClientSize.Width, iEndHeight);

			if (bUpdate) Update();
		}

		/// <summary>
		/// Re-lays the thumb after its images change; the arrows follow only on resize.
		/// </summary>
		public void ApplySkin() {
			PositionScrollBar(false);
		}
	}
}
