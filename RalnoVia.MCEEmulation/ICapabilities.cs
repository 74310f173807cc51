/*
 * Read-only dual interface of yes/no capability checks with DispIds 0 to 5. IsDisplayTV has no
 * counterpart in the Capabilities enum.
 */
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation {
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICapabilities {
		[DispId(0)]
		bool IsAudioAllowed {
			get;
		}
		[DispId(1)]
		bool IsConsole {
			get;
		}
		[DispId(2)]
		bool IsDirectXAllowed {
			get;
		}
		[DispId(3)]
		bool IsDisplayTV {
			get;
		}
		[DispId(4)]
		bool IsIntensiveRenderingAllowed {
			get;
		}
		[DispId(5)]
		bool IsVideoAllowed {
			get;
		}
	}
}
