/*
 * MSHTML calls Create with a namespace so the factory can register its custom element tags.
 */
using System;
using System.Runtime.InteropServices;

namespace RalnoVia.MCEEmulation {
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("3050F672-98B5-11CF-BB82-00AA00BDCE0B"), ComVisible(true)]
	public interface IElementNamespaceFactory {
		void Create([In, MarshalAs(UnmanagedType.Interface)] IElementNamespace pNamespace);
	}
}
