/*
 * Dialog outcomes; NoValidType is -1, below the 0–6 range of results.
 */
namespace RalnoVia.MCEEmulation
{
    public enum DialogReturnValue
    {
        NoValidType=-1,
        OK=0,
        Cancel=1,
        Yes=2,
        No=3,
        Closed=4,
        Timedout=5,
        Active=6
    }
}
