/*
 * Parameterless callback returning a bool to whoever invokes it.
 */
namespace RalnoVia.MCEEmulation
{
    public delegate bool HideCustomViewPortHandler();


}
