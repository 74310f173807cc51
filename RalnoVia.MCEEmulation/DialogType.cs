/*
 * Button flags for a dialog; OK|Cancel combine to 3, Yes|No to 12.
 */
namespace RalnoVia.MCEEmulation
{
    public enum DialogType
    {
        OK=1,
        Cancel=2,
        Yes=4,
        No=8
    }
}
