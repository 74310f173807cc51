/*
 * Declares the managed view of a COM type library: two creatable coclasses, the event source
 * interfaces and delegate types for the calls their objects make back, and the integer enums used
 * as argument and event values. Creating X10ControlClass or X10InterfaceClass with new asks COM
 * for the object registered under that class's Guid. Each extern method call is then forwarded by
 * the runtime to that object, and a failing HRESULT surfaces as an exception. Parameters typed
 * object travel as VARIANTs. Events go the other way: the COM object calls X10Command or
 * X10HelpEvent on a source interface, with arguments shaped as the delegates below declare.
 */
namespace DORTAREL
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Coclass for the control object. ComSourceInterfaces names _DIX10ControlEvents as its only
    /// event source, written as a null-separated, double-null-terminated string, so renaming that
    /// interface means editing this string too. ClassInterface None means no class interface is
    /// produced; callers reach members through the implemented interfaces or the methods declared
    /// here.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-2DEF-0001-10B6-DC5BA692C858")]
    [DefaultMember("Interface")]
    [ComSourceInterfaces("DORTAREL._DIX10ControlEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class X10ControlClass : IX10Control, X10Control, _DIX10ControlEvents_Event
    {
        
        /// <summary>
        /// Both arguments and the result are VARIANTs, so any boxed value can be passed and the
        /// result comes back as object; a VARIANT holding nothing arrives as null. Late-bound
        /// callers reach this member by DispId 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(2)]
        public virtual extern object Command([In()] [MarshalAs(UnmanagedType.Struct)] object varCommand, [In()] [MarshalAs(UnmanagedType.Struct)] object varParam);
        
        /// <summary>
        /// DispIds 2 to 5 must keep matching the COM object's own members, since dispatch calls
        /// bind by number, not by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        public virtual extern void Show([In()] bool fIsHideOnCloseSet);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void Hide();
        
        /// <summary>
        /// This class keeps no managed state, so Close acts only on the COM object; the runtime
        /// wrapper stays alive until it is released, for example with Marshal.ReleaseComObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void Close();
    }
    
    /// <summary>
    /// Coclass with two event sources, the dispatch-based _DIX10InterfaceEvents and the
    /// IUnknown-based _IX10InterfaceEvents, listed in that order in the null-separated string. Both
    /// declare the same two events with the same parameters.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-2DEF-0002-10B6-DC5BA692C858")]
    [ComSourceInterfaces("DORTAREL._DIX10InterfaceEvents\0DORTAREL._IX10InterfaceEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class X10InterfaceClass : IX10Interface, X10Interface, _DIX10InterfaceEvents_Event, _IX10InterfaceEvents_Event
    {
        
        /// <summary>
        /// vAddress and vDuration are optional: a C# caller that omits them passes an empty string
        /// and 0. All four values travel as VARIANTs, so the COM object, not this declaration,
        /// decides which value types it accepts for command and scope.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(3)]
        public virtual extern object SendPriority([In()] [MarshalAs(UnmanagedType.Struct)] object vCommand, [In()] [MarshalAs(UnmanagedType.Struct)] object vScope, [In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress, [In()] [Optional()] [DefaultParameterValue(0)] [MarshalAs(UnmanagedType.Struct)] object vDuration);
        
        /// <summary>
        /// Same shape as SendPriority plus vWait; a call such as Send(cmd, scope) supplies vAddress
        /// "", vDuration 0 and vWait 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(4)]
        public virtual extern object Send([In()] [MarshalAs(UnmanagedType.Struct)] object vCommand, [In()] [MarshalAs(UnmanagedType.Struct)] object vScope, [In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress, [In()] [Optional()] [DefaultParameterValue(0)] [MarshalAs(UnmanagedType.Struct)] object vDuration, [In()] [Optional()] [DefaultParameterValue(0)] [MarshalAs(UnmanagedType.Struct)] object vWait);
        
        /// <summary>
        /// SendKeyDown and SendKeyUp take Send's first three parameters without vDuration or vWait,
        /// and vAddress again defaults to an empty string when omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(5)]
        public virtual extern object SendKeyDown([In()] [MarshalAs(UnmanagedType.Struct)] object vCommand, [In()] [MarshalAs(UnmanagedType.Struct)] object vScope, [In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(6)]
        public virtual extern object SendKeyUp([In()] [MarshalAs(UnmanagedType.Struct)] object vCommand, [In()] [MarshalAs(UnmanagedType.Struct)] object vScope, [In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.Struct)] object vAddress);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        public virtual extern void Update();
        
        /// <summary>
        /// Returns a plain int rather than a VARIANT, so no unboxing is needed.
        /// QueueDepthWithCommand below also takes a command as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern int QueueDepth();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(9)]
        public virtual extern int QueueDepthWithCommand([In()] [MarshalAs(UnmanagedType.Struct)] object vCommand);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(10)]
        public virtual extern void CancelAllCommands();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(11)]
        public virtual extern void StartRecord();
        
        /// <summary>
        /// The result is an interface pointer wrapped as IXCommand; a null pointer from COM arrives
        /// as null, so callers should test it before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(12)]
        public virtual extern IXCommand StopRecord([In()] [MarshalAs(UnmanagedType.Struct)] object vCommand);
        
        /// <summary>
        /// DispIds jump from 12 to 19 here and later to 30 and 34. Calls reach only the ids listed
        /// in this class, and each number must match the COM object's member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(19)]
        public virtual extern void SuspendCommands();
        
        /// <summary>
        /// The interface pointer is passed by reference in both directions. Whatever the caller's
        /// variable holds goes in, and the variable is overwritten with whatever the COM object
        /// leaves there.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(20)]
        public virtual extern void Breakpoints([MarshalAs(UnmanagedType.Interface)] ref IXProperties ppBreakpoints);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(21)]
        public virtual extern void ResumeCommands();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(22)]
        public virtual extern void SingleCommandOver();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(23)]
        public virtual extern void SingleCommandInto();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(24)]
        public virtual extern void GetNextCommand();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(25)]
        public virtual extern void CheckCommand();
        
        /// <summary>
        /// Omitting lHistoryIndex passes 0. LastSend below follows the same pattern but returns
        /// IXSendCommand; a null pointer from either arrives as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(26)]
        public virtual extern IXRecvCommand LastRecv([In()] int lHistoryIndex = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(27)]
        public virtual extern IXSendCommand LastSend([In()] int lHistoryIndex = 0);
        
        /// <summary>
        /// The result is typed as the X10Control interface rather than X10ControlClass, so an
        /// object returned here is used through that interface's members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(30)]
        public virtual extern X10Control CreateControl([In()] [MarshalAs(UnmanagedType.Struct)] object varControl, [In()] [MarshalAs(UnmanagedType.Struct)] object varSkin);
        
        /// <summary>
        /// Takes and returns a plain int with no VARIANT conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(34)]
        public virtual extern int GetAdaptersPresent(int lAdapterType);
    }
    
    /// <summary>
    /// Matches the X10Command event on _DIX10ControlEvents parameter for parameter. The BStr
    /// becomes a managed string, and varTimestamp arrives as a boxed VARIANT value. ComAliasName
    /// only records the type-library alias each enum parameter was declared with and changes no
    /// marshaling.
    /// </summary>
    [DefaultMember("Invoke")]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public delegate void _DIX10ControlEvents_X10CommandEventHandler([MarshalAs(UnmanagedType.BStr)] string bszCommand, [ComAliasName("DORTAREL.EX10Command")] EX10Command eCommand, int lAddress, [ComAliasName("DORTAREL.EX10Key")] EX10Key EKeyState, int lSequence, [ComAliasName("DORTAREL.EX10Comm")] EX10Comm eCommandType, [MarshalAs(UnmanagedType.Struct)] object varTimestamp);
    
    /// <summary>
    /// Same signature as the control's handler, for X10Command raised through the dispatch source
    /// of the interface object.
    /// </summary>
    [DefaultMember("Invoke")]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public delegate void _DIX10InterfaceEvents_X10CommandEventHandler([MarshalAs(UnmanagedType.BStr)] string bszCommand, [ComAliasName("DORTAREL.EX10Command")] EX10Command eCommand, int lAddress, [ComAliasName("DORTAREL.EX10Key")] EX10Key EKeyState, int lSequence, [ComAliasName("DORTAREL.EX10Comm")] EX10Comm eCommandType, [MarshalAs(UnmanagedType.Struct)] object varTimestamp);
    
    /// <summary>
    /// hwndDialog arrives as a plain int; to use it as a window handle, convert it first, for
    /// example with new IntPtr(hwndDialog).
    /// </summary>
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public delegate void _DIX10InterfaceEvents_X10HelpEventEventHandler(int hwndDialog, int lHelpID);
    
    /// <summary>
    /// Handler shape for X10Command raised through the IUnknown-based source _IX10InterfaceEvents;
    /// its parameters match the dispatch version.
    /// </summary>
    [DefaultMember("Invoke")]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public delegate void _IX10InterfaceEvents_X10CommandEventHandler([MarshalAs(UnmanagedType.BStr)] string bszCommand, [ComAliasName("DORTAREL.EX10Command")] EX10Command eCommand, int lAddress, [ComAliasName("DORTAREL.EX10Key")] EX10Key EKeyState, int lSequence, [ComAliasName("DORTAREL.EX10Comm")] EX10Comm eCommandType, [MarshalAs(UnmanagedType.Struct)] object varTimestamp);
    
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public delegate void _IX10InterfaceEvents_X10HelpEventEventHandler(int hwndDialog, int lHelpID);
    
    /// <summary>
    /// Values run 0 to 4 without gaps, so default(tagEKeyState) is KEY_SINGLE.
    /// </summary>
    public enum tagEKeyState
    {
        
        KEY_SINGLE = 0,
        
        KEY_DOWN = 1,
        
        KEY_UP = 2,
        
        KEY_DURATION = 3,
        
        KEY_GETQUEUE = 4,
    }
    
    /// <summary>
    /// Starts at 64 with no member for 0, so default(tagEX10Comm) or an unassigned field holds an
    /// unnamed value. The numbers 64 to 73 equal those of X10CMD_ON through X10CMD_PC in
    /// tagEX10Command, so a cast between the two keeps the number but not always a matching name:
    /// 73 is X10COMM_DIRECT here and X10CMD_PC there.
    /// </summary>
    public enum tagEX10Comm
    {
        
        X10COMM_ON = 64,
        
        X10COMM_OFF = 65,
        
        X10COMM_BRIGHT = 66,
        
        X10COMM_DIM = 67,
        
        X10COMM_ALL_LIGHTS_ON = 68,
        
        X10COMM_ALL_LIGHTS_OFF = 69,
        
        X10COMM_ALL_OFF = 70,
        
        X10COMM_EXTENDED = 71,
        
        X10COMM_EVENT = 72,
        
        X10COMM_DIRECT = 73,
    }
    
    /// <summary>
    /// Members run from 0 to 139 with no gaps, then jump to 254.
    /// </summary>
    public enum tagEX10Command
    {
        
        X10CMD_NONE = 0,
        
        /// <summary>
        /// X10CMD_NONE and X10CMD_PAUSE share the value 0, so Enum.ToString, Enum.GetName or a
        /// debugger may show either name for 0. A switch cannot list both as separate cases, since
        /// that would be a duplicate case label.
        /// </summary>
        X10CMD_PAUSE = 0,
        
        X10CMD_RECORD = 1,
        
        X10CMD_REWIND = 2,
        
        X10CMD_SKIP_UP = 3,
        
        X10CMD_FF = 4,
        
        X10CMD_STOP = 5,
        
        X10CMD_PLAY = 6,
        
        X10CMD_SUBTITLE = 7,
        
        X10CMD_TITLE = 8,
        
        X10CMD_MENU = 9,
        
        X10CMD_SKIP_DN = 10,
        
        X10CMD_RIGHT = 11,
        
        X10CMD_DN = 12,
        
        X10CMD_LEFT = 13,
        
        X10CMD_RETURN = 14,
        
        X10CMD_ENTER = 15,
        
        X10CMD_DISPLAY = 16,
        
        X10CMD_OKAY = 17,
        
        X10CMD_AB = 18,
        
        X10CMD_UP = 19,
        
        X10CMD_0 = 20,
        
        X10CMD_9 = 21,
        
        X10CMD_4 = 22,
        
        X10CMD_7 = 23,
        
        X10CMD_EXIT = 24,
        
        X10CMD_6 = 25,
        
        X10CMD_8 = 26,
        
        X10CMD_5 = 27,
        
        X10CMD_VCR_AUX_A = 28,
        
        X10CMD_TV = 29,
        
        X10CMD_POWER = 30,
        
        X10CMD_ALL_LTS_ON = 31,
        
        X10CMD_DVD_AUX_D = 32,
        
        X10CMD_SAT_AUX_C = 33,
        
        X10CMD_CAB_AUX_B = 34,
        
        X10CMD_VOL_UP = 35,
        
        X10CMD_AUD_AUX_E = 36,
        
        X10CMD_VOL_DN = 37,
        
        X10CMD_IR_ALL_OFF = 38,
        
        X10CMD_X10CMD_AUX_F = 39,
        
        X10CMD_MUTE = 40,
        
        X10CMD_CH_UP = 41,
        
        X10CMD_3 = 42,
        
        X10CMD_SETUP = 43,
        
        X10CMD_1 = 44,
        
        X10CMD_3_ON = 45,
        
        X10CMD_RECALL = 46,
        
        X10CMD_2 = 47,
        
        X10CMD_CH_DN = 48,
        
        X10CMD_1_ON = 49,
        
        X10CMD_1_OFF = 50,
        
        X10CMD_2_ON = 51,
        
        X10CMD_2_OFF = 52,
        
        X10CMD_3_OFF = 53,
        
        X10CMD_4_ON = 54,
        
        X10CMD_4_OFF = 55,
        
        /// <summary>
        /// Members 56 to 62 carry their number in their names.
        /// </summary>
        X10CMD_VALUE56 = 56,
        
        X10CMD_VALUE57 = 57,
        
        X10CMD_VALUE58 = 58,
        
        X10CMD_VALUE59 = 59,
        
        X10CMD_VALUE60 = 60,
        
        X10CMD_VALUE61 = 61,
        
        X10CMD_VALUE62 = 62,
        
        X10CMD_RELEASE = 63,
        
        X10CMD_ON = 64,
        
        X10CMD_OFF = 65,
        
        X10CMD_BRIGHT = 66,
        
        X10CMD_DIM = 67,
        
        X10CMD_ALL_LIGHTS_ON = 68,
        
        X10CMD_ALL_LIGHTS_OFF = 69,
        
        X10CMD_ALL_OFF = 70,
        
        X10CMD_EXTENDED = 71,
        
        X10CMD_EVENT = 72,
        
        X10CMD_PC = 73,
        
        X10CMD_BUTTON_A = 74,
        
        X10CMD_BUTTON_B = 75,
        
        X10CMD_BUTTON_C = 76,
        
        X10CMD_BUTTON_D = 77,
        
        X10CMD_BUTTON_E = 78,
        
        X10CMD_BUTTON_F = 79,
        
        X10CMD_TVMODE = 80,
        
        X10CMD_DVDMODE = 81,
        
        X10CMD_WEBMODE = 82,
        
        X10CMD_BOOKSYMBOL = 83,
        
        X10CMD_HANDSYMBOL = 84,
        
        X10CMD_LEFTMOUSEDOWN = 85,
        
        X10CMD_LEFTMOUSEUP = 86,
        
        X10CMD_RIGHTMOUSEDOWN = 87,
        
        X10CMD_RIGHTMOUSEUP = 88,
        
        X10CMD_DIRPADRIGHT = 89,
        
        X10CMD_DIRPADUP = 90,
        
        X10CMD_DIRPADLEFT = 91,
        
        X10CMD_DIRPADDOWN = 92,
        
        X10CMD_DIRPADRIGHTUP = 93,
        
        X10CMD_DIRPADRIGHTDOWN = 94,
        
        X10CMD_DIRPADLEFTDOWN = 95,
        
        X10CMD_DIRPADLEFTUP = 96,
        
        X10CMD_BOOKMARK = 97,
        
        X10CMD_RESIZE = 98,
        
        X10CMD_CHECK = 99,
        
        X10CMD_LEFTMOUSEDOUBLECLICK = 100,
        
        X10CMD_RIGHTMOUSEDOUBLECLICK = 101,
        
        X10CMD_PANLEFT = 102,
        
        X10CMD_PANRIGHT = 103,
        
        X10CMD_PANUP = 104,
        
        X10CMD_PANDOWN = 105,
        
        X10CMD_CAMGOPOSITION1 = 106,
        
        X10CMD_CAMSETPOSITION1 = 107,
        
        X10CMD_CAMGOPOSITION2 = 108,
        
        X10CMD_CAMSETPOSITION2 = 109,
        
        X10CMD_CAMGOPOSITION3 = 110,
        
        X10CMD_CAMSETPOSITION3 = 111,
        
        X10CMD_CAMGOPOSITION4 = 112,
        
        X10CMD_CAMSETPOSITION4 = 113,
        
        X10CMD_CAMCENTER = 114,
        
        X10CMD_CAMSWEEP = 115,
        
        X10CMD_CAMCLEARALLPOSITIONS = 116,
        
        X10CMD_CAMENTERSWEEPTESTMODE = 117,
        
        X10CMD_FILLEDHAND = 118,
        
        X10CMD_ZOOMIN = 119,
        
        X10CMD_ZOOMOUT = 120,
        
        X10CMD_GOPOSITION5 = 121,
        
        X10CMD_SETPOSITION5 = 122,
        
        X10CMD_GOPOSITION6 = 123,
        
        X10CMD_SETPOSITION6 = 124,
        
        X10CMD_GOPOSITION7 = 125,
        
        X10CMD_SETPOSITION7 = 126,
        
        X10CMD_GOPOSITION8 = 127,
        
        X10CMD_SETPOSITION8 = 128,
        
        X10CMD_GOPOSITION9 = 129,
        
        X10CMD_SETPOSITION9 = 130,
        
        X10CMD_FOCUSUP = 131,
        
        X10CMD_FOCUSDOWN = 132,
        
        X10CMD_IRISUP = 133,
        
        X10CMD_IRISDOWN = 134,
        
        X10CMD_PTZON = 135,
        
        X10CMD_PTZOFF = 136,
        
        X10CMD_INPUT = 137,
        
        X10CMD_ZOOM = 138,
        
        X10CMD_AUTOFOCUS = 139,
        
        /// <summary>
        /// Values 140 to 253 have no name, so Enum.IsDefined returns false for them and ToString
        /// prints the bare number, e.g. "200".
        /// </summary>
        X10CMD_RFRECEIVERINIT = 254,
    }
    
    /// <summary>
    /// Ordered 0 to 6. The default, 0, is X10STATE_DISABLED, so a field never assigned reads as
    /// disabled rather than X10STATE_NONE.
    /// </summary>
    public enum tagEX10CommandState
    {
        
        X10STATE_DISABLED = 0,
        
        X10STATE_NONE = 1,
        
        X10STATE_ACTIVE = 2,
        
        X10STATE_QUEUED = 3,
        
        X10STATE_EXECUTING = 4,
        
        X10STATE_SUCCESS = 5,
        
        X10STATE_FAILURE = 6,
    }
    
    /// <summary>
    /// The default, 0, is X10EVENT_NONE.
    /// </summary>
    public enum tagEX10EventType
    {
        
        X10EVENT_NONE = 0,
        
        X10EVENT_RELTIME = 1,
        
        X10EVENT_ABSTIME = 2,
        
        X10EVENT_REPEATING = 3,
        
        X10EVENT_ONEVENT = 4,
        
        X10EVENT_ONCOMPLETION = 5,
        
        X10EVENT_ONFAILURE = 6,
        
        X10EVENT_SCRIPTED = 7,
    }
    
    /// <summary>
    /// Starts at 1, so the default value 0 is not a named member;
    /// Enum.IsDefined(typeof(tagEX10Key), 0) is false.
    /// </summary>
    public enum tagEX10Key
    {
        
        X10KEY_ON = 1,
        
        X10KEY_OFF = 2,
        
        X10KEY_REPEAT = 3,
    }
    
    /// <summary>
    /// The default, 0, is X10SCOPE_SKIN, so an unassigned scope reads as a real scope and not as an
    /// empty one.
    /// </summary>
    public enum tagEX10Scope
    {
        
        X10SCOPE_SKIN = 0,
        
        X10SCOPE_LOCAL = 1,
        
        X10SCOPE_CONNECTION = 2,
        
        X10SCOPE_DEVICETYPE = 3,
        
        X10SCOPE_DEVICE = 4,
        
        X10SCOPE_COMMAND = 5,
    }
    
    /// <summary>
    /// Dispatch-only source interface. The COM object fires the event through IDispatch.Invoke with
    /// DispId 0, so it is the id, not the method name or position, that ties the call to
    /// X10Command.
    /// </summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("001000AF-3DEF-0002-10B6-DC5BA692C858")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("X10Command")]
    public interface _DIX10ControlEvents
    {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        void X10Command([MarshalAs(UnmanagedType.BStr)] string bszCommand, [ComAliasName("DORTAREL.EX10Command")] EX10Command eCommand, int lAddress, [ComAliasName("DORTAREL.EX10Key")] EX10Key EKeyState, int lSequence, [ComAliasName("DORTAREL.EX10Comm")] EX10Comm eCommandType, [MarshalAs(UnmanagedType.Struct)] object varTimestamp);
    }
    
    /// <summary>
    /// Dispatch source for the interface object: DispId 0 selects X10Command and DispId 1 selects
    /// X10HelpEvent, and changing either id would route calls to the wrong method.
    /// </summary>
    [ComImport()]
    [Guid("001000AF-3DEF-0024-10B6-DC5BA692C858")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("X10Command")]
    public interface _DIX10InterfaceEvents
    {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        void X10Command([MarshalAs(UnmanagedType.BStr)] string bszCommand, [ComAliasName("DORTAREL.EX10Command")] EX10Command eCommand, int lAddress, [ComAliasName("DORTAREL.EX10Key")] EX10Key EKeyState, int lSequence, [ComAliasName("DORTAREL.EX10Comm")] EX10Comm eCommandType, [MarshalAs(UnmanagedType.Struct)] object varTimestamp);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        void X10HelpEvent(int hwndDialog, int lHelpID);
    }
    
    /// <summary>
    /// IUnknown-based, so calls arrive by vtable slot. X10Command is the first slot after
    /// IUnknown's three and X10HelpEvent the second; reordering, inserting or removing a method
    /// here would send calls to the wrong method.
    /// </summary>
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("001000AF-3DEF-0004-10B6-DC5BA692C858")]
    [DefaultMember("X10Command")]
    public interface _IX10InterfaceEvents
    {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void X10Command([MarshalAs(UnmanagedType.BStr)] string bszCommand, [ComAliasName("DORTAREL.EX10Command")] EX10Command eCommand, int lAddress, [ComAliasName("DORTAREL.EX10Key")] EX10Key EKeyState, int lSequence, [ComAliasName("DORTAREL.EX10Comm")] EX10Comm eCommandType, [MarshalAs(UnmanagedType.Struct)] object varTimestamp);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void X10HelpEvent(int hwndDialog, int lHelpID);
    }
}
