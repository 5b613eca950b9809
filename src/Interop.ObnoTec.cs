/*
 * Declares the managed COM bindings for a USB driver object: a dispatch interface of nineteen
 * driver calls, a source interface with one MeasureArrived callback, and a creatable coclass that
 * implements both. Code uses the coclass interface, whose CoClass attribute lets `new` create the
 * COM class, and each method call then goes through IDispatch by the DispId on it. Data also flows
 * the other way: the driver calls MeasureArrived on a sink object, and the sink helper passes that
 * call to a delegate. Most calls take a short DeviceHandle, the same type GetDeviceHandle writes
 * back through its ref parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ObnoTec
{
    /// <summary>
    /// InterfaceIsIDispatch makes this a dispatch-only interface, so every call goes through
    /// IDispatch by DispId; the DispId values, not the method order, must match the driver's type
    /// library.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("28DC9B11-F17F-49C7-9B95-66E8458D3928"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _DUsbX
    {
        /// <summary>
        /// PreserveSig keeps each declared int result as the method's return value, so the caller
        /// receives the int as returned and must check it. The same attribute set repeats on every
        /// member below. OpenUSB also writes a second int back through lWarning.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int OpenUSB(ref int lWarning);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int CloseUSB();
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetNumberOfDevices(ref short DeviceNumber);
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetDeviceHandle(short DeviceIndex, ref short DeviceHandle);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Write(short DeviceHandle, [In, MarshalAs(UnmanagedType.Struct)] object Data);
        [DispId(6), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Read(short DeviceHandle, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object Data);
        [DispId(7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int DetectDevices();
        [DispId(8), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int RefreshDevice(short DeviceHandle);
        [DispId(9), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetErrorFromCode(int lErrorCode, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object varErrorString);
        [DispId(10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetDriverVersion(ref short nDriverVersion);
        [DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int StopCS(short DeviceHandle);
        [DispId(12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int SelectInterface(short DeviceHandle, short InterfaceIndex);
        [DispId(13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int RefreshAllDevices();
        [DispId(14), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int StopAllCS();
        [DispId(15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int StartCS(short DeviceHandle, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object varDeviceResponse);
        /// <summary>
        /// 0x10 is DispId 16, the number after 15; writing it in hexadecimal changes nothing.
        /// StartTM adds a short PulseFrequency before the in-out response VARIANT that StartCS also
        /// uses.
        /// </summary>
        [DispId(0x10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int StartTM(short DeviceHandle, short PulseFrequency, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object varDeviceResponse);
        [DispId(0x11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int SuspendStream(short DeviceHandle);
        [DispId(0x12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int ResumeStream(short DeviceHandle);
        [DispId(0x13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int StopTM(short DeviceHandle);
    }
    /// <summary>
    /// Outgoing source interface: here the driver is the caller and invokes MeasureArrived on a
    /// managed sink by DispId 1.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("28DC9B12-F17F-49C7-9B95-66E8458D3928")]
    public interface _DUsbXEvents
    {
        /// <summary>
        /// Measurement arrives as a VARIANT converted to object, together with a short
        /// DeviceHandle.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void MeasureArrived([MarshalAs(UnmanagedType.Struct)] object Measurement, short DeviceHandle);
    }
    /// <summary>
    /// Shares its Guid with _DUsbX and adds the .NET event. The CoClass attribute makes `new
    /// MivelinUsbX()` create a MivelinUsbXClass instance, so one interface type serves both calls
    /// and events.
    /// </summary>
    [ComImport, Guid("28DC9B11-F17F-49C7-9B95-66E8458D3928"), CoClass(typeof(MivelinUsbXClass))]
    public interface MivelinUsbX : _DUsbX, _DUsbXEvents_Event
    {
    }
    /// <summary>
    /// ComEventInterface makes the runtime route adding and removing MeasureArrived handlers to the
    /// provider type named here. ComVisible(false) keeps this managed-only interface out of COM.
    /// </summary>
    [ComEventInterface(typeof(_DUsbXEvents), typeof(_DUsbXEvents_EventProvider)), ComVisible(false)]
    public interface _DUsbXEvents_Event
    {
        event _DUsbXEvents_MeasureArrivedEventHandler MeasureArrived;
    }
    /// <summary>
    /// Its parameters mirror _DUsbXEvents.MeasureArrived, so a sink can pass its arguments straight
    /// on.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DUsbXEvents_MeasureArrivedEventHandler([MarshalAs(UnmanagedType.Struct)] object Measurement, short DeviceHandle);
    /// <summary>
    /// Managed object that implements the source interface. ClassInterfaceType.None exposes only
    /// _DUsbXEvents to COM, not a generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DUsbXEvents_SinkHelper : _DUsbXEvents
    {
        /// <summary>
        /// Target for forwarded callbacks. It is public so the code that creates the sink can set
        /// it, and while it is null each callback is dropped.
        /// </summary>
        public _DUsbXEvents_MeasureArrivedEventHandler m_MeasureArrivedDelegate;
        /// <summary>
        /// Public int set to 0 in the constructor; this class never reads it.
        /// </summary>
        public int m_dwCookie;
        public void MeasureArrived(object measurement, short deviceHandle)
        {
            // Guards against a callback that arrives before a delegate is set, which would
            // otherwise throw NullReferenceException inside the COM call.
            if (this.m_MeasureArrivedDelegate != null)
            {
                // If the field holds a multicast delegate, the handlers run in turn on the thread
                // that delivered the callback, and an exception from one stops the rest.
                this.m_MeasureArrivedDelegate(measurement, deviceHandle);
            }
        }
        /// <summary>
        /// Internal, so only this assembly can create sinks. Both fields start empty until the
        /// creating code fills them.
        /// </summary>
        internal _DUsbXEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_MeasureArrivedDelegate = null;
        }
    }
    /// <summary>
    /// The ComSourceInterfaces string lists source interface names separated by null characters and
    /// ends with two of them; here it names only _DUsbXEvents. FCanCreate marks the class as
    /// creatable.
    /// </summary>
    [Guid("28DC9B13-F17F-49C7-9B95-66E8458D3928"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("ObnoTec._DUsbXEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ComImport]
    public class MivelinUsbXClass : _DUsbX, MivelinUsbX, _DUsbXEvents_Event
    {
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int OpenUSB(ref int lWarning);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int CloseUSB();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
        public virtual extern int GetNumberOfDevices(ref short DeviceNumber);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
        public virtual extern int GetDeviceHandle(short DeviceIndex, ref short DeviceHandle);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
        public virtual extern int Write(short DeviceHandle, [MarshalAs(UnmanagedType.Struct), In] object Data);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
        public virtual extern int Read(short DeviceHandle, [MarshalAs(UnmanagedType.Struct), In, Out] ref object Data);
        [DispId(7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int DetectDevices();
        [DispId(8), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int RefreshDevice(short DeviceHandle);
        [DispId(9), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int GetErrorFromCode(int lErrorCode, [MarshalAs(UnmanagedType.Struct), In, Out] ref object varErrorString);
        [DispId(10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int GetDriverVersion(ref short nDriverVersion);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        public virtual extern int StopCS(short DeviceHandle);
        [DispId(12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int SelectInterface(short DeviceHandle, short InterfaceIndex);
        [DispId(13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int RefreshAllDevices();
        [DispId(14), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int StopAllCS();
        [DispId(15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int StartCS(short DeviceHandle, [MarshalAs(UnmanagedType.Struct), In, Out] ref object varDeviceResponse);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x10)]
        public virtual extern int StartTM(short DeviceHandle, short PulseFrequency, [MarshalAs(UnmanagedType.Struct), In, Out] ref object varDeviceResponse);
        [DispId(0x11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int SuspendStream(short DeviceHandle);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x12)]
        public virtual extern int ResumeStream(short DeviceHandle);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x13)]
        public virtual extern int StopTM(short DeviceHandle);
        /// <summary>
        /// Extern event whose add and remove come from the runtime through the _DUsbXEvents_Event
        /// mapping rather than from code in this class.
        /// </summary>
        public virtual extern event _DUsbXEvents_MeasureArrivedEventHandler MeasureArrived;
    }
}
