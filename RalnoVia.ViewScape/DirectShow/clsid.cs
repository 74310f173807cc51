/*
 * Gathers DirectShow interop helpers: automation boolean constants and a native lookup of error
 * text.
 */
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.DirectX ;
using Microsoft.DirectX.Direct3D ;
using Microsoft.DirectX.DirectSound;
using RalnoVia.ViewScape.DirectShow;

namespace RalnoVia.ViewScape.DirectShow
{
	/// <summary>
	/// From quartz.idl -
	/// </summary>
	[ComVisibleAttribute(false)]
	public class DsHlp
	{
    public const int OATRUE  = -1;
    public const int OAFALSE = 0;

    /// <summary>
    /// Writes up to max characters of the message for hr into buf.
    /// </summary>
    [DllImport("quartz.dll", CharSet=CharSet.Auto)]
    public static extern int AMGetErrorText(int hr, System.Text.StringBuilder buf, int max);
	}

} // namespace
