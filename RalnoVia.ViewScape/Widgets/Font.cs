// Missing bitmap font behind FontManager: text is laid out and drawn with System.Drawing into a texture,
// which the sprite then draws at the target (one texture per text, colour and size, kept until cleared).
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	public class Font
	{
		private const int _MAX_CACHED_TEXTS = 256;

		private System.Drawing.Font _font;
		private Device _device;
		private Hashtable _textures = new Hashtable();

		public Font(System.Drawing.Font font)
		{
			_font = font;
		}

		public int PixelHeight
		{
			get { return _font.Height; }
		}

		public void InitializeDeviceObjects(Device device)
		{
			_device = device;
		}

		public void RestoreDeviceObjects(object sender, EventArgs e)
		{
		}

		public void InvalidateDeviceObjects(object sender, EventArgs e)
		{
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			ClearTextures();
			_device = null;
		}

		/// <summary>The part of the target the text takes, placed by the alignment flags.</summary>
		public Rectangle MeasureText(Rectangle target, TextFormatFlags flags, string text)
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (StringFormat format = StringFormatFor(flags))
			{
				int layoutWidth = (flags & TextFormatFlags.Multiline) != 0 ? Math.Max(target.Width, 1) : int.MaxValue / 2;
				SizeF size = graphics.MeasureString(text, _font, layoutWidth, format);
				int width = Math.Min((int)Math.Ceiling(size.Width), target.Width);
				int height = Math.Min((int)Math.Ceiling(size.Height), target.Height);
				int x = target.X;
				if ((flags & TextFormatFlags.Center) != 0)
					x += (target.Width - width) / 2;
				else if ((flags & TextFormatFlags.Right) != 0)
					x += target.Width - width;
				int y = target.Y;
				if ((flags & TextFormatFlags.Middle) != 0)
					y += (target.Height - height) / 2;
				else if ((flags & TextFormatFlags.Bottom) != 0)
					y += target.Height - height;
				return new Rectangle(x, y, width, height);
			}
		}

		/// <summary>Draws the text into the target with the sprite; returns the rectangle used, as tall as the whole text (like D3DX DrawText's height) where the drawing is clipped.</summary>
		public Rectangle DrawText(Rectangle target, Color color, TextFormatFlags flags, Sprite sprite, string text)
		{
			Rectangle used = MeasureText(target, flags, text);
			if (used.Width <= 0 || used.Height <= 0 || _device == null || text == null || text.Length == 0)
				return used;
			string key = text + "\0" + color.ToArgb() + "\0" + (int)flags + "\0" + used.Width + "x" + used.Height;
			Texture texture = _textures[key] as Texture;
			if (texture == null)
			{
				if (_textures.Count >= _MAX_CACHED_TEXTS)
					ClearTextures();
				texture = CreateTexture(text, color, flags, used.Size);
				_textures[key] = texture;
			}
			// The target is in screen coordinates: draw without the transform a texture draw left on the sprite.
			Matrix transform = sprite.Transform;
			sprite.Transform = Matrix.Identity;
			sprite.Draw(texture, new Rectangle(0, 0, used.Width, used.Height), new Vector3(0, 0, 0), new Vector3(used.X, used.Y, 0), Color.White);
			sprite.Transform = transform;
			return new Rectangle(used.Location, new Size(used.Width, MeasureText(new Rectangle(0, 0, target.Width, int.MaxValue / 2), flags, text).Height));
		}

		private Texture CreateTexture(string text, Color color, TextFormatFlags flags, Size size)
		{
			using (Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
			using (MemoryStream stream = new MemoryStream())
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				using (StringFormat format = StringFormatFor(flags & ~(TextFormatFlags.Center | TextFormatFlags.Right | TextFormatFlags.Middle | TextFormatFlags.Bottom)))
				using (Brush brush = new SolidBrush(color))
				{
					graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
					graphics.DrawString(text, _font, brush, new RectangleF(0, 0, size.Width, size.Height), format);
				}
				bitmap.Save(stream, ImageFormat.Png);
				stream.Position = 0;
				ImageInformation info = new ImageInformation();
				return TextureLoader.FromStream(_device, stream, (int)stream.Length, size.Width, size.Height, 1, Usage.None, Format.A8R8G8B8, Pool.Managed, Filter.None, Filter.None, 0, ref info);
			}
		}

		private static StringFormat StringFormatFor(TextFormatFlags flags)
		{
			StringFormat format = new StringFormat();
			if ((flags & TextFormatFlags.Multiline) == 0)
				format.FormatFlags |= StringFormatFlags.NoWrap;
			if ((flags & TextFormatFlags.EndEllipsize) != 0)
				format.Trimming = StringTrimming.EllipsisCharacter;
			else if ((flags & TextFormatFlags.PathEllipsize) != 0)
				format.Trimming = StringTrimming.EllipsisPath;
			return format;
		}

		private void ClearTextures()
		{
			foreach (Texture texture in _textures.Values)
				texture.Dispose();
			_textures.Clear();
		}
	}
}
