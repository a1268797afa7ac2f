// Stand-in for the flow controller: a plain device that answers TechTool's serial frames on the
// port it is given (19200 8N1), so the tool can be tried and tested without a unit. It is no part
// of the tool and does not simulate flow: it holds one plain value per item, and a write replaces
// that value until the program ends.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace FlowControllerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: FlowControllerStub PORT");
                return 2;
            }

            using (SerialPort port = new SerialPort(args[0], 19200, Parity.None, 8, StopBits.One))
            {
                port.Open();
                Console.WriteLine("Flow controller stand-in on " + args[0]);
                Serve(port);
            }
            return 0;
        }

        /// <summary>
        /// Answers requests until the port is closed or fails.
        /// </summary>
        public static void Serve(SerialPort port)
        {
            Device device = new Device();
            try
            {
                while (true)
                {
                    byte[] reply = device.Answer(ReadRequest(port));
                    if (reply != null)
                    {
                        port.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is System.IO.IOException || e is OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Skips to the 0x7F start byte, then reads the count and the bytes it counts.
        /// </summary>
        private static byte[] ReadRequest(SerialPort port)
        {
            while (port.ReadByte() != 0x7F)
            {
            }
            int count = port.ReadByte();
            byte[] frame = new byte[count + 2];
            frame[0] = 0x7F;
            frame[1] = (byte)count;
            for (int i = 2; i < frame.Length; i++)
            {
                frame[i] = (byte)port.ReadByte();
            }
            return frame;
        }
    }

    /// <summary>
    /// The device's items, keyed by the three bytes after the command, each holding its value
    /// bytes in the layout that a read reply carries.
    /// </summary>
    public class Device
    {
        private readonly Dictionary<int, byte[]> mItems = new Dictionary<int, byte[]>
        {
            { Key(0x30, 0x01, 0x09), Text("FC12345") },                 // serial number
            { Key(0x40, 0x02, 0x64), BitConverter.GetBytes(2201001) },   // pressure 1 sensor serial
            { Key(0x40, 0x03, 0x64), BitConverter.GetBytes(2201002) },   // pressure 2 sensor serial
            { Key(0x32, 0x01, 0x64), BitConverter.GetBytes((ushort)4711) }, // actuator serial
            { Key(0x30, 0x01, 0x07), Text("2.1.4") },                   // software rev
            { Key(0x30, 0x01, 0x08), Text("C") },                       // hardware rev: the character at byte 4
            { Key(0x30, 0x01, 0x6F), BitConverter.GetBytes((short)315) }, // firmware number
            { Key(0x64, 0x01, 0x78), BitConverter.GetBytes((short)0) },  // low flow cut-off
            { Key(0x30, 0x01, 0x03), Text("FC") },                      // device type
            { Key(0x30, 0x01, 0x05), Text("STAND-IN") },                // manufacturer name
            { Key(0x30, 0x01, 0x06), Text("FC6510012100SCAB01") },      // manufacturer model number
            { Key(0x30, 0x01, 0x0B), new byte[] { 0 } },                // device status
            { Key(0x30, 0x01, 0x0C), new byte[] { 0 } },                // exception status
            { Key(0x33, 0x01, 0x06), BitConverter.GetBytes((short)12288) }, // setpoint, 50 %
            { Key(0x31, 0x01, 0x06), BitConverter.GetBytes((short)12165) }, // flow
            { Key(0x40, 0x02, 0x65), BitConverter.GetBytes(9830.4f) },   // pressure 1
            { Key(0x40, 0x03, 0x65), BitConverter.GetBytes(4915.2f) },   // pressure 2
            { Key(0x32, 0x01, 0x6D), BitConverter.GetBytes((short)2560) }, // valve position, 50 %
            { Key(0x40, 0x01, 0x69), BitConverter.GetBytes(0.0125f) },   // DP zero
            { Key(0x31, 0x01, 0x1C), new byte[] { 0 } },                // rezero active
            // Fault LEDs, tagged: 0x02 common (2 bytes), 0x03 device (3 bytes), 0x01 manufacturer (2 bytes).
            { Key(0x30, 0x01, 0x0D), new byte[] { 0x02, 0, 0, 0x03, 0, 0, 0, 0x01, 0, 0 } },
            { Key(0x30, 0x01, 0x0F), new byte[] { 1 } },                // alarm enable
            { Key(0x30, 0x01, 0x6B), new byte[] { 0 } },                // alarm relay polarity
            { Key(0x31, 0x02, 0x14), BitConverter.GetBytes((ushort)1000) }, // pressure alarm settling time
            { Key(0x31, 0x01, 0x6E), new byte[] { 0 } },                // rezero fault enable
            { Key(0x31, 0x02, 0x6E), new byte[] { 0 } },                // pressure faults enable
            { Key(0x31, 0x02, 0x08), new byte[] { 0 } },                // inlet pressure alarm enable
            { Key(0x30, 0x01, 0x6E), BitConverter.GetBytes((ushort)0) }, // alarm relay enable
            { Key(0x30, 0x01, 0x76), BitConverter.GetBytes((ushort)0) }, // alarm latch enable
            { Key(0x31, 0x02, 0x11), BitConverter.GetBytes((short)24576) }, // high pressure trip point
            { Key(0x31, 0x02, 0x12), BitConverter.GetBytes((short)2458) },  // low pressure trip point
            { Key(0x33, 0x01, 0x0B), new byte[] { 0 } },                // setpoint not flow alarm enable
            { Key(0x33, 0x01, 0x0E), BitConverter.GetBytes((short)2458) },  // flow delta
            { Key(0x33, 0x01, 0x0D), BitConverter.GetBytes((short)2000) },  // flow setpoint settling time
            { Key(0x31, 0x01, 0x08), new byte[] { 0 } },                // flow alarm enable
            { Key(0x31, 0x01, 0x11), BitConverter.GetBytes((short)29417) }, // high flow trip point
            { Key(0x31, 0x01, 0x12), BitConverter.GetBytes((short)2458) },  // low flow trip point
            { Key(0x31, 0x01, 0x14), BitConverter.GetBytes((ushort)3000) }, // high/low settling time
        };

        /// <summary>
        /// The reply to one request frame, or null for a bad checksum, an unknown item or command.
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            if (frame.Length < 7 || Sum(frame, 2, frame.Length - 1) != frame[frame.Length - 1])
            {
                return null;
            }

            int key = Key(frame[3], frame[4], frame[5]);
            if (!mItems.ContainsKey(key))
            {
                return null;
            }

            if (frame[2] == 0x0E)
            {
                return Reply(0x8E, mItems[key]);
            }
            if (frame[2] == 0x10)
            {
                mItems[key] = frame.Skip(6).Take(frame.Length - 7).ToArray();
                return Reply(0x90, new byte[0]);
            }
            return null;
        }

        /// <summary>
        /// 0xFF, the count of the bytes after it, the reply type, the data and the checksum.
        /// </summary>
        private static byte[] Reply(byte type, byte[] data)
        {
            byte[] reply = new byte[data.Length + 4];
            reply[0] = 0xFF;
            reply[1] = (byte)(data.Length + 2);
            reply[2] = type;
            data.CopyTo(reply, 3);
            reply[reply.Length - 1] = Sum(reply, 2, reply.Length - 1);
            return reply;
        }

        /// <summary>
        /// The low 8 bits of the sum of the bytes from start up to, not including, end.
        /// </summary>
        private static byte Sum(byte[] frame, int start, int end)
        {
            int sum = 0;
            for (int i = start; i < end; i++)
            {
                sum += frame[i];
            }
            return (byte)(sum & 0xFF);
        }

        private static int Key(byte group, byte instance, byte item)
        {
            return (group << 16) | (instance << 8) | item;
        }

        private static byte[] Text(string text)
        {
            return new[] { (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
        }
    }
}
