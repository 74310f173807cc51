/*
 * Declares the COM interop types for a native X10 wrapper object: a coclass whose only method
 * reports how many adapters of a given type are present, its interface, and an event sink. The COM
 * object raises events through the _IX10WrapperEvents dispatch members. The sink helper passes
 * each event on to whichever delegate field has been assigned, so an event is ignored while its
 * field is null.
 */
namespace X10Lib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the class identifier, and ComSourceInterfaces names _IX10WrapperEvents as the
    /// outgoing event interface. The extern method has no managed body; the runtime forwards each
    /// call to the COM object.
    /// </summary>
    [ComImport, TypeLibType((short)2), Guid("B0C9DB02-C3C1-41B5-A3ED-61EB942EA927"), ComSourceInterfaces("X10Lib._IX10WrapperEvents\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class X10WrapperClass : IX10Wrapper, X10Wrapper, _IX10WrapperEvents_Event
    {
        // Methods
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetAdaptersPresent([In] int lAdapterType, out int lNumber);
    }

    [ComVisible(false)]
    public delegate void _IX10WrapperEvents_X10CommandEventHandler([MarshalAs(UnmanagedType.BStr)] string bszCommand, int eCommand, int lAddress, int eKeyState, int lSequence, int eCommandType, long qwTimeStamp);

    [ComVisible(false)]
    public delegate void _IX10WrapperEvents_X10HelpEventEventHandler(int hwndDialog, int lHelpID);

    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IX10WrapperEvents_SinkHelper : _IX10WrapperEvents
    {
        // Methods
        internal _IX10WrapperEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_X10HelpEventDelegate = null;
            this.m_X10CommandDelegate = null;
        }

        public void X10Command(string bszCommand, int eCommand, int lAddress, int eKeyState, int lSequence, int eCommandType, long qwTimeStamp)
        {
            // The null check makes an event with no handler a silent no-op instead of a
            // NullReferenceException. The arguments are passed on unchanged.
            if (this.m_X10CommandDelegate != null)
            {
                this.m_X10CommandDelegate(bszCommand, eCommand, lAddress, eKeyState, lSequence, eCommandType, qwTimeStamp);
                return;
            }
        }

        public void X10HelpEvent(int hwndDialog, int lHelpID)
        {
            if (this.m_X10HelpEventDelegate != null)
            {
                this.m_X10HelpEventDelegate(hwndDialog, lHelpID);
                return;
            }
        }

        // Fields
        public _IX10WrapperEvents_X10HelpEventEventHandler m_X10HelpEventDelegate;
        public _IX10WrapperEvents_X10CommandEventHandler m_X10CommandDelegate;
        /// <summary>
        /// This class only ever sets it to zero, so any other value must be stored by code outside
        /// it.
        /// </summary>
        public int m_dwCookie;
    }

    [TypeLibType(0x10c0), ComImport, Guid("02607FBE-600D-48B3-A043-30809F4F2F7D")]
    public interface IX10Wrapper
    {
        // Methods
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void GetAdaptersPresent([In] int lAdapterType, out int lNumber);
    }

    [TypeLibType(0x1000), Guid("CD0BC70E-9EF8-43E0-A2AB-D96DBD5EFBDB"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IX10WrapperEvents
    {
        // Methods
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void X10Command([MarshalAs(UnmanagedType.BStr)] string bszCommand, int eCommand, int lAddress, int eKeyState, int lSequence, int eCommandType, long qwTimeStamp);
        /// <summary>
        /// Dispatch calls are matched by DispId, so these numbers must match those the COM server
        /// uses when it raises the events.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void X10HelpEvent(int hwndDialog, int lHelpID);
    }
}
