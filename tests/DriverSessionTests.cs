/*
 * Runs driver sessions on a two-device stub through the MivelinUsbX interface and records each
 * event delivery as a string in m_Calls. xUnit creates a new instance for each test, so each one
 * starts with a closed stub and an empty list. Measurements reach handlers only after StartCS,
 * because the stub drops them while a device is not streaming.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ObnoTec;
using ObnoTec.Stubs;
using Xunit;

public class DriverSessionTests
{
    private readonly MivelinUsbXStub m_Stub = new MivelinUsbXStub(2);
    private readonly List<string> m_Calls = new List<string>();

    [Fact]
    public void CallerSessionReadsBackDataAndGetsMeasurementsWithTheirHandle()
    {
        MivelinUsbX usb = m_Stub;
        int warning = -1;
        short count = 0, handle = 0;
        object read = null, response = null;
        Assert.Equal(0, usb.OpenUSB(ref warning));
        Assert.Equal(0, usb.GetNumberOfDevices(ref count));
        // Index 1 is the second device, so the stub returns handle 2, which the handler writes
        // after the @.
        Assert.Equal(0, usb.GetDeviceHandle(1, ref handle));
        Assert.Equal(0, usb.Write(handle, "ping"));
        Assert.Equal(0, usb.Read(handle, ref read));
        usb.MeasureArrived += (measurement, deviceHandle) => m_Calls.Add(measurement + "@" + deviceHandle);
        Assert.Equal(0, usb.StartCS(handle, ref response));
        m_Stub.Measure(handle, 1.5);
        Assert.Equal(0, usb.StopCS(handle));
        Assert.Equal(0, usb.CloseUSB());
        Assert.Equal((short)2, count);
        Assert.Equal("ping", read);
        Assert.NotNull(response);
        // 1.5 is turned into text the same way as in the handler, so the expectation holds
        // whatever decimal separator the current culture uses.
        Assert.Equal(new[] { 1.5 + "@" + handle }, m_Calls);
    }

    [Fact]
    public void EventProviderAdvisesOneSinkPerHandlerAndUnadvisesOnRemove()
    {
        MivelinUsbX usb = m_Stub;
        int warning = 0;
        object response = null;
        usb.OpenUSB(ref warning);
        usb.StartCS(1, ref response);
        _DUsbXEvents_MeasureArrivedEventHandler a = (m, h) => m_Calls.Add("a" + m);
        _DUsbXEvents_MeasureArrivedEventHandler b = (m, h) => m_Calls.Add("b" + m);
        usb.MeasureArrived += a;
        usb.MeasureArrived += b;
        m_Stub.Measure(1, 1);
        usb.MeasureArrived -= a;
        m_Stub.Measure(1, 2);
        usb.MeasureArrived -= (m, h) => m_Calls.Add("never added");
        m_Stub.Measure(1, 3);
        usb.MeasureArrived += b;
        m_Stub.Measure(1, 4);
        usb.MeasureArrived -= b;
        m_Stub.Measure(1, 5);
        // Disposing a provider with a handler still subscribed unadvises its sink.
        Type type = typeof(_DUsbXEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
        _DUsbXEvents_Event provider = (_DUsbXEvents_Event)Activator.CreateInstance(type, m_Stub);
        provider.MeasureArrived += a;
        try { ((IDisposable)provider).Dispose(); }
        catch (PlatformNotSupportedException) { } // Marshal.ReleaseComObject needs the Windows COM runtime
        m_Stub.Measure(1, 6);
        // a and b give a1 and b1; without a, b2; removing the never-added lambda changes nothing,
        // so b3; b subscribed twice gives b4 twice; one removal leaves b5; the disposed provider's
        // a adds nothing, leaving b6.
        Assert.Equal(new[] { "a1", "b1", "b2", "b3", "b4", "b4", "b5", "b6" }, m_Calls);
    }
}
