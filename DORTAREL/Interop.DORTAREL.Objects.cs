/*
 * Declares managed views of COM dual interfaces so .NET code can drive an unmanaged object model
 * through runtime callable wrappers. Every member is marked InternalCall, so there is no body here
 * and the runtime forwards each call to the COM object. Four collection interfaces share one
 * layout: a VARIANT-indexed getter, Count, Insert, Remove, Add, a New factory, and a COM
 * enumerator exposed as IEnumerator for foreach. The item and command interfaces carry VARIANT or
 * interface-typed properties, and the two command interfaces attach an IXProperties bag through
 * Values. Because these are dual interfaces, the order of members in each declaration fixes the
 * vtable slot each call uses, so members must not be reordered.
 */
namespace DORTAREL
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The Guid must match the interface ID the COM object answers to, or a cast to this interface
    /// fails with InvalidCastException. DefaultMember names Command, which sits at DispId 0, so
    /// late-bound callers that use the object without a member name reach Command.
    /// </summary>
    [Guid("001000AF-3DEF-001B-10B6-DC5BA692C858"),
     ComImport,
     TypeLibType((short) 0x1040),
     DefaultMember("Command")]
    public interface IXObject
    {
        /// <summary>
        /// The getter and setter are separate vtable slots declared get then set, and that order
        /// must stay; the setter passes an interface pointer in.
        /// </summary>
        [DispId(0)]
        IXCommand Command { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        /// <summary>
        /// Index is marshalled as a VARIANT, so callers may pass an int, a string or another value;
        /// the result comes back as an interface pointer wrapped in a runtime callable wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXEvent State([In] [MarshalAs(UnmanagedType.Struct)] object Index);
        /// <summary>
        /// No PreserveSig is set, so a failing HRESULT from Cancel or SendKeyUp surfaces as a
        /// COMException or a mapped .NET exception instead of a return code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Cancel();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void SendKeyUp();
    }

    /// <summary>
    /// IXProperties derives from IEnumerable so C# foreach works; the base method is hidden by the
    /// new GetEnumerator below, which maps to the COM enumerator slot.
    /// </summary>
    [Guid("001000AF-3DEF-0007-10B6-DC5BA692C858"), ComImport, TypeLibType((short) 0x1040)]
    public interface IXProperties : IEnumerable
    {
        /// <summary>
        /// The indexer is the default member at DispId 0 and is read-only; items come back as
        /// VARIANTs converted to object, so callers must cast the result.
        /// </summary>
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// DispId -4 is the standard COM enumerator id; the custom marshaler wraps the returned
        /// IEnumVARIANT in a managed IEnumerator, so each element arrives as an object converted
        /// from a VARIANT. The marshaler type string names a specific assembly version, which must
        /// resolve on the running framework.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc((short) 1)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(1)]
        int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Index and vObject are both typed object, so swapping them compiles but sends each value
        /// to the wrong COM parameter; Add takes only the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Insert([In, MarshalAs(UnmanagedType.Struct)] object Index, [In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] object Index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] object vObject);
        /// <summary>
        /// New occupies DispId 5 in every collection here; this one yields an IXProperty, while the
        /// other collections yield IXObject or IXSendCommand from the same slot.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXProperty New();
    }

    /// <summary>
    /// IXProperty is a name and value pair of VARIANTs; DefaultMember Value at DispId 0 lets
    /// late-bound code read the property object itself as its value.
    /// </summary>
    [Guid("001000AF-3DEF-0006-10B6-DC5BA692C858"), TypeLibType((short) 0x1040), ComImport, DefaultMember("Value")]
    public interface IXProperty
    {
        [DispId(0)]
        object Value { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// Name is typed object rather than string, so it may hold any VARIANT and callers must
        /// cast when reading it.
        /// </summary>
        [DispId(1)]
        object Name { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }

    /// <summary>
    /// IXObjects repeats the IXProperties layout with the same DispIds 0 to 5 and -4, but New
    /// yields an IXObject.
    /// </summary>
    [Guid("001000AF-3DEF-001C-10B6-DC5BA692C858"), ComImport, TypeLibType((short) 0x1040)]
    public interface IXObjects : IEnumerable
    {
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc((short) 1)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(1)]
        int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Insert([In, MarshalAs(UnmanagedType.Struct)] object Index, [In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] object Index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXObject New();
    }

    /// <summary>
    /// IXGroups has the same layout again; its New also returns IXObject rather than a
    /// group-specific type, so the result is used through IXObject members.
    /// </summary>
    [Guid("001000AF-3DEF-0023-10B6-DC5BA692C858"), TypeLibType((short) 0x1040), ComImport]
    public interface IXGroups : IEnumerable
    {
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc((short) 1)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(1)]
        int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Insert([In, MarshalAs(UnmanagedType.Struct)] object Index, [In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] object Index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXObject New();
    }

    /// <summary>
    /// IXSendCommands repeats the shared collection layout; New yields an IXSendCommand.
    /// </summary>
    [Guid("001000AF-3DEF-0015-10B6-DC5BA692C858"), ComImport, TypeLibType((short) 0x1040)]
    public interface IXSendCommands : IEnumerable
    {
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [TypeLibFunc((short) 1), DispId(-4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(1)]
        int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Insert([In, MarshalAs(UnmanagedType.Struct)] object Index, [In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] object Index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] object vObject);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXSendCommand New();
    }

    /// <summary>
    /// Command is the default member at DispId 0 and is a VARIANT here, unlike IXObject where
    /// Command is an interface pointer.
    /// </summary>
    [Guid("001000AF-3DEF-0014-10B6-DC5BA692C858"), TypeLibType((short) 0x1040), ComImport, DefaultMember("Command")]
    public interface IXSendCommand
    {
        [DispId(0)]
        object Command { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(1)]
        IXConnection Connection { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        [DispId(2)]
        object Address { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// Wait and Duration are plain ints with no MarshalAs attribute, since a C# int maps
        /// directly to a 32-bit COM integer.
        /// </summary>
        [DispId(3)]
        int Wait { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(4)]
        int Duration { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In] set; }
        /// <summary>
        /// Values can be replaced as a whole through this setter, as well as edited through the
        /// collection's own Insert, Remove and Add.
        /// </summary>
        [DispId(5)]
        IXProperties Values { [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        /// <summary>
        /// State is get-only, the one read-only property on this interface; ComAliasName keeps the
        /// enum's type-library alias attached to the managed type.
        /// </summary>
        [DispId(6), ComAliasName("DORTAREL.EX10CommandState")]
        EX10CommandState State { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [return: ComAliasName("DORTAREL.EX10CommandState")] get; }
    }

    /// <summary>
    /// IXRecvCommand carries Command, Connection and Address like IXSendCommand, but at DispIds 0,
    /// 2 and 3 with CommandID at 1, so DispIds cannot be copied between the two interfaces.
    /// </summary>
    [Guid("001000AF-3DEF-0018-10B6-DC5BA692C858"), TypeLibType((short) 0x1040), ComImport, DefaultMember("Command")]
    public interface IXRecvCommand
    {
        [DispId(0)]
        object Command { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(1)]
        int CommandID { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(2)]
        IXConnection Connection { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        [DispId(3)]
        object Address { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// CommandType and CommandCode are marshalled as their enum types, with ComAliasName
        /// keeping each type-library alias.
        /// </summary>
        [DispId(4), ComAliasName("DORTAREL.EX10Comm")]
        EX10Comm CommandType { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: ComAliasName("DORTAREL.EX10Comm")] get; [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [param: In, ComAliasName("DORTAREL.EX10Comm")] set; }
        [DispId(5), ComAliasName("DORTAREL.EX10Command")]
        EX10Command CommandCode { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [return: ComAliasName("DORTAREL.EX10Command")] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In, ComAliasName("DORTAREL.EX10Command")] set; }
        [DispId(6)]
        IXProperties Values { [DispId(6), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(6), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        /// <summary>
        /// Sequence is a settable int; every property on IXRecvCommand has both get and set, unlike
        /// IXSendCommand whose State is get-only.
        /// </summary>
        [DispId(7)]
        int Sequence { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(8), ComAliasName("DORTAREL.EX10Key")]
        EX10Key KeyState { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] [return: ComAliasName("DORTAREL.EX10Key")] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] [param: In, ComAliasName("DORTAREL.EX10Key")] set; }
        /// <summary>
        /// TimestampLow and TimestampHigh are separate signed ints and no combined value is
        /// declared, so a caller joining them must treat the low part as unsigned to avoid sign
        /// extension.
        /// </summary>
        [DispId(9)]
        int TimestampLow { [DispId(9), MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [param: In] set; }
        [DispId(10)]
        int TimestampHigh { [DispId(10), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(10), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
    }
}
