/*
 * Integer constants for DOCHOSTUIINFO.dwDoubleClick, choosing what a double-click does.
 */
namespace RalnoVia.MCEEmulation
{
    internal struct DOCHOSTUIDBLCLICK
    {
        public const int DEFAULT = 0x0;
        public const int SHOWPROPERTIES = 0x1;
        public const int SHOWCODE = 0x2;
    };

}
