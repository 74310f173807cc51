/*
 * Builds a list row of text plus an image window whose background is the given image name, used as
 * it stands. The image window always exists after construction, because AddCommonElements creates
 * an empty one when no image was given, so Image and SetBoundsInternal can use it without a null
 * check.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class TextImageListItem : TextListItem
	{
		public TextImageListItem() {
			AddCommonElements();
		}
		
		public TextImageListItem(String text)
			: base(text)
		{
			AddCommonElements();
		}

		public TextImageListItem(String text, String image)
			: base(text)
		{
			_iconWindow = new Window();
			_iconWindow.Background = image;
			this.Add(_iconWindow);
			AddCommonElements();
		}

		public TextImageListItem(String text, String image, Object objValue)
			: base(text, objValue)
		{
			_iconWindow = new Window();
			_iconWindow.Background = image;
			this.Add(_iconWindow);
			AddCommonElements();
		}
		
		public TextImageListItem(String text, String image, Object objValue, double imagePadding)
			: base(text, objValue)
		{
			_iconWindow = new Window();
			_iconWindow.Background = image;
			this.Add(_iconWindow);
			AddCommonElements();
			// This is set after AddCommonElements, so an explicit padding replaces whatever
			// ApplyDefaults may have set.
			_imagePadding = imagePadding;
		}
		
		[DefaultSkinnable]
		public Window IconWindow
		{
			get
			{
				return _iconWindow;
			}
		}
		
		public String Image
		{
			get
			{
				return _iconWindow.Background;
			}
			set
			{
				_iconWindow.Background = value;
			}
		}
		
		[DefaultSkinnable]
		public double ImagePadding
		{
			get
			{
				return _imagePadding;
			}
			set
			{
				_imagePadding = value;
			}
		}
		
		private double _imagePadding = 0.1;
		
		private void AddCommonElements()
		{
			if(_iconWindow == null)
			{
				_iconWindow = new Window();
				this.Add(_iconWindow);
			}

			if(typeof(TextImageListItem) == this.GetType())
			{
				this.ApplyDefaults();
			}
		}

		/// <summary>The icon is a square at the row's right end, ImagePadding of the row's height inside it.</summary>
		protected override void SetBoundsInternal(int x, int y, int width, int height)
		{
			base.SetBoundsInternal(x, y, width, height);
			// For example, height 40 and padding 0.1 give 4 pixels, so the icon is 32x32 at x =
			// width - 36, y = 4; the fraction is truncated to whole pixels.
			int padding = (int)(height * _imagePadding);
			_iconBounds = new Rectangle(width - height + padding, padding, height - 2 * padding, height - 2 * padding);
			_iconWindow.Bounds = _iconBounds;
		}

		private Window _iconWindow;
		private Rectangle _iconBounds;

	}
}
