/*
 * Declares managed views of COM dual interfaces so .NET code can work with device, event and
 * device-type objects held by an unmanaged component. No member has a managed body: the runtime
 * forwards each call through the COM object's vtable or, for late binding, through IDispatch using
 * the DispId shown. The three collection interfaces share one shape: a VARIANT-indexed default
 * item, Count, an enumerator, Insert, Remove, Add and a New factory. Element interfaces lead on to
 * further objects through properties such as Values, Commands and DeviceContainer, so callers
 * usually go from a collection to an element and on into its sub-objects.
 */
namespace DORTAREL {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Reflection;
    
    
    /// <summary>
    /// The runtime matches this interface to the COM object by its GUID. Because the interface is
    /// dual, member order here must stay in step with the unmanaged vtable, so inserting, removing
    /// or reordering members sends calls to the wrong slot. No member preserves the signature, so a
    /// failing HRESULT is raised as an exception.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0010-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IXDevices : IEnumerable {
        
        /// <summary>
        /// Default member with dispatch ID 0, so late-bound callers reach it with a plain index
        /// expression. The key and the result both travel as VARIANTs, so the COM object decides
        /// which kinds of key it accepts, and the caller must cast the returned object.
        /// </summary>
        [DispId(0)]
        object this[[In(), MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        /// <summary>
        /// No setter is declared, so the count is read-only from managed code.
        /// </summary>
        [DispId(1)]
        int Count {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        /// <summary>
        /// Dispatch ID -4 is the standard enumerator slot. The custom marshaler wraps the unmanaged
        /// IEnumVARIANT in a managed IEnumerator, which is what lets foreach walk the collection.
        /// The restricted flag hides it from browsers, and new is required because IEnumerable
        /// already declares this signature.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return : MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// Both arguments are VARIANTs, so what Index means and any bounds check are up to the COM
        /// object.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Insert([In(), MarshalAs(UnmanagedType.Struct)] object Index, [In(), MarshalAs(UnmanagedType.Struct)] object vObject);
        
        /// <summary>
        /// Index travels as a VARIANT, the same as the indexer's key.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Remove([In(), MarshalAs(UnmanagedType.Struct)] object Index);
        
        /// <summary>
        /// Unlike Insert, this takes no position argument, so the COM object decides where the item
        /// goes.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([In(), MarshalAs(UnmanagedType.Struct)] object vObject);
        
        /// <summary>
        /// Returns a typed interface pointer rather than a VARIANT, so the result can be used as
        /// IXDevice without a cast.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Interface)]
        DORTAREL.IXDevice New();
    }
    
    /// <summary>
    /// Name is both the DefaultMember and dispatch ID 0, so late-bound code that uses a device as a
    /// plain value gets its Name. If either one changes, keep the two in step.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0011-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Name")]
    public interface IXDevice {
        
        /// <summary>
        /// The setter takes the VARIANT as In only, so any change the callee makes to the passed
        /// value does not flow back to the caller.
        /// </summary>
        [DispId(0)]
        object Name {
            [DispId(0)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(0)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Same VARIANT get and set shape as Name, under its own dispatch ID.
        /// </summary>
        [DispId(1)]
        object Label {
            [DispId(1)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(1)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// This is the only string-typed member of IXDevice and the only one with just a getter. It
        /// arrives as a BSTR and is converted to a managed string.
        /// </summary>
        [DispId(2)]
        string ID {
            [DispId(2)]
            [return : MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        [DispId(3)]
        object Comment {
            [DispId(3)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(3)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Declared as a plain bool, unlike the VARIANT-typed properties, so no cast is needed on
        /// read.
        /// </summary>
        [DispId(4)]
        bool Enabled {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(4)]
            [param: In()]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        [DispId(5)]
        bool IsVisible {
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(5)]
            [param: In()]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// A sub-object reached through an interface pointer. The setter hands a different
        /// IXProperties reference to the COM object.
        /// </summary>
        [DispId(6)]
        DORTAREL.IXProperties Values {
            [DispId(6)]
            [return : MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(6)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Connection and DeviceType are VARIANTs, so this declaration does not fix their content
        /// type, and callers must check it before casting.
        /// </summary>
        [DispId(7)]
        object Connection {
            [DispId(7)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(7)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        [DispId(8)]
        object DeviceType {
            [DispId(8)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(8)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Refers to another IXDevice, so devices can be chained through this property. It can be
        /// both read and replaced.
        /// </summary>
        [DispId(9)]
        DORTAREL.IXDevice DeviceContainer {
            [DispId(9)]
            [return : MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(9)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Takes the same first three parameters as Send but has no vWait. When vAddress and
        /// vDuration are omitted, "" and 0 are boxed into VARIANTs in their place. The result is
        /// also a VARIANT, and the caller must cast it.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Struct)]
        object SendPriority([MarshalAs(UnmanagedType.Struct)] object vCommand, [In(), Optional(), DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress, [In(), Optional(), DefaultParameterValue(((int)(0)))] [MarshalAs(UnmanagedType.Struct)] object vDuration);
        
        /// <summary>
        /// Each optional argument can be left out from C#. For example, Send(cmd) goes out as
        /// Send(cmd, "", 0, 0): the empty string fills vAddress, and the zeros fill vDuration and
        /// vWait.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Struct)]
        object Send([In(), MarshalAs(UnmanagedType.Struct)] object vCommand, [In(), Optional(), DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress, [In(), Optional(), DefaultParameterValue(((int)(0)))] [MarshalAs(UnmanagedType.Struct)] object vDuration, [In(), Optional(), DefaultParameterValue(((int)(0)))] [MarshalAs(UnmanagedType.Struct)] object vWait);
        
        /// <summary>
        /// SendKeyDown and SendKeyUp share this two-parameter shape, with vAddress defaulting to ""
        /// when omitted.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Struct)]
        object SendKeyDown([In(), MarshalAs(UnmanagedType.Struct)] object vCommand, [In(), Optional(), DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress);
        
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Struct)]
        object SendKeyUp([In(), MarshalAs(UnmanagedType.Struct)] object vCommand, [In(), Optional(), DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress);
        
        /// <summary>
        /// Its parameters are a command state and an event rather than a command and an address.
        /// The event defaults to "" when omitted.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Struct)]
        object SendEvent([In(), MarshalAs(UnmanagedType.Struct)] object varCommandState, [In(), Optional(), DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object varEvent);
    }
    
    /// <summary>
    /// Follows the IXDevices shape but declares GetEnumerator before Count, so its vtable order
    /// differs even though the dispatch IDs match. Each collection interface must keep its own
    /// order.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0017-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IXEvents : IEnumerable {
        
        /// <summary>
        /// Default item with dispatch ID 0. The key and the result are VARIANTs, as in IXDevices.
        /// </summary>
        [DispId(0)]
        object this[[In(), MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        /// <summary>
        /// The same enumerator marshaling as IXDevices, which lets foreach work over events.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return : MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// No setter is declared, so the count is read-only from managed code.
        /// </summary>
        [DispId(1)]
        int Count {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        /// <summary>
        /// Insert, Remove and Add take VARIANT arguments, so the meaning of Index is up to the COM
        /// object.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Insert([In(), MarshalAs(UnmanagedType.Struct)] object Index, [In(), MarshalAs(UnmanagedType.Struct)] object vObject);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Remove([In(), MarshalAs(UnmanagedType.Struct)] object Index);
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([In(), MarshalAs(UnmanagedType.Struct)] object vObject);
        
        /// <summary>
        /// Returns a typed IXEvent pointer, so no cast is needed.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.Interface)]
        DORTAREL.IXEvent New();
    }
    
    /// <summary>
    /// EventType is both the DefaultMember and dispatch ID 0, so late-bound code that uses an event
    /// as a value gets its type.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0016-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("EventType")]
    public interface IXEvent {
        
        /// <summary>
        /// Typed as the EX10EventType enum rather than a VARIANT. ComAliasName keeps the type
        /// library's alias on the managed member so tools can map it back.
        /// </summary>
        [DispId(0)]
        [ComAliasName("DORTAREL.EX10EventType")]
        EX10EventType EventType {
            [DispId(0)]
            [return : ComAliasName("DORTAREL.EX10EventType")]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(0)]
            [param: In()]
            [param: ComAliasName("DORTAREL.EX10EventType")]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Interface pointer to an IXProperties object, which can be read and replaced, the same
        /// shape as IXDevice.Values but under dispatch ID 1.
        /// </summary>
        [DispId(1)]
        DORTAREL.IXProperties Values {
            [DispId(1)]
            [return : MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(1)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Interface pointer to an IXSendCommands object, which can be read and replaced.
        /// </summary>
        [DispId(2)]
        DORTAREL.IXSendCommands Commands {
            [DispId(2)]
            [return : MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(2)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
    }
    
    /// <summary>
    /// Keeps the same slot order as IXDevices, with Count ahead of GetEnumerator. Only New has a
    /// different signature.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0012-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IXDeviceTypes : IEnumerable {
        
        /// <summary>
        /// Default item with dispatch ID 0, keyed and returned as VARIANTs.
        /// </summary>
        [DispId(0)]
        object this[[In(), MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        [DispId(1)]
        int Count {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        /// <summary>
        /// The same enumerator marshaling as the other collections.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return : MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new System.Collections.IEnumerator GetEnumerator();
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Insert([In(), MarshalAs(UnmanagedType.Struct)] object Index, [In(), MarshalAs(UnmanagedType.Struct)] object vObject);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Remove([In(), MarshalAs(UnmanagedType.Struct)] object Index);
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([In(), MarshalAs(UnmanagedType.Struct)] object vObject);
        
        /// <summary>
        /// Unlike the other two factories, this takes a type name as a BSTR and returns a bare
        /// IDispatch object. The caller must cast the result to whatever interface it expects, and
        /// casting an RCW to an interface it does not support throws InvalidCastException.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return : MarshalAs(UnmanagedType.IDispatch)]
        object New([In(), MarshalAs(UnmanagedType.BStr)] string bszType);
    }
    
    /// <summary>
    /// Name is both the DefaultMember and dispatch ID 0.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0013-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Name")]
    public interface IXDeviceType {
        
        [DispId(0)]
        object Name {
            [DispId(0)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(0)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Parent is a VARIANT rather than a typed interface, so callers must check what it holds
        /// before casting.
        /// </summary>
        [DispId(1)]
        object Parent {
            [DispId(1)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(1)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Only a getter is declared, so this flag is read-only from managed code.
        /// </summary>
        [DispId(2)]
        bool IsVisibleByDefault {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
    }
    
    /// <summary>
    /// Declares the same three members with the same dispatch IDs as IXDeviceType, but under a
    /// different GUID, so the runtime treats it as a separate interface. A successful cast to one
    /// does not imply a cast to the other will succeed, and edits to one do not carry over to the
    /// other.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0200-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Name")]
    public interface IXDeviceTypeDefault {
        
        [DispId(0)]
        object Name {
            [DispId(0)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(0)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// A VARIANT with both a getter and a setter, as in IXDeviceType.
        /// </summary>
        [DispId(1)]
        object Parent {
            [DispId(1)]
            [return : MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(1)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        
        /// <summary>
        /// Only a getter is declared, as in IXDeviceType.
        /// </summary>
        [DispId(2)]
        bool IsVisibleByDefault {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
    }
}
