/*
 * Builds a list row that pairs text with an icon window. Bitmap constructors put the image in the
 * shared texture cache under a key made unique per instance with a new GUID, then use that key as
 * the icon window's background. The other constructors get an empty icon window from
 * AddCommonElements.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class TextIconListItem : TextListItem
	{
		public TextIconListItem() {
			AddCommonElements();
		}
		
		public TextIconListItem(String text)
			: base(text)
		{
			AddCommonElements();
		}

		public TextIconListItem(String text, Bitmap icon)
			: base(text)
		{
			String iconKey = "TextIconListItem." + Guid.NewGuid().ToString();
			SingletonTextureCache.Instance.Precache(iconKey, icon);
			_iconWindow = new Window();
			_iconWindow.Background = iconKey;
			this.Add(_iconWindow);
			AddCommonElements();
		}


		public TextIconListItem(String text, Bitmap icon, Object objValue)
			: base(text, objValue)
		{
			String iconKey = "TextIconListItem." + Guid.NewGuid().ToString();
			SingletonTextureCache.Instance.Precache(iconKey, icon);
			_iconWindow = new Window();
			_iconWindow.Background = iconKey;
			this.Add(_iconWindow);
			AddCommonElements();
		}
		
		[DefaultSkinnable]
		public Window IconWindow
		{
			get
			{
				return _iconWindow;
			}
		}
		
		private void AddCommonElements()
		{
			if(_iconWindow == null)
			{
				_iconWindow = new Window();
				this.Add(_iconWindow);
			}

			// Defaults are applied only when the runtime type is exactly this class, so a subclass
			// can finish its own setup before defaults run.
			if(typeof(TextIconListItem) == this.GetType())
			{
				this.ApplyDefaults();
			}
		}

		private Window _iconWindow;
		private Rectangle _iconBounds;

	}
}
