/*
 * Dual interface for a viewport whose bounds and visibility can be read and set and that can take
 * focus.
 */
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICustomViewPort
    {
        [DispId(0)]
        void Focus();

        [DispId(1)]
        IRectangle Rectangle { get; set; }

        [DispId(2)]
        bool Visible { get; set; }
    }
}
