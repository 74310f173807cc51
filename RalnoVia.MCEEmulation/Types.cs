using System;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// OLE structure that contains sizes of the menu group widths.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct OLEMENUGROUPWIDTHS
    {
        /// <summary>
        /// Marshalled inline as exactly six ints, not as a pointer; create the array with six
        /// elements before passing the struct out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] widths;
    }

    /// <summary>
    /// Structure that specifies an object that describes the media that is being passed between two subsystems.
    /// Added for compatibility with Windows CE .net
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct STGMEDIUM
    {
        /// <summary>
        /// Field order and types form the native layout; the IntPtr fields change size with process
        /// bitness.
        /// </summary>
        public int tymed;
        public IntPtr unionmember;
        public IntPtr pUnkForRelease;
    }

    /// <summary>
    /// Structure containing int width and height value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    /// <summary>
    /// Structure containing structure width and height value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(true)]
    public struct SIZEL
    {
        public int cx;
        public int cy;
    }
}
