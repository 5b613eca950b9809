// Stand-in for the USB measuring driver's COM object and its devices, which this machine lacks.
// It does the driver's plain work in memory and is its own connection point, so the library's
// _DUsbXEvents_EventProvider and _DUsbXEvents_SinkHelper run against it as they do against the driver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace ObnoTec.Stubs
{
    public class MivelinUsbXStub : MivelinUsbX, IConnectionPointContainer, IConnectionPoint
    {
        public const short Version = 100;
        public const int NotOpen = 1, UnknownIndex = 2, UnknownHandle = 3, NoDevice = 4;
        private class Device
        {
            public object Data;
            public short Interface;
            public bool Streaming, Suspended;
        }
        private readonly Device[] m_Devices;
        private readonly Dictionary<int, object> m_Sinks = new Dictionary<int, object>();
        private readonly _DUsbXEvents_Event m_EventProvider;
        private int m_LastCookie;
        private bool m_Open;

        public MivelinUsbXStub(int deviceCount)
        {
            m_Devices = Enumerable.Range(0, deviceCount).Select(i => new Device()).ToArray();
            // The runtime creates the provider named on the event interface, with the object as
            // its connection point container.
            Type provider = typeof(_DUsbXEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
            m_EventProvider = (_DUsbXEvents_Event)Activator.CreateInstance(provider, this);
        }

        public event _DUsbXEvents_MeasureArrivedEventHandler MeasureArrived
        {
            add { m_EventProvider.MeasureArrived += value; }
            remove { m_EventProvider.MeasureArrived -= value; }
        }

        /// <summary>
        /// The device's sensor: while its stream runs, each measurement goes to every advised sink.
        /// </summary>
        public void Measure(short DeviceHandle, object Measurement)
        {
            Device device = Find(DeviceHandle);
            if (device != null && device.Streaming && !device.Suspended)
                foreach (object sink in m_Sinks.Values.ToList())
                    ((_DUsbXEvents)sink).MeasureArrived(Measurement, DeviceHandle);
        }

        private Device Find(short DeviceHandle)
        {
            return DeviceHandle >= 1 && DeviceHandle <= m_Devices.Length ? m_Devices[DeviceHandle - 1] : null;
        }

        private int WithDevice(short DeviceHandle, Action<Device> action)
        {
            if (!m_Open)
                return NotOpen;
            Device device = Find(DeviceHandle);
            if (device == null)
                return UnknownHandle;
            action(device);
            return 0;
        }

        public int OpenUSB(ref int lWarning)
        {
            m_Open = true;
            lWarning = m_Devices.Length == 0 ? NoDevice : 0;
            return 0;
        }

        public int CloseUSB()
        {
            int status = StopAllCS();
            m_Open = false;
            return status;
        }

        public int GetNumberOfDevices(ref short DeviceNumber)
        {
            if (!m_Open)
                return NotOpen;
            DeviceNumber = (short)m_Devices.Length;
            return 0;
        }

        public int GetDeviceHandle(short DeviceIndex, ref short DeviceHandle)
        {
            if (!m_Open)
                return NotOpen;
            if (DeviceIndex < 0 || DeviceIndex >= m_Devices.Length)
                return UnknownIndex;
            DeviceHandle = (short)(DeviceIndex + 1);
            return 0;
        }

        public int Write(short DeviceHandle, object Data)
        {
            return WithDevice(DeviceHandle, d => d.Data = Data);
        }

        public int Read(short DeviceHandle, ref object Data)
        {
            object read = null;
            int status = WithDevice(DeviceHandle, d => read = d.Data);
            if (status == 0)
                Data = read;
            return status;
        }

        public int DetectDevices()
        {
            return m_Open ? 0 : NotOpen;
        }

        public int RefreshDevice(short DeviceHandle)
        {
            return WithDevice(DeviceHandle, d => { });
        }

        public int GetErrorFromCode(int lErrorCode, ref object varErrorString)
        {
            switch (lErrorCode)
            {
                case 0: varErrorString = "No error"; break;
                case NotOpen: varErrorString = "The driver is not open"; break;
                case UnknownIndex: varErrorString = "No device at this index"; break;
                case UnknownHandle: varErrorString = "No device with this handle"; break;
                case NoDevice: varErrorString = "No device attached"; break;
                default: varErrorString = "Unknown status code " + lErrorCode; break;
            }
            return 0;
        }

        public int GetDriverVersion(ref short nDriverVersion)
        {
            if (!m_Open)
                return NotOpen;
            nDriverVersion = Version;
            return 0;
        }

        public int StopCS(short DeviceHandle)
        {
            return WithDevice(DeviceHandle, d => d.Streaming = d.Suspended = false);
        }

        public int SelectInterface(short DeviceHandle, short InterfaceIndex)
        {
            return WithDevice(DeviceHandle, d => d.Interface = InterfaceIndex);
        }

        public int RefreshAllDevices()
        {
            return DetectDevices();
        }

        public int StopAllCS()
        {
            if (!m_Open)
                return NotOpen;
            foreach (Device device in m_Devices)
                device.Streaming = device.Suspended = false;
            return 0;
        }

        public int StartCS(short DeviceHandle, ref object varDeviceResponse)
        {
            string response = null;
            int status = WithDevice(DeviceHandle, d =>
            {
                d.Streaming = true;
                response = "CS started on device " + DeviceHandle + ", interface " + d.Interface;
            });
            if (status == 0)
                varDeviceResponse = response;
            return status;
        }

        public int StartTM(short DeviceHandle, short PulseFrequency, ref object varDeviceResponse)
        {
            int status = StartCS(DeviceHandle, ref varDeviceResponse);
            if (status == 0)
                varDeviceResponse = "TM started on device " + DeviceHandle + " at " + PulseFrequency + " Hz";
            return status;
        }

        public int SuspendStream(short DeviceHandle)
        {
            return WithDevice(DeviceHandle, d => d.Suspended = true);
        }

        public int ResumeStream(short DeviceHandle)
        {
            return WithDevice(DeviceHandle, d => d.Suspended = false);
        }

        public int StopTM(short DeviceHandle)
        {
            return StopCS(DeviceHandle);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            // CONNECT_E_NOCONNECTION: the object has no connection point for that interface.
            ppCP = riid == typeof(_DUsbXEvents).GUID ? this : throw new COMException(null, unchecked((int)0x80040200));
        }

        /// <summary>
        /// This stub stores any sink without checking that it implements _DUsbXEvents and only
        /// casts it later in Measure, whereas a COM connection point rejects such a sink in Advise
        /// with CONNECT_E_CANNOTCONNECT.
        /// </summary>
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++m_LastCookie;
            m_Sinks.Add(pdwCookie, pUnkSink);
        }

        /// <summary>
        /// An unknown cookie is silently ignored in this stub, whereas a COM connection point
        /// answers it with CONNECT_E_NOCONNECTION.
        /// </summary>
        public void Unadvise(int dwCookie)
        {
            m_Sinks.Remove(dwCookie);
        }

        /// <summary>
        /// These four throw NotImplementedException in this stub, while a COM connection point or
        /// container returns the enumerator, interface IID or container asked for.
        /// </summary>
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotImplementedException();
        public void GetConnectionInterface(out Guid pIID) => throw new NotImplementedException();
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => throw new NotImplementedException();
        public void EnumConnections(out IEnumConnections ppEnum) => throw new NotImplementedException();
    }
}
