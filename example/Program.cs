/*
 * Runs one scripted session against the measuring driver: open it, read its version and device
 * count, take the first device's handle, write the first argument and read it back, then start the
 * device's stream and feed each argument in as a number measurement, which the MeasureArrived
 * handler prints. Each call's status goes through Check, which prints the driver's text for a
 * non-zero status and lets the run go on.
 */
using System;
using System.Globalization;
using ObnoTec;
using ObnoTec.Stubs;

class Program
{
    static MivelinUsbX usb;

    static void Check(int status)
    {
        object text = null;
        if (status != 0 && usb.GetErrorFromCode(status, ref text) == 0)
            Console.WriteLine("Error " + status + ": " + text);
    }

    static void Main(string[] args)
    {
        // On Windows with the driver installed this is new MivelinUsbX(); here the stand-in takes its place.
        MivelinUsbXStub stub = new MivelinUsbXStub(2);
        usb = stub;
        usb.MeasureArrived += (measurement, deviceHandle) => Console.WriteLine("Measurement " + measurement + " from device " + deviceHandle);

        int warning = 0;
        short version = 0, count = 0, handle = 0;
        Check(usb.OpenUSB(ref warning));
        Console.WriteLine("Warning: " + warning);
        Check(usb.GetDriverVersion(ref version));
        Check(usb.DetectDevices());
        Check(usb.GetNumberOfDevices(ref count));
        Console.WriteLine("Driver version " + version + ", " + count + " devices");
        Check(usb.GetDeviceHandle(0, ref handle));

        object data = null, response = null;
        Check(usb.Write(handle, args.Length > 0 ? args[0] : ""));
        Check(usb.Read(handle, ref data));
        Console.WriteLine("Read back: " + data);

        Check(usb.StartCS(handle, ref response));
        Console.WriteLine(response);
        foreach (string arg in args)
            stub.Measure(handle, double.Parse(arg, CultureInfo.InvariantCulture));
        Check(usb.StopCS(handle));

        short past = 0;
        // Index count is one past the last device, so the stub returns UnknownIndex here and Check
        // prints that code's text.
        Check(usb.GetDeviceHandle(count, ref past));
        Check(usb.CloseUSB());
    }
}
