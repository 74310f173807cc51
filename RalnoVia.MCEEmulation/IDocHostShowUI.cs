/*
 * Lets an MSHTML host replace the browser's own message boxes and help display. Both methods
 * return the raw HRESULT as an int. Returning S_OK tells MSHTML the host handled the request,
 * while other values leave MSHTML to show its default UI.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation
{
    [ComImport(), ComVisible(true), Guid("C4D244B0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostShowUI {
        /// <summary>
        /// On S_OK the dialog result goes to the memory lpresult points to.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
	    int ShowMessage([In] IntPtr hwnd, [In, MarshalAs(UnmanagedType.LPWStr)] string lpStrText, [In, MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption, 
            [In] uint dwType, [In, MarshalAs(UnmanagedType.LPWStr)] string lpStrHelpFile, [In] uint dwHelpContext, [Out] IntPtr lpresult);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
	    int ShowHelp([In] IntPtr hwnd, [In, MarshalAs(UnmanagedType.LPWStr)] string lpHelpFile, [In] uint uCommand, [In] uint dwData, 
            [In] POINT ptMouse, [Out,MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
    }
}
