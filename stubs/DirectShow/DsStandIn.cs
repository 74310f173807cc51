// Stands in for COM object creation of DirectShow classes (CoCreateInstance through
// Type.GetTypeFromCLSID + Activator.CreateInstance, which fails on Mono): the project's creation sites call
// DsStandIn.Create(clsid) instead and get the plain stand-in objects of FilterGraph.cs and DvdGraph.cs.
using System;
using System.Collections.Generic;

namespace RalnoVia.ViewScape.DirectShow
{
	/// <summary>Creates the stand-in DirectShow objects by CLSID.</summary>
	public static class DsStandIn
	{
		private static readonly Dictionary<Guid, string> _filterNames = new Dictionary<Guid, string>
		{
			{ new Guid("e31b89a5-4074-11d1-bc27-000036ead8b4"), "Overlay Mixer" },
			{ new Guid("f2bf98ad-41c8-4fda-88d9-16597c71091d"), "Overlay Mixer2" },
			{ new Guid("6e8d4a22-310c-11d0-b79a-00aa003f2a4c"), "Line 21 Decoder" },
			{ new Guid("79376820-07d0-11cf-a24d-0020af0ba770"), "DirectSound Renderer" },
			{ new Guid("e26b7d23-e832-412b-a11c-cf2ba3fdc131"), "Roxio Video Decoder" },
			{ new Guid("9bc1b781-85e3-11d2-98d0-0080c84e9c39"), "CyberLink Video/SP Decoder" },
			{ new Guid("9bc1b780-85e3-11d2-98d0-0080c84e9c39"), "CyberLink Audio Decoder" },
		};

		private static readonly Guid[] _videoRenderers =
		{
			new Guid("b87beb7b-8d29-423f-ae4d-6582c10175ac"),   // CLSID_VideoMixingRenderer (project's Video_Renderer)
			new Guid("70e102b0-5556-11ce-97c0-00aa0055595a"),   // CLSID_VideoRenderer
			new Guid("51b4abf3-748f-4e3b-a276-c828330e926a"),   // CLSID_VideoMixingRenderer9
			new Guid("6bc1cffa-8fc1-4261-ac22-cfb4cc38db50"),   // CLSID_VideoRendererDefault
		};

		private static readonly Guid _dsoundRenderer = new Guid("79376820-07d0-11cf-a24d-0020af0ba770");

		/// <summary>
		/// The stand-in object for a CLSID: Clsid.FilterGraph → <see cref="FilterGraph"/>;
		/// Clsid.DvdGraphBuilder → <see cref="DvdGraphBuilder"/>; the DVD Navigator → <see cref="DvdNavigator"/>;
		/// video renderers → <see cref="VideoRendererFilter"/> (IBaseFilter + IVideoWindow); the DirectSound
		/// renderer → <see cref="AudioRendererFilter"/>; any other CLSID → a plain <see cref="StandInFilter"/>
		/// (IBaseFilter, no pins) named after the known filter or "Filter {clsid}". Guid.Empty → null (no class).
		/// </summary>
		public static object Create(Guid clsid)
		{
			if (clsid == Guid.Empty)
				return null;
			if (clsid == Clsid.FilterGraph)
				return new FilterGraph();
			if (clsid == Clsid.DvdGraphBuilder)
				return new DvdGraphBuilder();
			if (clsid == DvdNavigator.ClassId)
				return new DvdNavigator();
			if (Array.IndexOf(_videoRenderers, clsid) >= 0)
				return new VideoRendererFilter(clsid, "Video Renderer");
			if (clsid == _dsoundRenderer)
				return new AudioRendererFilter(clsid, "DirectSound Renderer");
			string name;
			if (!_filterNames.TryGetValue(clsid, out name))
				name = "Filter " + clsid.ToString("B");
			return new StandInFilter(clsid, name);
		}
	}
}
