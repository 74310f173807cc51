/*
 * COM advise sink that a data or view object calls back when its data, view, name, save state or
 * open state changes. All five methods are void, so no HRESULT comes back to the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation
{
    [ComImport, Guid("0000010F-0000-0000-C000-000000000046"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAdviseSink {
        /// <summary>
        /// PreserveSig keeps the exact COM signature; with a void return there is no HRESULT to
        /// convert into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void OnDataChange(ref FORMATETC pFormatetc, ref STGMEDIUM pStgmed);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void OnViewChange(uint dwAspect, int lindex);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void OnRename([MarshalAs(UnmanagedType.Interface)] IMoniker pmk);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void OnSave();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void OnClose();

    }
}
