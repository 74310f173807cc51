/*
 * MSHTML display services: create a display pointer, fetch the caret, and read the computed style
 * at a markup pointer position.
 */
using System;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation {
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("3050f604-98b5-11cf-bb82-00aa00bdce0b"), ComVisible(true)]
	public interface IDisplayServices {
		void CreateDisplayPointer([Out, MarshalAs(UnmanagedType.Interface)] out IDisplayPointer ppDispPointer);
		void GetCaret([Out, MarshalAs(UnmanagedType.Interface)] out IHTMLCaret ppCaret);
		void GetComputedStyle([In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer pPointer, [Out, MarshalAs(UnmanagedType.Interface)] out IHTMLComputedStyle ppComputedStyle);
	}
}
