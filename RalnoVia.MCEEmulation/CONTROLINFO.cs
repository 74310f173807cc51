/*
 * Value layout for a control's accelerator-table info: handle, entry count, flags.
 */
using System;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation
{
    [ComVisible(true)]
    public struct CONTROLINFO {
        uint cb;
        IntPtr hAccel;
        ushort cAccel;
        uint dwFlags;
    }

}
