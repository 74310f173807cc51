// Missing half of the partial class SSTexture: its constructors, the XML one reading what Serialize writes.
using System;
using System.Xml;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	public partial class SSTexture
	{
		public SSTexture()
		{
		}

		public SSTexture(XmlElement element)
		{
			_requestedFilename = element["RequestedFilename"].InnerText;
			_filename = element["Filename"].InnerText;
			_originalAspectRatio = double.Parse(element["OriginalAspectRatio"].InnerText);
			_width = int.Parse(element["Width"].InnerText);
			_height = int.Parse(element["Height"].InnerText);
			_angle = (ImageAngle)Enum.Parse(typeof(ImageAngle), element["Angle"].InnerText);
			_mirrorV = bool.Parse(element["MirrorV"].InnerText);
			_mirrorH = bool.Parse(element["MirrorH"].InnerText);
			_zoom = double.Parse(element["Zoom"].InnerText);
			_notFound = bool.Parse(element["NotFound"].InnerText);
			_dimUsed = int.Parse(element["DimUsed"].InnerText);
			_filterUsed = (Filter)Enum.Parse(typeof(Filter), element["FilterUsed"].InnerText);
		}
	}
}
