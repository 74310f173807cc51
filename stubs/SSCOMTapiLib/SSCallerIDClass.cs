// Stands in for the TAPI caller-id COM object SSCOMTapiLib.SSCallerIDClass that the Caller ID plug-in
// (CallerID) polls. No telephony here: the line devices and their ringing state are read, at each call, from
// TapiLines.xml beside the program, which a test or a try writes as a modem's TAPI line would report them:
//   <Lines>
//     <Line Device="Modem A" Name="Line 1" />
//     <Line Device="Modem B" Name="Line 2" Rings="1" CallerName="JOHN SMITH" CallerNumber="5551234567" />
//   </Lines>
// A device's id is its place in the list (0, 1, ...); no file: no devices.
using System;
using System.IO;
using System.Xml;

namespace SSCOMTapiLib
{
	public class SSCallerIDClass
	{
		/// <summary>The file of line devices and calls, beside the program</summary>
		public static string LinesFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TapiLines.xml"); }
		}

		private long _device = -1;

		private static XmlNodeList Lines()
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(LinesFile);
			}
			catch (Exception)			// no file, or being written
			{
				doc.LoadXml("<Lines/>");
			}
			return doc.SelectNodes("/Lines/Line");
		}

		/// <summary>Opens the device's line; throws for a device that is not there</summary>
		public void Initialize(uint deviceId)
		{
			if (deviceId >= Lines().Count)
				throw new ArgumentException("No line device " + deviceId);
			_device = deviceId;
		}

		public void Uninitialize()
		{
			_device = -1;
		}

		/// <summary>Ring count, caller name and number of the open line (0 and empty when it does not ring)</summary>
		public void GetStatus(out int ringCount, out string name, out string number)
		{
			XmlNodeList lines = Lines();
			XmlElement line = _device >= 0 && _device < lines.Count ? (XmlElement)lines[(int)_device] : null;
			ringCount = line == null || line.GetAttribute("Rings").Length == 0 ? 0 : int.Parse(line.GetAttribute("Rings"));
			name = line == null ? "" : line.GetAttribute("CallerName");
			number = line == null ? "" : line.GetAttribute("CallerNumber");
		}

		/// <summary>2 x N: [0, i] device name, [1, i] line name of device i</summary>
		public void GetDevices(out Array devices)
		{
			XmlNodeList lines = Lines();
			string[,] names = new string[2, lines.Count];
			for (int i = 0; i < lines.Count; i++)
			{
				names[0, i] = ((XmlElement)lines[i]).GetAttribute("Device");
				names[1, i] = ((XmlElement)lines[i]).GetAttribute("Name");
			}
			devices = names;
		}
	}
}
