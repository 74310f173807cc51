using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Xml;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Container class for a D3D texture instance and its associated settings
	/// </summary>
	public partial class SSTexture : IDisposable
	{
		// Private members for accessors
		private Microsoft.DirectX.Direct3D.Texture _tex = null;
		private string _requestedFilename = null;
		private string _filename = null;
		private double _originalAspectRatio = 0;
		private int _width = 0;
		private int _height = 0;
		private ImageAngle _angle = ImageAngle.None;
		private bool _mirrorV = false;
		private bool _mirrorH = false;
		private double _zoom = 1;
		private System.Drawing.Point _offCenter;
		private bool _notFound = false;
		private int _dimUsed = 0;
		private Filter _filterUsed = Filter.None;

		private DateTime _lastAccess = DateTime.MaxValue;

		// Private consts
		private const double _MIN_ASPECT_RATIO	= 0.0;
		private const double _MAX_ZOOM			= 16.0;
		private const double _MIN_ZOOM			= 0.0625;
		private const double _NO_ZOOM			= 1.0;
		private const double _ZOOM_SCALE		= 2.0;
		private const double _ZOOM_FUDGE		= 0.000001;


		/// <summary>
		/// Accessor for the texture in this container
		/// </summary>
		public Microsoft.DirectX.Direct3D.Texture Tex { get { return _tex; } set { _tex = value; } }

		/// <summary>
		/// Accessor for the originally requested filename, passed into the loader code
		/// </summary>
		public string RequestedFilename{ get { return _requestedFilename; } set { _requestedFilename = value; } }

		/// <summary>
		/// The filename of the picture as found on disk.  This may differ from RequestedFilename if the texture
		/// was downsampled
		/// </summary>
		public string Filename { get { return _filename; } set { _filename = value; } }

		/// <summary>
		/// The aspect of width/height for the image.  If 0 the aspect is the same as the bounding box it is placed in
		/// <remarks>Setting OriginalAspectRatio below 0 will be truncated to 0.</remarks>
		/// </summary>
		public double OriginalAspectRatio { get { return _originalAspectRatio; } set { _originalAspectRatio = value; if (value < _MIN_ASPECT_RATIO ) _originalAspectRatio = _MIN_ASPECT_RATIO; } }

		/// <summary>
		/// Width of the texture
		/// </summary>
		public int Width { get { return _width; } set { _width = value; } }

		/// <summary>
		/// Height of the texture
		/// </summary>
		public int Height { get { return _height; } set { _height = value; } }

		/// <summary>
		/// Required rotation of the image
		/// </summary>
		public ImageAngle Angle { get { return _angle; } set { _angle = value; } }

		/// <summary>
		/// Whether the image should be mirrored left-to-right
		/// </summary>
		public bool MirrorV { get { return _mirrorV; } set { _mirrorV = value; } }

		/// <summary>
		/// Whether the image should be mirrored top-to-bottom
		/// </summary>
		public bool MirrorH { get { return _mirrorH; } set { _mirrorH = value; } }
		
		/// <summary>
		/// zoom level for the image as a percentage.  100 (or 1.0) is fit-to-bounds while 50 (or 0.5) half that.  
		/// A zoom of 6.25% is the minimum available, while at most 1600% (or 16.0) is allowed
		/// </summary>
		public double Zoom { get { return _zoom; } set { _zoom = value; } }

		/// <summary>
		/// The offset of the image from the center of the display area it lays in, in pixels
		/// </summary>
		public System.Drawing.Point OffCenter { get { return _offCenter; } set { _offCenter = value; } }

		/// <summary>
		/// Was this image missing (and therefore the returned Texture is a placeholder)
		/// </summary>
		public bool NotFound { get { return _notFound; } set { _notFound = value; } }

		/// <summary>
		/// The reduced dimension used, in the event that the original image was reduced to preserve memory,
		/// such as an image too large for the video hardware to retrieve
		/// </summary>
		public int DimUsed { get { return _dimUsed; } set { _dimUsed = value; } }

		/// <summary>
		/// The smoothing filter used during reduction, in the event that the original image was reduced in size
		/// </summary>
		public Filter FilterUsed { get { return _filterUsed; } set { _filterUsed = value; } }

		/// <summary>
		/// Accessor to the last access flag.  There is no mutator, and the time is set when Touch is called
		/// </summary>
		public DateTime LastAccess { get { return _lastAccess; } }

		/// <summary>
		/// Increase the zoom by a factor of 2, causing the image to appear larger in the display area.  
		/// Zoom is capped at 1600% after several zoom-in calls
		/// </summary>
		/// <returns>True if the zoom level is allowed (under the 1600% limit), false if it cannot be increased further</returns>
		public bool ZoomIn()
		{
			if( _zoom >= _MAX_ZOOM ) return false;

			_zoom *= _ZOOM_SCALE;

			if( Math.Abs(_zoom - _NO_ZOOM) < _ZOOM_FUDGE ) _zoom = _NO_ZOOM;

			return true;
		}

		/// <summary>
		/// Decrease the zoom by a factor of 2, causing the image to appear smaller in the display area.  
		/// Zoom is capped at 6.25% after several zoom-out calls
		/// </summary>
		/// <returns>True if the zoom level is allowed (above the 6.25% limit), false if it cannot be decreased further</returns>
		public bool ZoomOut()
		{
			if( _zoom <= _MIN_ZOOM ) return false;

			_zoom /= _ZOOM_SCALE;

			if( Math.Abs(_zoom - _NO_ZOOM) < _ZOOM_FUDGE ) _zoom = _NO_ZOOM;

			return true;
		}

		/// <summary>
		/// Rotate the image right in 90 degree increments until 360 degrees is reached
		/// </summary>
		public void RotateRight()
		{
			if( Angle == ImageAngle.None ) 
				Angle = ImageAngle.RotateCW90; 
			else if ( Angle == ImageAngle.RotateCW90 )
				Angle = ImageAngle.Rotate180;
			else if ( Angle == ImageAngle.Rotate180 )
				Angle = ImageAngle.RotateCCW90;
			else if ( Angle == ImageAngle.RotateCCW90 )
				Angle = ImageAngle.None;

		}
		
		/// <summary>
		/// Rotate the image left in 90 degree increments until 360 degrees is reached
		/// </summary>
		public void RotateLeft()
		{
			if( Angle == ImageAngle.None ) 
				Angle = ImageAngle.RotateCCW90; 
			else if ( Angle == ImageAngle.RotateCCW90 )
				Angle = ImageAngle.Rotate180;
			else if ( Angle == ImageAngle.Rotate180 )
				Angle = ImageAngle.RotateCW90;
			else if ( Angle == ImageAngle.RotateCW90 )
			Angle = ImageAngle.None;
		}

		/// <summary>
		/// Move the image up by the specified number of pixels
		/// </summary>
		/// <param name="increment">The number of pixels up</param>
		public void PanUp( int increment )
		{
			OffCenter = new System.Drawing.Point( OffCenter.X, OffCenter.Y - increment );
		}

		/// <summary>
		/// Move the image down by the specified number of pixels
		/// </summary>
		/// <param name="increment">The number of pixels down</param>
		public void PanDown( int increment )
		{
			OffCenter = new System.Drawing.Point( OffCenter.X, OffCenter.Y + increment );
		}

		/// <summary>
		/// Move the image left by the specified number of pixels
		/// </summary>
		/// <param name="increment">The number of pixels left</param>
		public void PanLeft( int increment )
		{
			OffCenter = new System.Drawing.Point( OffCenter.X - increment, OffCenter.Y );
		}

		/// <summary>
		/// Move the image rught by the specified number of pixels
		/// </summary>
		/// <param name="increment">The number of pixels right</param>
		public void PanRight( int increment )
		{
			OffCenter = new System.Drawing.Point( OffCenter.X + increment, OffCenter.Y );
		}

		/// <summary>
		/// Touch this containers access time
		/// </summary>
		public void Touch()
		{
			_lastAccess = DateTime.Now;
		}

		/// <summary>
		/// Save the settings of this SSTexture to an xml document.  This does *NOT* save the 3D data
		/// or the Texture instance
		/// </summary>
		/// <param name="path">The file to save the settings to</param>
		public void Serialize(string path)
		{
			XmlDocument document = new XmlDocument();
			System.Xml.XmlElement textureElement = document.CreateElement("SSTexture");
			document.AppendChild(textureElement);
			XmlElement tempElement;
			
			tempElement = document.CreateElement("RequestedFilename");
			tempElement.InnerText = _requestedFilename;
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("Filename");
			tempElement.InnerText = _filename;
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("OriginalAspectRatio");
			tempElement.InnerText = _originalAspectRatio.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("Width");
			tempElement.InnerText = _width.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("Height");
			tempElement.InnerText = _height.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("Angle");
			tempElement.InnerText = _angle.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("MirrorV");
			tempElement.InnerText = _mirrorV.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("MirrorH");
			tempElement.InnerText = _mirrorH.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("Zoom");
			tempElement.InnerText = _zoom.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("NotFound");
			tempElement.InnerText = _notFound.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("DimUsed");
			tempElement.InnerText = _dimUsed.ToString();
			textureElement.AppendChild(tempElement);

			tempElement = document.CreateElement("FilterUsed");
			tempElement.InnerText = _filterUsed.ToString();
			textureElement.AppendChild(tempElement);

			document.Save(path);
	
		}
		
		/// <summary>
		/// Create an SSTexture from an xml file. There is no guarantee that an actual Direct3D assocaited with this instance,
		/// only the attributes associated with the SSTexture itself
		/// </summary>
		/// <param name="path">The location of a .sstex xml file</param>
		/// <returns>Null if there was a problem serializing from the path</returns>
		public static SSTexture Deserialize(string path)
		{
			SSTexture texture = null;
			try
			{

				XmlDocument file = new XmlDocument();
				file.XmlResolver = null;
				file.Load( path );

				texture = new SSTexture( file.DocumentElement );

			} 
			catch(Exception e)
			{
				Trace.WriteLine("Unable to Deserialize " + path + " into SSTexture: " + e.ToString() );
			}

			return texture;
		}

		/// <summary>
		/// Release data for a texture
		/// </summary>
		public void Dispose()
		{
			try
			{
				if( Tex != null )
				{
					Tex.Dispose();
					Tex = null;
				}
			}
			catch {}

		}
	}
}
