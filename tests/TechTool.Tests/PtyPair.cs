using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace TechTool.Tests
{
    /// <summary>
    /// Two linked pseudo terminals made by socat, like two serial ports joined by a null-modem
    /// cable: the tool opens ToolEnd, the stand-in or the test itself the device end.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process mSocat;
        private readonly string mDeviceEnd;

        public string ToolEnd { get; }

        public PtyPair()
        {
            string name = Path.Combine(Path.GetTempPath(), "ttyTT" + Guid.NewGuid().ToString("N").Substring(0, 8));
            mDeviceEnd = name + "_0";
            ToolEnd = name + "_1";
            mSocat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={mDeviceEnd} pty,raw,echo=0,link={ToolEnd}") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(mDeviceEnd) && File.Exists(ToolEnd)); i++)
            {
                Thread.Sleep(50);
            }
        }

        public SerialPort OpenDeviceEnd()
        {
            SerialPort port = new SerialPort(mDeviceEnd, 19200, Parity.None, 8, StopBits.One);
            port.Open();
            return port;
        }

        public IFC65XXComms OpenTool()
        {
            IFC65XXComms comms = new IFC65XXComms(ToolEnd, 19200, Parity.None, 8, StopBits.One);
            comms.Open();
            return comms;
        }

        public void Dispose()
        {
            if (!mSocat.HasExited)
            {
                mSocat.Kill();
            }
            mSocat.WaitForExit();
            mSocat.Dispose();
        }
    }

    /// <summary>
    /// The flow controller stand-in of stubs/ serving the device end of a pty pair.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        private readonly SerialPort mDevicePort;
        private readonly Thread mStandIn;

        public PtyPair Pty { get; } = new PtyPair();

        public StandInFixture()
        {
            mDevicePort = Pty.OpenDeviceEnd();
            mStandIn = new Thread(() => FlowControllerStub.Program.Serve(mDevicePort));
            mStandIn.IsBackground = true;
            mStandIn.Start();
        }

        public void Dispose()
        {
            mDevicePort.Close();
            mStandIn.Join(2000);
            Pty.Dispose();
        }
    }
}
