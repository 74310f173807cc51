/*
 * Declares the managed form of the COM interface with this IID. MSHTML calls it on a hosting
 * application to ask for UI behaviour such as context menus, host flags, drop targets, the
 * external object and URL translation. Structures such as tagPOINT and _DOCHOSTUIINFO, and
 * interfaces such as IOleCommandTarget, come from the MsHtmHstInterop assembly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MsHtmHstInterop;

namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// The interface derives directly from IUnknown, so its methods map to vtable slots in
    /// declaration order. Reordering, adding or removing a member shifts every later slot and
    /// breaks calls made from native code.
    /// </summary>
    [ComImport, ComVisible(true), Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostUIHandler
    {
	    /// <summary>
	    /// PreserveSig returns each HRESULT as a raw uint instead of turning failure codes into
	    /// exceptions. Implementers therefore return success or error codes directly.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ShowContextMenu([In, MarshalAs(UnmanagedType.U4)] uint dwID, [In] ref tagPOINT pt, [In, MarshalAs(UnmanagedType.Interface)] object pcmdtReserved, 
            [In, MarshalAs(UnmanagedType.Interface)] object pdispReserved);

        /// <summary>
        /// The In and Out attributes on the ref parameter let an implementation fill the caller's
        /// structure in place and have its changes marshalled back.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetHostInfo([In, Out] ref _DOCHOSTUIINFO info);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ShowUI([In, MarshalAs(UnmanagedType.I4)] uint dwID, [In, MarshalAs(UnmanagedType.Interface)] IOleInPlaceActiveObject activeObject, 
            [In, MarshalAs(UnmanagedType.Interface)] IOleCommandTarget commandTarget, [In, MarshalAs(UnmanagedType.Interface)] IOleInPlaceFrame frame, 
            [In, MarshalAs(UnmanagedType.Interface)] IOleInPlaceUIWindow doc);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint HideUI();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint UpdateUI();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint EnableModeless([In, MarshalAs(UnmanagedType.Bool)] bool fEnable);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint OnDocWindowActivate([In, MarshalAs(UnmanagedType.Bool)] bool fActivate);
        
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint OnFrameWindowActivate([In, MarshalAs(UnmanagedType.Bool)] bool fActivate);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ResizeBorder([In] ref tagRECT rect, [In] IOleInPlaceUIWindow doc, [In] bool fFrameWindow);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint TranslateAccelerator([In] ref tagMSG msg, [In] ref Guid group, [In, MarshalAs(UnmanagedType.I4)] uint nCmdID);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetOptionKeyPath([Out, MarshalAs(UnmanagedType.LPWStr)] out string pbstrKey, [In, MarshalAs(UnmanagedType.U4)] uint dw);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetDropTarget([In, MarshalAs(UnmanagedType.Interface)] IDropTarget pDropTarget, [Out, MarshalAs(UnmanagedType.Interface)] out IDropTarget ppDropTarget);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetExternal([Out, MarshalAs(UnmanagedType.Interface)] out object ppDispatch);

        /// <summary>
        /// Both URLs travel as null-terminated UTF-16 pointers. C# requires the out parameter to be
        /// assigned on every path, even when no translation is made.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint TranslateUrl([In, MarshalAs(UnmanagedType.U4)] uint dwTranslate, [In, MarshalAs(UnmanagedType.LPWStr)] string strURLIn, [Out, MarshalAs(UnmanagedType.LPWStr)] out string pstrURLOut);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint FilterDataObject([In, MarshalAs(UnmanagedType.Interface)] IDataObject pDO, [Out, MarshalAs(UnmanagedType.Interface)] out IDataObject ppDORet);
    }
}
