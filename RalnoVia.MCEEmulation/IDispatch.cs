/*
 * COM IDispatch declaration for late-bound calls: names are resolved to DispIds, then members are
 * invoked by DispId.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation {
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00020400-0000-0000-c000-000000000046"), ComVisible(true)]
	public interface IDispatch {
		/// <summary>
		/// Every method is PreserveSig and returns the raw HRESULT as uint, so failures arrive as
		/// values and never as exceptions.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetTypeInfoCount(out uint pcTypeInfo);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetTypeInfo(uint iTInfo, uint lcid, [MarshalAs(UnmanagedType.Interface)] out UCOMITypeInfo ppTypeInfo);

		/// <summary>
		/// Fills rgDispId with one DispId per name, cNames entries in the same order as rgsNames.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetIDsOfNames(
			ref Guid riid,
			[MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPWStr)] string[] rgsNames,
			int cNames,
			int lcid,
			[MarshalAs(UnmanagedType.LPArray)] int[] rgDispId);

		/// <summary>
		/// dwFlags chooses a method call, property get or property put; pArgErr indexes the
		/// offending argument when one is rejected.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Invoke(
			int dispIdMember,
			ref Guid riid,
			uint lcid,
			uint dwFlags,
			ref DISPPARAMS pDispParams,
			[MarshalAs(UnmanagedType.Struct)] out object pVarResult,
			out EXCEPINFO pExcepInfo,
			out uint pArgErr);
	}
}
