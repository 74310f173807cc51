/*
 * Dual audio interface; Volume is read-only, so level changes go only through VolumeDown and
 * VolumeUp.
 */
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAudioMixer
    {
        [DispId(0)]
        bool Mute { get; set; }
        [DispId(1)]
        int Volume { get; }
        [DispId(2)]
        void VolumeDown();
        [DispId(3)]
        void VolumeUp();
    }
}
