/*
 * Capability flags, each a distinct power of two, so values combine with bitwise OR.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace RalnoVia.MCEEmulation
{
    public enum Capabilities
    {
        DirectX=1,
        Audio=2,
        Video=4,
        IntensiveRendering=8,
        Console=16,
        ValidMask=32
    }

}
