namespace DORTAREL {
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Connection
    /// </summary>
    [Guid("001000AF-3DEF-0008-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [DefaultMember("Name")]
    [ComImport()]
    public interface IXConnection {
        /// <summary>
        /// Name
        /// </summary>
        [DispId(0)]
        object Name { 
            // The getter returns a VARIANT, so the value's runtime type is whatever the server
            // stores. DispId(0) together with DefaultMember("Name") makes Name the default member
            // for late-bound callers.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            // The setter's DispId must equal the getter's so IDispatch resolves both to one
            // property. Vtable slots follow declaration order here, so keep get before set.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(0)]
            set;
        }
        
        /// <summary>
        /// Keys in the Settings collection are: 
        /// "ID", "Invert", "Local", "Port", "RepeatLength", "RepeatRate", "Delay", "DeviceType"
        /// </summary>
        [DispId(1)]
        IXProperties Values { 
            // Values is marshalled as an interface pointer, not a VARIANT, so the result is
            // already typed as IXProperties.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
            // The setter hands over the IXProperties pointer itself rather than a VARIANT wrapping
            // it.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Interface), In]
            [DispId(1)]
            set;
        }
        
        /// <summary>
        /// Comment
        /// </summary>
        [DispId(2)]
        object Comment { 
            // Comment comes back as a VARIANT, so callers should not assume it is a string.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(2)]
            get;
            // The setter takes a VARIANT in-only argument and keeps DispId(2) to match the getter.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(2)]
            set;
        }
        
        /// <summary>
        /// Connect
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Connect() ;
        
        /// <summary>
        /// Disconnect
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Disconnect() ;
        
        /// <summary>
        /// ConnectStatus (Empty string or null if no problems)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ConnectStatus() ;
        
        /// <summary>
        /// ConnectTime (Seconds it takes from start of Connect to Dispatch event EVENT_CONNECT)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        double ConnectTime() ;
        
        /// <summary>
        /// IsConnected
        /// 
        /// status
        /// 
        /// Description
        /// 
        /// 0
        /// Not connected
        /// 
        /// 1
        /// Connected
        /// 
        /// 2
        /// Still trying to connect
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        int IsConnected() ;
        
        /// <summary>
        /// Return an object that the user can use to current values to
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Extended() ;
        
        /// <summary>
        /// QueueDepth (Number of commands in queue, waiting to be sent)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        int QueueDepth() ;
        
        /// <summary>
        /// CancelAllCommands (Cancel all DORTAREL commands including the current one)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void CancelAllCommands() ;
        
        /// <summary>
        /// SendPriority (Send a command priority)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object SendPriority([MarshalAs(UnmanagedType.Struct)] object varCommand, [Optional, DefaultParameterValue("")] [In, MarshalAs(UnmanagedType.Struct)] object varAddress, [Optional, DefaultParameterValue(0)] [In, MarshalAs(UnmanagedType.Struct)] object varDuration) ;
        
        /// <summary>
        /// Send (Send a command wait if Wait=True)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Send([In, MarshalAs(UnmanagedType.Struct)] object varCommand, [Optional, DefaultParameterValue("")] [In, MarshalAs(UnmanagedType.Struct)] object varAddress, [Optional, DefaultParameterValue(0)] [In, MarshalAs(UnmanagedType.Struct)] object varDuration, [Optional, DefaultParameterValue(0)] [In, MarshalAs(UnmanagedType.Struct)] object varWait) ;
        
        /// <summary>
        /// SendKeyDown (Blocking call while a key is being held down)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object SendKeyDown([In, MarshalAs(UnmanagedType.Struct)] object varCommand, [Optional, DefaultParameterValue("")] [In, MarshalAs(UnmanagedType.Struct)] object varAddress) ;
        
        /// <summary>
        /// SendKeyUp (End the blocking KeyDown call)
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object SendKeyUp([In, MarshalAs(UnmanagedType.Struct)] object varCommand, [Optional, DefaultParameterValue("")] [In, MarshalAs(UnmanagedType.Struct)] object varAddress) ;
    }
    
    /// <summary>
    /// ConnectionType base class
    /// </summary>
    [Guid("001000AF-3DEF-000B-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [DefaultMember("Name")]
    [ComImport()]
    public interface IXConnectionType {
        /// <summary>
        /// Name
        /// </summary>
        [DispId(0)]
        object Name { 
            // Each connection type has its own GUID. COM identifies the interface by that GUID,
            // not by its name, so changing it makes the cast to this interface fail.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            // The setter's DispId must equal the getter's, as in IXConnection.Name.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(0)]
            set;
        }
    }
    
    /// <summary>
    /// Connection type Local Receiver
    /// </summary>
    [Guid("001000AF-3DEF-000D-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [DefaultMember("Name")]
    [ComImport()]
    public interface IXConnectionTypeLocalRecv {
        /// <summary>
        /// Name
        /// </summary>
        [DispId(0)]
        object Name { 
            // Same Name layout as IXConnectionType; only the GUID tells this interface apart.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            // The setter keeps DispId(0) to match the getter.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(0)]
            set;
        }
    }
    
    /// <summary>
    /// ConnectionType Local Sender
    /// </summary>
    [Guid("001000AF-3DEF-000C-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [DefaultMember("Name")]
    [ComImport()]
    public interface IXConnectionTypeLocalSend {
        /// <summary>
        /// Name
        /// </summary>
        [DispId(0)]
        object Name { 
            // Same Name layout as IXConnectionType; only the GUID tells this interface apart.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            // The setter keeps DispId(0) to match the getter.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(0)]
            set;
        }
    }
    
    /// <summary>
    /// ConnectionType Client
    /// </summary>
    [Guid("001000AF-3DEF-000E-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [DefaultMember("Name")]
    [ComImport()]
    public interface IXConnectionTypeNetClient {
        /// <summary>
        /// Name
        /// </summary>
        [DispId(0)]
        object Name { 
            // Same Name layout as IXConnectionType; only the GUID tells this interface apart.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            // The setter keeps DispId(0) to match the getter.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(0)]
            set;
        }
    }
    
    /// <summary>
    /// ConnectionType Server
    /// </summary>
    [Guid("001000AF-3DEF-000F-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [DefaultMember("Name")]
    [ComImport()]
    public interface IXConnectionTypeNetServer {
        /// <summary>
        /// Name
        /// </summary>
        [DispId(0)]
        object Name { 
            // Same Name layout as IXConnectionType; only the GUID tells this interface apart.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
            // The setter keeps DispId(0) to match the getter.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Struct), In]
            [DispId(0)]
            set;
        }
    }
    
    /// <summary>
    /// Connection Types collection
    /// </summary>
    [Guid("001000AF-3DEF-000A-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [ComImport()]
    public interface IXConnectionTypes : System.Collections.IEnumerable {
        /// <summary>
        /// Item
        /// </summary>
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { 
            // The indexer is read-only. Index is passed as a VARIANT, so any type the server
            // accepts can be used, and the item comes back as a VARIANT.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
        }
        
        /// <summary>
        /// Here GetEnumerator is declared before Count, unlike IXConnections. Vtable slots follow
        /// declaration order, so reordering members makes calls land in the wrong slot. DispId(-4)
        /// is the standard new-enum id. The custom marshaler wraps the returned IEnumVARIANT as an
        /// IEnumerator so foreach works. The "new" modifier makes this method the one foreach binds
        /// to, and FRestricted hides it from object browsers. The marshaler's strong name must
        /// resolve at runtime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [DispId(-4)]
        new System.Collections.IEnumerator GetEnumerator() ;
        
        /// <summary>
        /// Count
        /// </summary>
        [DispId(1)]
        int Count { 
            // This int maps to a 32-bit COM long, so no MarshalAs is needed.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
   }
    
    /// <summary>
    /// Connections collection
    /// </summary>
    [Guid("001000AF-3DEF-0009-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [ComImport()]
    public interface IXConnections : System.Collections.IEnumerable {
        /// <summary>
        /// Item
        /// </summary>
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { 
            // Index and the result are VARIANTs, as in IXConnectionTypes.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            get;
        }
        
        /// <summary>
        /// Count
        /// </summary>
        [DispId(1)]
        int Count { 
            // Count sits before GetEnumerator here, which matches this interface's slot order;
            // keep the two as declared.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
        
        /// <summary>
        /// This is the same new-enum setup as IXConnectionTypes: DispId(-4) plus the
        /// IEnumVARIANT-to-IEnumerator marshaler lets foreach iterate the connections.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [DispId(-4)]
        new System.Collections.IEnumerator GetEnumerator() ;
        
        /// <summary>
        /// Insert new item into the collection
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Insert([In, MarshalAs(UnmanagedType.Struct)] object Index, [In, MarshalAs(UnmanagedType.Struct)] object vObject) ;
        
        /// <summary>
        /// Remove a member from the collection
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] object Index) ;
        
        /// <summary>
        /// Add a new member to the collection
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] object vObject) ;
        
        /// <summary>
        /// Create a new instance of the object and return the reference
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXConnection New() ;
    }
}
