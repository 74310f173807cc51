/*
 * Host UI info block: cbSize holds the struct's byte size, dwFlags and dwDoubleClick carry option
 * bits.
 */
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation {
	[ComVisible(true)]
	public struct DOCHOSTUIINFO {
		public uint cbSize;
		public int dwFlags;
		public int dwDoubleClick;

		public int dwReserved1;
		public int dwReserved2;
	}
}
