// Plain stand-in for Managed DirectX 9 (Microsoft.DirectX.Direct3D): the device, written from its callers.
// Direct3D is a renderer: it is not rebuilt. The back buffer is a Bitmap that Clear fills and Sprite.Draw paints;
// Present shows it on the render window; device state is kept for whoever reads it, nothing else is drawn.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware = 1, Reference = 2 }
	[Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }
	public enum SwapEffect { Discard = 1 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	public enum DepthFormat { D16 = 80 }
	public enum PresentInterval { Default = 0, Immediate = unchecked((int)0x80000000) }

	public class PresentParameters
	{
		public bool Windowed { get; set; }
		public SwapEffect SwapEffect { get; set; }
		/// <summary>0 = the render window's client width (filled in by the device).</summary>
		public int BackBufferWidth { get; set; }
		/// <summary>0 = the render window's client height (filled in by the device).</summary>
		public int BackBufferHeight { get; set; }
		public Format BackBufferFormat { get; set; }
		public bool EnableAutoDepthStencil { get; set; }
		public DepthFormat AutoDepthStencilFormat { get; set; }
		public PresentInterval PresentationInterval { get; set; }
	}

	public struct Caps
	{
		public int MaxTextureWidth => 4096;
		public int MaxTextureHeight => 4096;
	}

	public class Transforms
	{
		internal Transforms() { }

		public Matrix World { get; set; } = Matrix.Identity;
		public Matrix View { get; set; } = Matrix.Identity;
		public Matrix Projection { get; set; } = Matrix.Identity;
	}

	public class RenderStateManager
	{
		internal RenderStateManager() { }

		public bool AlphaBlendEnable { get; set; }
		public Blend SourceBlend { get; set; }
		public Blend DestinationBlend { get; set; }
		public bool ScissorTestEnable { get; set; }
	}

	public class Device : IDisposable
	{
		readonly Control renderWindow;
		Bitmap backBuffer;
		Graphics backGraphics;

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			this.renderWindow = renderWindow ?? throw new ArgumentNullException(nameof(renderWindow));
			CreateBackBuffer(presentationParameters);
			renderWindow.Paint += RenderWindowPaint;
		}

		/// <summary>Never raised: this device is never lost.</summary>
		public event EventHandler DeviceLost;
		public event EventHandler DeviceReset;
		public event EventHandler Disposing;

		/// <summary>The parameters of the last creation or Reset, back-buffer size filled in.</summary>
		public PresentParameters PresentationParameters { get; private set; }
		public Caps DeviceCaps => new Caps();
		public Transforms Transform { get; } = new Transforms();
		public RenderStateManager RenderState { get; } = new RenderStateManager();
		public Rectangle ScissorRectangle { get; set; }
		public Material Material { get; set; }
		public VertexFormats VertexFormat { get; set; }

		public void SetTexture(int stage, Texture texture) { }
		public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) { }
		public void BeginScene() { }
		public void EndScene() { }

		/// <summary>Fills the back buffer (Target; opaque, as X8R8G8B8), within the scissor rectangle when the scissor test is on.</summary>
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			if ((flags & ClearFlags.Target) != 0)
				BeginDraw()?.Clear(Color.FromArgb(255, color));
		}

		/// <summary>Shows the back buffer on the render window, scaled to its client area (also repainted on the window's Paint).</summary>
		public void Present()
		{
			Present(renderWindow);
		}

		/// <summary>Shows the back buffer on another window instead of the render window, scaled to its client area.</summary>
		public void Present(Control overrideWindow)
		{
			if (backBuffer != null && overrideWindow.IsHandleCreated && overrideWindow.Visible)
				using (Graphics g = overrideWindow.CreateGraphics())
					ShowFrame(g, overrideWindow.ClientRectangle);
		}

		/// <summary>Re-makes the back buffer for the new parameters, then raises DeviceReset (DeviceLost is not raised: the caller invalidates first).</summary>
		public void Reset(params PresentParameters[] presentationParameters)
		{
			CreateBackBuffer(presentationParameters);
			DeviceReset?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			if (backBuffer == null)
				return;
			Disposing?.Invoke(this, EventArgs.Empty);
			renderWindow.Paint -= RenderWindowPaint;
			ReleaseBackBuffer();
		}

		/// <summary>Back-buffer Graphics with no transform, clipped to the scissor rectangle when the scissor test is on; null once disposed.</summary>
		internal Graphics BeginDraw()
		{
			if (backGraphics == null)
				return null;
			backGraphics.ResetTransform();
			if (RenderState.ScissorTestEnable)
				backGraphics.SetClip(ScissorRectangle);
			else
				backGraphics.ResetClip();
			return backGraphics;
		}

		void CreateBackBuffer(PresentParameters[] presentationParameters)
		{
			if (presentationParameters == null || presentationParameters.Length == 0 || presentationParameters[0] == null)
				throw new ArgumentException("Presentation parameters are required.", nameof(presentationParameters));
			PresentParameters p = presentationParameters[0];
			if (p.BackBufferWidth <= 0)
				p.BackBufferWidth = Math.Max(1, renderWindow.ClientSize.Width);
			if (p.BackBufferHeight <= 0)
				p.BackBufferHeight = Math.Max(1, renderWindow.ClientSize.Height);
			ReleaseBackBuffer();
			backBuffer = new Bitmap(p.BackBufferWidth, p.BackBufferHeight, PixelFormat.Format32bppPArgb);
			backGraphics = Graphics.FromImage(backBuffer);
			backGraphics.PixelOffsetMode = PixelOffsetMode.Half;
			backGraphics.Clear(Color.Black);
			PresentationParameters = p;
		}

		void ReleaseBackBuffer()
		{
			backGraphics?.Dispose();
			backBuffer?.Dispose();
			backGraphics = null;
			backBuffer = null;
		}

		void RenderWindowPaint(object sender, PaintEventArgs e)
		{
			if (backBuffer != null)
				ShowFrame(e.Graphics, renderWindow.ClientRectangle);
		}

		void ShowFrame(Graphics g, Rectangle client)
		{
			if (client.Width <= 0 || client.Height <= 0)
				return;
			g.CompositingMode = CompositingMode.SourceCopy;
			g.InterpolationMode = client.Size == backBuffer.Size ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
			g.DrawImage(backBuffer, client, 0, 0, backBuffer.Width, backBuffer.Height, GraphicsUnit.Pixel);
		}
	}
}
