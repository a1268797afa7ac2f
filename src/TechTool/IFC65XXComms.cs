/*
 * Builds fixed-format request frames for a serial-attached controller, sends them over a
 * System.IO.Ports.SerialPort, and parses the framed replies into booleans, integers and scaled
 * floats. Open must succeed before any exchange: it creates and opens the port and allocates the
 * 42-byte receive buffer that Read fills, and Close releases both. Each request template is an
 * instance byte array whose last byte is a checksum recomputed on every use. Set-style templates
 * first get their value patched in at index 6, or at indices 6 and 7. Methods returning byte[]
 * only patch and return a template for the caller to send. Methods ending in 1 run a whole
 * exchange of Write, an optional pause and Read, then check the reply's 0xFF start byte, its type
 * byte (0x8E for reads, 0x90 for writes) and its checksum.
 */
using System;
using System.IO.Ports;
using System.Linq;

namespace TechTool
{
    /// <summary>
    /// Each instance owns one port, one receive buffer and one set of request templates, and its
    /// methods share them with no locking. Every method ending in 1 assumes that the next frame
    /// Read returns is the reply to the request it has just written. Exchanges on one instance
    /// therefore have to run one after another.
    /// </summary>
    public class IFC65XXComms
    {
        /// <summary>
        /// Values 0 to 32 carry READ_ names and 34 to 49 carry WRITE_ names. No member has the
        /// value 33, so casting 33 to MessageId gives an unnamed value whose ToString is just "33".
        /// </summary>
        public enum MessageId
        {
            READ_Unknown = 0,
            READ_SerialNumber = 1,
            READ_Pressure1SerialNumber = 2,
            READ_Pressure2SerialNumber = 3,
            READ_ActuatorSerialNumber = 4,
            READ_FirmwareNum = 5,
            READ_HdwrRevLevel = 6,
            READ_SoftwareRevLevel = 7,
            READ_ManufModelNumber = 8,
            READ_SetPoint = 9,
            READ_Flow = 10,
            READ_Pressure1 = 11,
            READ_Pressure2 = 12,
            READ_ValvePos = 13,
            READ_DPZero = 14,
            READ_FaultLeds = 15,
            READ_RezeroActive = 16,
            READ_AlarmEnable = 17,
            READ_AlarmRelayPolarity = 18,
            READ_AlarmSettlingTime = 19,
            READ_RezeroFaultEnable = 20,
            READ_PressureFaultsEnable = 21,
            READ_InletPressureAlarmEnable = 22,
            READ_HighPressureTipPoint = 23,
            READ_LowPressureTipPoint = 24,
            READ_SetpointNotFlowAlarmEnable = 25,
            READ_FlowAlarmEnable = 26,
            READ_FlowDelta = 27,
            READ_FlowSetpointSettlingTime = 28,
            READ_HighFlowTripPoint = 29,
            READ_LowFlowTripPoint = 30,
            READ_HighLowSettlingTime = 31,
            READ_AlarmRelayEnable = 32,

            WRITE_AlarmEnable = 34,
            WRITE_AlarmRelayPolarity = 35,
            WRITE_AlarmSettlingTime = 36,
            WRITE_RezeroFaultEnable = 37,
            WRITE_PressureFaultsEnable = 38,
            WRITE_InletPressureAlarmEnable = 39,
            WRITE_HighPressureTipPoint = 40,
            WRITE_LowPressureTipPoint = 41,
            WRITE_SetpointNotFlowAlarmEnable = 42,
            WRITE_FlowAlarmEnable = 43,
            WRITE_FlowDelta = 44,
            WRITE_FlowSetpointSettlingTime = 45,
            WRITE_HighFlowTripPoint = 46,
            WRITE_LowFlowTripPoint = 47,
            WRITE_HighLowSettlingTime = 48,
            WRITE_AlarmRelayEnable = 49,
        };

        /// <summary>
        /// Static and false, so every instance skips the byte-level dumps in Read and Write. It is
        /// separate from Logging.IfLogging, which still controls the ordinary info and error lines.
        /// </summary>
        private static bool VERBOSE_LOGGING = false;
        /// <summary>
        /// Pause in milliseconds between Write and Read in every method ending in 1. The
        /// constructor sets it to 0, which skips the Sleep, so Read starts waiting as soon as the
        /// request has been written.
        /// </summary>
        private int mMessageTimeoutMs;
        /// <summary>
        /// These port settings are kept from the constructor and used only when Open creates the
        /// SerialPort. They have no setters, so an instance always reconnects with the settings it
        /// was built with.
        /// </summary>
        private string m_Comport;
        private int m_Baud;
        private Parity m_Parity;
        private short m_Databits;
        private StopBits m_Stopbits;
        /// <summary>
        /// Null until Open runs and null again after Close. The methods ending in 1 test it for
        /// null and return their failure value before they patch or send any template.
        /// </summary>
        private SerialPort m_serialport;
        /// <summary>
        /// Receive area that Read assembles each frame into. Its 42 bytes cap a frame at the 0xFF
        /// marker, a length byte and 40 more bytes. It is reused for every frame, which is why Read
        /// copies the used part into a new array before returning it.
        /// </summary>
        private byte[] m_rcvBuffer;

        /// <summary>
        /// Request templates. Each is an instance field that the methods below change in place. The
        /// final byte is replaced by Checksum before every send or return, so the value it starts
        /// with is always overwritten before use.
        /// </summary>
        private byte[] bufferFactorySecUnLock = { 0x7F, 0x05, 0x33, 0x01, 0x01, 0xCC, 0x01 };
        private byte[] bufferFactorySecLock = { 0x7F, 0x04, 0x32, 0x01, 0x01, 0x34 };
        private byte[] getSerialNumberMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x09, 0x48 };
        private byte[] getPressure1SerialNumberMsg = { 0x7F, 0x05, 0x0E, 0x40, 0x02, 0x64, 0x00 };
        private byte[] getPressure2SerialNumberMsg = { 0x7F, 0x05, 0x0E, 0x40, 0x03, 0x64, 0x00 };
        private byte[] getActuatorSerialNumberMsg = { 0x7F, 0x05, 0x0E, 0x32, 0x01, 0x64, 0x00 };
        private byte[] getSoftRevLevelMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x07, 0x46 };
        private byte[] getHdwrRevLevelMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x08, 0x47 };
        private byte[] getFirmwareNumMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x6F, 0x00 };
        private byte[] getCutOffLowMsg = { 0x7F, 0x05, 0x0E, 0x64, 0x01, 0x78, 0xEB };
        private byte[] setCutOffLowMsg = { 0x7F, 0x07, 0x10, 0x64, 0x01, 0x78, 0x00, 0x00, 0x00 };
        private byte[] getDeviceTypeMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x03, 0x00 };
        private byte[] getManufNameMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x05, 0x00 };
        private byte[] getManufModelMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x06, 0x00 };
        private byte[] getDeviceStatusMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x0B, 0x00 };
        private byte[] getExceptionStatusMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x0C, 0x00 };
        private byte[] getSetPointMsg = { 0x7F, 0x05, 0x0E, 0x33, 0x01, 0x06, 0x48 };
        private byte[] getFlowMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x06, 0x46 };
        private byte[] getPressureOneMsg = { 0x7F, 0x05, 0x0E, 0x40, 0x02, 0x65, 0xB5 };
        private byte[] getPressureTwoMsg = { 0x7F, 0x05, 0x0E, 0x40, 0x03, 0x65, 0xB6 };
        private byte[] getValvePosMsg = { 0x7F, 0x05, 0x0E, 0x32, 0x01, 0x6D, 0xB4 };
        private byte[] getDPZeroMsg = { 0x7F, 0x05, 0x0E, 0x40, 0x01, 0x69, 0x00 };
        private byte[] getRezeroActiveMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x1C, 0x00 };
        private byte[] getFaultLedsMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x0D, 0x4C };
        private byte[] getAlarmEnableMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x0F, 0x4E };
        /// <summary>
        /// The 8-byte set templates carry one value byte at index 6 and the checksum at index 7.
        /// </summary>
        private byte[] setAlarmEnableMsg = { 0x7F, 0x06, 0x10, 0x30, 0x01, 0x0F, 0x00, 0x00 };
        private byte[] getAlarmRelayPolarityMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x6B, 0x00 };
        private byte[] setAlarmRelayPolarityMsg = { 0x7F, 0x06, 0x10, 0x30, 0x01, 0x6B, 0x00, 0x00 };
        private byte[] getAlarmSettlingTimeMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x02, 0x14, 0x00 };
        /// <summary>
        /// The 9-byte set templates carry a two-byte value at indices 6 and 7, written in
        /// BitConverter order, and the checksum at index 8.
        /// </summary>
        private byte[] setAlarmSettlingTimeMsg = { 0x7F, 0x07, 0x10, 0x31, 0x02, 0x14, 0x00, 0x00, 0x00 };
        private byte[] getRezeroFaultEnableMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x6E, 0x00 };
        private byte[] setRezeroFaultEnableMsg = { 0x7F, 0x06, 0x10, 0x31, 0x01, 0x6E, 0x00, 0x00 };
        private byte[] getPressureFaultsEnableMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x02, 0x6E, 0x00 };
        private byte[] setPressureFaultsEnableMsg = { 0x7F, 0x06, 0x10, 0x31, 0x02, 0x6E, 0x00, 0x00 };
        private byte[] getInletPressureAlarmEnableMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x02, 0x08, 0x00 };
        private byte[] setInletPressureAlarmEnableMsg = { 0x7F, 0x06, 0x10, 0x31, 0x02, 0x08, 0x00, 0x00 };
        private byte[] getAlarmRelayEnableMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x6E, 0x00 };
        private byte[] setAlarmRelayEnableMsg = { 0x7F, 0x07, 0x10, 0x30, 0x01, 0x6E, 0x00, 0x00, 0x00 };
        private byte[] getAlarmLatchEnableMsg = { 0x7F, 0x05, 0x0E, 0x30, 0x01, 0x76, 0x00 };
        private byte[] setAlarmLatchEnableMsg = { 0x7F, 0x07, 0x10, 0x30, 0x01, 0x76, 0x00, 0x00, 0x00 };
        private byte[] getHighPressureTipPointMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x02, 0x11, 0x00 };
        private byte[] setHighPressureTipPointMsg = { 0x7F, 0x07, 0x10, 0x31, 0x02, 0x11, 0x00, 0x00, 0x00 };
        private byte[] getLowPressureTipPointMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x02, 0x12, 0x00 };
        private byte[] setLowPressureTipPointMsg = { 0x7F, 0x07, 0x10, 0x31, 0x02, 0x12, 0x00, 0x00, 0x00 };
        private byte[] getSetpointNotFlowAlarmEnableMsg = { 0x7F, 0x05, 0x0E, 0x33, 0x01, 0x0B, 0x4E };
        private byte[] setSetpointNotFlowAlarmEnableMsg = { 0x7F, 0x06, 0x10, 0x33, 0x01, 0x0B, 0x00, 0x00 };
        private byte[] getFlowDeltaMsg = { 0x7F, 0x05, 0x0E, 0x33, 0x01, 0x0E, 0x00 };
        private byte[] setFlowDeltaMsg = { 0x7F, 0x07, 0x10, 0x33, 0x01, 0x0E, 0x00, 0x00, 0x00 };
        private byte[] getFlowSetpointSettlingTimeMsg = { 0x7F, 0x05, 0x0E, 0x33, 0x01, 0x0D, 0x00 };
        private byte[] setFlowSetpointSettlingTimeMsg = { 0x7F, 0x07, 0x10, 0x33, 0x01, 0x0D, 0x00, 0x00, 0x00 };
        private byte[] getFlowAlarmEnableMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x08, 0x4E };
        private byte[] setFlowAlarmEnableMsg = { 0x7F, 0x06, 0x10, 0x31, 0x01, 0x08, 0x00, 0x00 };
        private byte[] getHighFlowTripPointMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x11, 0x00 };
        private byte[] setHighFlowTripPointMsg = { 0x7F, 0x07, 0x10, 0x31, 0x01, 0x11, 0x00, 0x00, 0x00 };
        private byte[] getLowFlowTripPointMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x12, 0x00 };
        private byte[] setLowFlowTripPointMsg = { 0x7F, 0x07, 0x10, 0x31, 0x01, 0x12, 0x00, 0x00, 0x00 };
        private byte[] getHighLowSettlingTimeMsg = { 0x7F, 0x05, 0x0E, 0x31, 0x01, 0x14, 0x00 };
        private byte[] setHighLowSettlingTimeMsg = { 0x7F, 0x07, 0x10, 0x31, 0x01, 0x14, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Only stores the settings. No port is created or opened here, so every exchange returns
        /// its failure or default value until Open succeeds.
        /// </summary>
        public IFC65XXComms(string comport, int baud, Parity parity, short databits, StopBits stopbits)
        {
            m_Comport = comport;
            m_Baud = baud;
            m_Parity = parity;
            m_Databits = databits;
            m_Stopbits = stopbits;
            m_serialport = null;
            m_rcvBuffer = null;
            mMessageTimeoutMs = 0;
        }

        /// <summary>
        ///  open comm port
        /// </summary>
        public bool Open()
        {
            // Creates the SerialPort on the first call, reuses it afterwards and opens it only if
            // it is closed, so a second Open keeps the existing port. If construction or opening
            // throws, the exception is logged and false is returned. In that case m_serialport can
            // remain non-null but closed, and IsOpen reports false.
            bool rval = false;
            try
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.Open() m_Comport=" + m_Comport);
                }

                if (m_serialport == null)
                {
                    m_serialport = new SerialPort(m_Comport, m_Baud, m_Parity, m_Databits, m_Stopbits);
                }
                if (!m_serialport.IsOpen)
                {
                    // The buffer is allocated only on the path that opens the port, so it exists
                    // together with an open port. Read indexes it without a null check.
                    m_rcvBuffer = new byte[42];
                    m_serialport.Open();
                }

                // Open sets a 500 ms read timeout, but Read sets 1000 ms at the start of every
                // call. Byte reads in Read therefore wait up to 1000 ms each. The 1000 ms write
                // timeout bounds SerialPort.Write in Write.
                m_serialport.ReadTimeout = 500;
                m_serialport.WriteTimeout = 1000;
                rval = true;

            }
            catch (Exception ex)
            {
                if (Logging.IfLogging())
                {
                    Logging.Error("IFC65XXComms() Open exception: " + ex.Message);
                }
            }

            return rval;
        }

        /// <summary>
        /// close the connection
        /// </summary>
        public void Close()
        {
            // Nulls both the port and the receive buffer, so the next Open builds a new SerialPort
            // and a new buffer. With no port present it only writes the log line.
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.Close()");
            }

            if (m_serialport != null)
            {
                if (m_serialport.IsOpen)
                {
                    m_serialport.Close();
                }
                m_serialport = null;
                m_rcvBuffer = null;
            }

        }

        /// <summary>
        /// Returns false before the first Open and after Close, because Close drops the port
        /// reference rather than only closing it.
        /// </summary>
        public bool IsOpen()
        {
            if (m_serialport == null)
            {
                return false;
            }

            return m_serialport.IsOpen;
        }

        /// <summary>
        /// read until end of message
        /// </summary>
        public byte[] Read()
        {
            // Returns null without touching the port if Open has not succeeded. Otherwise it
            // returns a new array holding one frame: 0xFF, a length byte N, then N more bytes, the
            // last of which is the checksum. Null also comes back on a timeout, an out-of-range
            // length, a frame with N of 0, a bad checksum or any other exception, and callers
            // cannot tell these cases apart.
            if (m_serialport == null || !m_serialport.IsOpen)
            {
                return null;
            }

            int dataLen = 0;
            byte[] msgBuffer = null;
            // The timeout applies to each ReadByte on its own. A frame that arrives slowly, byte
            // by byte, can take longer than 1000 ms in total without failing.
            m_serialport.ReadTimeout = 1000;
            bool timeout = false;
            bool endOfMsg = false;

            // One pass normally handles one whole frame. The loop repeats only through the
            // continue below, while it is skipping bytes that come before a 0xFF.
            while (!endOfMsg && !timeout)
            {
                try
                {
                    int tByte = m_serialport.ReadByte();
                    // Any bytes before the 0xFF start marker, for example the tail of an earlier
                    // reply, are dropped one at a time until a 0xFF arrives or a byte read times
                    // out.
                    if (tByte == 0xFF)
                    {
                        m_rcvBuffer[0] = (byte)tByte;
                        dataLen = 1;
                    }
                    else
                    {
                        continue;
                    }

                    // The length byte counts the bytes after it, checksum included. The upper
                    // limit is the buffer size minus the two header bytes, 42 - 2 = 40, so a
                    // length of 41 is logged and Read returns null. The negative case covers
                    // ReadByte returning -1.
                    int msgLen = m_serialport.ReadByte();
                    if (msgLen < 0 || msgLen > m_rcvBuffer.Length - 2)
                    {
                        if (Logging.IfLogging())
                        {
                            Logging.Error("RCV: message length out of range - " + msgLen.ToString());
                        }
                        break;
                    }
                    m_rcvBuffer[1] = (byte)msgLen;
                    dataLen = 2;
                    // Once the length is accepted, exactly N bytes are stored whatever their
                    // values, including 0xFF. A byte that times out here abandons the whole frame.
                    for (int i = 0; i < msgLen; i++)
                    {
                        tByte = m_serialport.ReadByte();
                        m_rcvBuffer[dataLen] = (byte)tByte;
                        dataLen++;
                    }

                    if (dataLen != 0)
                    {
                        if (VERBOSE_LOGGING)
                        {
                            Logging.Info(string.Format("dataLen={0}", dataLen.ToString()));
                        }
                        if (VERBOSE_LOGGING)
                        {
                            Logging.WriteBuf(m_rcvBuffer, dataLen);
                        }
                        endOfMsg = true;
                    }

                }
                catch (TimeoutException)
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Info("RCV: receive timeout");
                    }
                    // A timeout ends the loop with endOfMsg still false, so Read returns null and
                    // any partly read frame is discarded.
                    timeout = true;
                }
                catch (Exception ex)
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("RCV: exception - " + ex.Message);
                    }
                    // Any other exception also ends the loop with endOfMsg false and yields null,
                    // for example an InvalidOperationException raised because the port is no
                    // longer open.
                    break;
                }

            }

            if (endOfMsg)
            {
                // Here dataLen equals 2 + N, so this test rejects only N = 0, a frame with no body
                // or checksum.
                if (dataLen < 3)
                {
                    // a raw message may not have address
                    // and command, so may look like a
                    // short message
                    if (Logging.IfLogging())
                    {
                        Logging.Warning("IFC65XXComms.Read() short message: ");
                    }
                    return null;
                }

                // A new array sized to the frame is returned because m_rcvBuffer is overwritten by
                // the next Read.
                msgBuffer = new byte[dataLen];

                Array.Copy(m_rcvBuffer, 0, msgBuffer, 0, dataLen);
                if (VERBOSE_LOGGING)
                {
                    Logging.WriteBuf(m_rcvBuffer, dataLen);
                }

                // Worked example: the write acknowledgement FF 02 90 90 has N = 2, so dataLen is
                // 4. The checksum sums index 2 only (0x90) and compares it with the last byte
                // 0x90, so the frame passes. FF 02 90 91 would fail and give null.
                if (msgBuffer[0] != 0xFF)
                {
                    msgBuffer = null;
                }
                else if (!ChecksumValid(msgBuffer, dataLen))
                {
                    msgBuffer = null;
                }
            }

            return msgBuffer;
        }

        /// <summary>
        /// Overwrites msg[msglen - 1] with the checksum before sending, so the caller's array is
        /// changed and any checksum already in it is replaced. Only the first msglen bytes go out.
        /// A TimeoutException from SerialPort.Write is not caught here and reaches the caller. If
        /// the port is closed or msglen is 0, nothing is sent, and only the error log records it.
        /// </summary>
        public void Write(byte[] msg, int msglen)
        {
            if (m_serialport == null || !m_serialport.IsOpen)
            {
                if (Logging.IfLogging())
                {
                    Logging.Error("IFC65XXComms.Write() m_serialport == null || !m_serialport.IsOpen");
                }
                return;
            }
            if (msglen == 0)
            {
                if (Logging.IfLogging())
                {
                    Logging.Error("IFC65XXComms.Write() msglen == 0");
                }
                return;
            }

            msg[msglen - 1] = Checksum(msg, msglen);
            m_serialport.Write(msg, 0, msglen);
            if (VERBOSE_LOGGING)
            {
                Logging.Info("IFC65XXComms.Write() ");
            }
            if (VERBOSE_LOGGING)
            {
                Logging.WriteBuf(msg, msglen);
            }

        }

        /// <summary>
        /// Sums the bytes from index 2 up to, but not including, the last byte and keeps the low 8
        /// bits, so indices 0 and 1 never count. Example: a 7-byte frame with 0x20, 0x11, 0x05,
        /// 0x07 at indices 2 to 5 sums to 0x3D, which Write stores at index 6. A sum of 0x1A3 would
        /// store 0xA3.
        /// </summary>
        private byte Checksum(byte[] msg, int len)
        {
            int rval = 0;
            for (int i = 2; i < len - 1; i++)
            {
                rval += msg[i];
            }
            return (byte)(rval & 0xFF);
        }

        /// <summary>
        /// Computes the same sum as Checksum but compares it with msg[len - 1] instead of storing
        /// it. The int accumulator stays small for Read's frames: at most 40 bytes of 0xFF sum to
        /// 10200.
        /// </summary>
        private bool ChecksumValid(byte[] msg, int len)
        {
            int rval = 0;
            for (int i = 2; i < len - 1; i++)
            {
                rval += msg[i];
            }
            return ((rval & 0xFF) == msg[len - 1]);
        }

        /// <summary>
        /// Refreshes the checksum of the serial-number template and returns the field itself, not a
        /// copy. Nothing is sent, so the caller writes the array and reads the reply. This works
        /// even if Open has never run.
        /// </summary>
        public byte[] ReadSerialNumber()
        {
            // message len includes esc, command, and checksum
            int msglen = getSerialNumberMsg.Count();

            // set checksum in message
            getSerialNumberMsg[msglen - 1] = Checksum(getSerialNumberMsg, msglen);
            return getSerialNumberMsg;
        }

        /// <summary>
        /// Sends the serial-number request and turns the reply's data bytes into a string. It
        /// returns null if the port was never created, if Read fails, if the type byte is not 0x8E
        /// (without logging an error), or if the count at index 3 does not fit. Worked example: FF
        /// 06 8E 03 41 42 43 57 has count 3 &lt;= 8 - 4 and checksum 0x8E+0x03+0x41+0x42+0x43 =
        /// 0x157, whose low byte is 0x57, so the result is "ABC".
        /// </summary>
        public string ReadSerialNumber1()
        {
            if (m_serialport == null)
            {
                return null;
            }

            string mSerialNumber = null;

            int msglen = getSerialNumberMsg.Count();
            Write(getSerialNumberMsg, msglen);

            // The pause comes after the request has been handed to the port and before Read starts
            // its per-byte timeout. It adds to the 1000 ms wait rather than replacing it.
            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return null;
            }

            // buf.Length > 3 makes sure index 3 exists before it is used as the data count.
            if (buf.Length > 3 &&
                buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                char[] optional = null;
                int datacount = buf[3];
                // The count test keeps Array.Copy inside the reply. A count larger than the bytes
                // after index 3 is logged as an error and leaves the result null.
                if (ChecksumValid(buf, buf.Length) && datacount <= buf.Length - 4)
                {
                    optional = new char[datacount];
                    Array.Copy(buf, 4, optional, 0, datacount);
                    mSerialNumber = new string(optional);
                }
                else
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadSerialNumber() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }

                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadSerialNumber() serialNumber=" + mSerialNumber);
            }

            return mSerialNumber;
        }

        /// <summary>
        /// Refreshes the checksum and returns the template field itself, without sending anything.
        /// Get templates have no value slot, so every call yields the same bytes, and the array can
        /// be sent as often as needed.
        /// </summary>
        public byte[] ReadPressure1SerialNumber()
        {
            // message len includes esc, command, and checksum
            int msglen = getPressure1SerialNumberMsg.Count();

            // set checksum in message
            getPressure1SerialNumberMsg[msglen - 1] = Checksum(getPressure1SerialNumberMsg, msglen);
            return getPressure1SerialNumberMsg;
        }

        /// <summary>
        /// Same pattern as ReadPressure1SerialNumber, applied to its own template. The caller sends
        /// the array and reads the reply, because this method neither writes to nor reads from the
        /// port.
        /// </summary>
        public byte[] ReadPressure2SerialNumber()
        {
            // message len includes esc, command, and checksum
            int msglen = getPressure2SerialNumberMsg.Count();

            // set checksum in message
            getPressure2SerialNumberMsg[msglen - 1] = Checksum(getPressure2SerialNumberMsg, msglen);
            return getPressure2SerialNumberMsg;
        }

        /// <summary>
        /// Only recomputes the last byte as the low 8 bits of the sum of indices 2 to 5, then
        /// returns the field. The port is not touched, so this works before Open.
        /// </summary>
        public byte[] ReadActuatorSerialNumber()
        {
            // message len includes esc, command, and checksum
            int msglen = getActuatorSerialNumberMsg.Count();

            // set checksum in message
            getActuatorSerialNumberMsg[msglen - 1] = Checksum(getActuatorSerialNumberMsg, msglen);
            return getActuatorSerialNumberMsg;
        }

        /// <summary>
        /// Returns the software revision request after rewriting its checksum. Parsing the reply is
        /// left to the caller, which can use Read to obtain a length-checked, checksum-checked
        /// frame.
        /// </summary>
        public byte[] ReadSoftwareRevLevel()
        {
            // message len includes esc, command, and checksum
            int msglen = getSoftRevLevelMsg.Count();

            // set checksum in message
            getSoftRevLevelMsg[msglen - 1] = Checksum(getSoftRevLevelMsg, msglen);
            return getSoftRevLevelMsg;

        }

        /// <summary>
        /// Checksum-refresh-and-return builder for the hardware revision template. It writes
        /// nothing to the port and needs no open connection.
        /// </summary>
        public byte[] ReadHdwrRevLevel()
        {
            // message len includes esc, command, and checksum
            int msglen = getHdwrRevLevelMsg.Count();

            // set checksum in message
            getHdwrRevLevelMsg[msglen - 1] = Checksum(getHdwrRevLevelMsg, msglen);
            return getHdwrRevLevelMsg;
        }

        /// <summary>
        /// The returned reference is the same array on every call. Any change a caller makes to
        /// bytes before the last one stays in place for later calls, because only the checksum byte
        /// is rewritten.
        /// </summary>
        public byte[] ReadFirmwareNum()
        {
            // message len includes esc, command, and checksum
            int msglen = getFirmwareNumMsg.Count();

            // set checksum in message
            getFirmwareNumMsg[msglen - 1] = Checksum(getFirmwareNumMsg, msglen);
            return getFirmwareNumMsg;
        }

        /// <summary>
        /// Returns the model-number request with a fresh checksum. The array is a shared field, so
        /// it is the caller's job to send it and handle the reply.
        /// </summary>
        public byte[] ReadManufModelNumber()
        {
            // message len includes esc, command, and checksum
            int msglen = getManufModelMsg.Count();

            // set checksum in message
            getManufModelMsg[msglen - 1] = Checksum(getManufModelMsg, msglen);
            return getManufModelMsg;
        }

        /// <summary>
        /// Builds the set-point request with an updated checksum. The caller decodes the reply
        /// itself, for example from the frame that Read returns.
        /// </summary>
        public byte[] ReadSetPoint()
        {
            // message len includes esc, command, and checksum
            int msglen = getSetPointMsg.Count();

            // set checksum in message
            getSetPointMsg[msglen - 1] = Checksum(getSetPointMsg, msglen);
            return getSetPointMsg;
        }

        /// <summary>
        /// Flow request builder. Like the other get builders, it touches only the final byte and
        /// returns the template for the caller to send.
        /// </summary>
        public byte[] ReadFlow()
        {
            // message len includes esc, command, and checksum
            int msglen = getFlowMsg.Count();

            // set checksum in message
            getFlowMsg[msglen - 1] = Checksum(getFlowMsg, msglen);
            return getFlowMsg;
        }

        /// <summary>
        /// Valve-position request builder. The last byte is recomputed from indices 2 to 5 on each
        /// call, so the initializer's final value never reaches the port.
        /// </summary>
        public byte[] ReadValvePos()
        {
            // message len includes esc, command, and checksum
            int msglen = getValvePosMsg.Count();

            // set checksum in message
            getValvePosMsg[msglen - 1] = Checksum(getValvePosMsg, msglen);
            return getValvePosMsg;

        }

        /// <summary>
        /// DP-zero request builder. It returns the field itself, so a caller holding the array sees
        /// any later edits made through this instance.
        /// </summary>
        public byte[] ReadDPZero()
        {
            // message len includes esc, command, and checksum
            int msglen = getDPZeroMsg.Count();

            // set checksum in message
            getDPZeroMsg[msglen - 1] = Checksum(getDPZeroMsg, msglen);
            return getDPZeroMsg;

        }

        /// <summary>
        /// First pressure request builder. The only work done is the checksum refresh, and nothing
        /// is sent.
        /// </summary>
        public byte[] ReadPressure1()
        {
            // message len includes esc, command, and checksum
            int msglen = getPressureOneMsg.Count();

            // set checksum in message
            getPressureOneMsg[msglen - 1] = Checksum(getPressureOneMsg, msglen);
            return getPressureOneMsg;

        }

        /// <summary>
        /// Second pressure request builder, using the same checksum-refresh-and-return steps as
        /// ReadPressure1 on its own array.
        /// </summary>
        public byte[] ReadPressure2()
        {
            // message len includes esc, command, and checksum
            int msglen = getPressureTwoMsg.Count();

            // set checksum in message
            getPressureTwoMsg[msglen - 1] = Checksum(getPressureTwoMsg, msglen);
            return getPressureTwoMsg;

        }

        /// <summary>
        /// Rezero-active request builder. Sending the array and matching the reply to it is up to
        /// the caller.
        /// </summary>
        public byte[] ReadRezeroActive()
        {
            // message len includes esc, command, and checksum
            int msglen = getRezeroActiveMsg.Count();

            // set checksum in message
            getRezeroActiveMsg[msglen - 1] = Checksum(getRezeroActiveMsg, msglen);
            return getRezeroActiveMsg;

        }

        /// <summary>
        /// Fault-LED request builder. It returns the template with its checksum set and leaves
        /// reply parsing to the caller.
        /// </summary>
        public byte[] ReadFaultLeds()
        {
            // message len includes esc, command, and checksum
            int msglen = getFaultLedsMsg.Count();

            // set checksum in message
            getFaultLedsMsg[msglen - 1] = Checksum(getFaultLedsMsg, msglen);
            return getFaultLedsMsg;

        }

        /// <summary>
        /// ReadAlarmEnable1 passes this same array to Write, which computes the same checksum, so
        /// both paths put identical bytes on the wire.
        /// </summary>
        public byte[] ReadAlarmEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getAlarmEnableMsg.Count();

            // set checksum in message
            getAlarmEnableMsg[msglen - 1] = Checksum(getAlarmEnableMsg, msglen);
            return getAlarmEnableMsg;
        }

        /// <summary>
        /// Sends the alarm-enable request and returns true when the reply's byte at index 3 is
        /// nonzero. False covers a zero value and every failure: no port, a closed port, no reply,
        /// a type byte other than 0x8E, or a bad checksum. A false result therefore does not prove
        /// the setting is off. Example: FF 03 8E 01 8F gives true, since 0x8E + 0x01 = 0x8F.
        /// </summary>
        public bool ReadAlarmEnable1()
        {
            if (m_serialport == null)
            {
                return false;
            }

            int mAlarmEnable = 0;

            // message len includes esc, command, and checksum
            int msglen = getAlarmEnableMsg.Count();

            // set checksum in message
            Write(getAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();

            if (buf == null)
            {
                return false;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                if (ChecksumValid(buf, buf.Length))
                {
                    // Only the first data byte is used. Any further bytes before the checksum are
                    // ignored.
                    mAlarmEnable = buf[3];
                }
                else
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadAlarmEnable() mAlarmEnable=" + mAlarmEnable.ToString());
            }

            return (mAlarmEnable != 0);
        }


        /// <summary>
        /// Sets index 6 to 1 for true and 0 for false, puts the checksum at index 7 and returns the
        /// shared template. WriteAlarmEnable1 patches the same array, so a byte[] obtained here
        /// changes if that method runs before the caller has sent it.
        /// </summary>
        public byte[] WriteAlarmEnable(bool val)
        {
            // message len includes esc, command, and checksum
            int msglen = setAlarmEnableMsg.Count();

            // set status in message len-2
            setAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            setAlarmEnableMsg[msglen - 1] = Checksum(setAlarmEnableMsg, msglen);
            return setAlarmEnableMsg;
        }

        /// <summary>
        /// Returns 0 for success and 1 for failure. Only the 0x90 write acknowledgement, with
        /// length 2 and a good checksum, gives 0; a missing or any other reply gives 1.
        /// </summary>
        public int WriteAlarmEnable1(bool val)
        {
            // Any reply other than the acknowledgement counts as failure, even a valid 0x8E data
            // frame. The method does not read the setting back, so 0 means the device acknowledged
            // the write, not that the new value was confirmed.
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setAlarmEnableMsg.Count();

            // set status in message len-2
            setAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            Write(setAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteAlarmEnable() buf == null");
                }
                return 1;
            }

            // An acknowledgement is exactly four bytes: FF, 02, 90 and a checksum. With only one
            // byte summed, that checksum must equal 0x90.
            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }

                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmEnable() mAlarmEnable=" + val.ToString());
            }

            return 0;

        }

        /// <summary>
        /// Polarity request builder. The checksum is refreshed and the field is returned unsent.
        /// </summary>
        public byte[] ReadAlarmRelayPolarity()
        {
            // message len includes esc, command, and checksum
            int msglen = getAlarmRelayPolarityMsg.Count();

            // set checksum in message
            getAlarmRelayPolarityMsg[msglen - 1] = Checksum(getAlarmRelayPolarityMsg, msglen);
            return getAlarmRelayPolarityMsg;

        }

        /// <summary>
        /// Same exchange and decoding as ReadAlarmEnable1, using the polarity template. A nonzero
        /// byte at index 3 gives true, and anything else, including every failure, gives false.
        /// </summary>
        public bool ReadAlarmRelayPolarity1()
        {
            if (m_serialport == null)
            {
                return false;
            }

            int mAlarmRelayPolarity = 0;
            // message len includes esc, command, and checksum
            int msglen = getAlarmRelayPolarityMsg.Count();

            // set checksum in message
            Write(getAlarmRelayPolarityMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();

            if (buf == null)
            {
                return false;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                // status after msg type
                if (ChecksumValid(buf, buf.Length))
                {
                    mAlarmRelayPolarity = buf[3];
                }
                else
                {
                    // not valid, return 0
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadAlarmRelayPolarity() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadAlarmRelayPolarity() mAlarmRelayPolarity=" + mAlarmRelayPolarity.ToString());
            }

            return (mAlarmRelayPolarity != 0);

        }

        /// <summary>
        /// Writes 1 or 0 at index 6 and the checksum at index 7. The array returned is shared with
        /// WriteAlarmRelayPolarity1, so the last of the two methods to run decides its contents.
        /// </summary>
        public byte[] WriteAlarmRelayPolarity(bool val)
        {
            // message len includes esc, command, and checksum
            int msglen = setAlarmRelayPolarityMsg.Count();

            // set status in message
            setAlarmRelayPolarityMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            setAlarmRelayPolarityMsg[msglen - 1] = Checksum(setAlarmRelayPolarityMsg, msglen);
            return setAlarmRelayPolarityMsg;
        }

        /// <summary>
        /// Returns 0 only for the FF 02 90 acknowledgement with a matching checksum. It returns 1
        /// otherwise, including when m_serialport is null or when no reply arrives within Read's
        /// timeout.
        /// </summary>
        public int WriteAlarmRelayPolarity1(bool val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setAlarmRelayPolarityMsg.Count();

            // set status in message
            setAlarmRelayPolarityMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            Write(setAlarmRelayPolarityMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteAlarmRelayPolarity() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteAlarmRelayPolarity() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }

                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmRelayPolarity() mAlarmEnable=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Alarm settling time request builder. The checksum is refreshed and the template is
        /// returned without being sent.
        /// </summary>
        public byte[] ReadAlarmSettlingTime()
        {
            // message len includes esc, command, and checksum
            int msglen = getAlarmSettlingTimeMsg.Count();
            // set checksum in message
            getAlarmSettlingTimeMsg[msglen - 1] = Checksum(getAlarmSettlingTimeMsg, msglen);
            return getAlarmSettlingTimeMsg;
        }

        /// <summary>
        /// Returns the two bytes at indices 3 and 4 as an unsigned 16-bit value. buf.Length &gt; 5
        /// requires FF, length, type, two data bytes and a checksum, and shorter replies quietly
        /// give 0. BitConverter uses the machine's byte order; on little-endian hardware, E8 03
        /// gives 1000. The Int16 is cast to UInt16 keeping its bits, so FF FF gives 65535, not -1.
        /// </summary>
        public UInt16 ReadAlarmSettlingTime1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            UInt16 mAlarmSettlingTime = 0;

            // message len includes esc, command, and checksum
            int msglen = getAlarmSettlingTimeMsg.Count();
            // set checksum in message
            Write(getAlarmSettlingTimeMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mAlarmSettlingTime = (UInt16)BitConverter.ToInt16(buf, 3);
                    }
                    else
                    {
                        // not valid, return 0 time
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadAlarmSettlingTime() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadAlarmSettlingTime() mAlarmSettlingTime=" + mAlarmSettlingTime.ToString());
            }

            return mAlarmSettlingTime;
        }

        /// <summary>
        /// Splits val with BitConverter.GetBytes into indices 6 and 7. On little-endian hardware
        /// 1000 becomes E8 03, which ReadAlarmSettlingTime1 turns back into 1000. Every UInt16
        /// value fits without truncation.
        /// </summary>
        public byte[] WriteAlarmSettlingTime(UInt16 val)
        {
            // message len includes esc, command, and checksum
            int msglen = setAlarmSettlingTimeMsg.Count();
            byte[] tmp = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setAlarmSettlingTimeMsg[6] = tmp[0];
            setAlarmSettlingTimeMsg[7] = tmp[1];
            // set checksum in message
            setAlarmSettlingTimeMsg[msglen - 1] = Checksum(setAlarmSettlingTimeMsg, msglen);
            return setAlarmSettlingTimeMsg;
        }

        /// <summary>
        /// Sends the settling time through the same patch, Write and Read steps as the builder. It
        /// returns 0 only for the four-byte acknowledgement and 1 for no port, no reply, another
        /// reply or a checksum mismatch.
        /// </summary>
        public int WriteAlarmSettlingTime1(UInt16 val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setAlarmSettlingTimeMsg.Count();
            byte[] tmp = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setAlarmSettlingTimeMsg[6] = tmp[0];
            setAlarmSettlingTimeMsg[7] = tmp[1];
            // set checksum in message
            Write(setAlarmSettlingTimeMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteAlarmSettlingTime() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    // not valid
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteAlarmSettlingTime() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmSettlingTime() mAlarmSettlingTime=" + val.ToString());
            }

            return 0;

        }

        /// <summary>
        /// Alarm relay enable request builder, returning the field with its checksum rewritten.
        /// </summary>
        public byte[] ReadAlarmRelayEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getAlarmRelayEnableMsg.Count();
            // set checksum in message
            getAlarmRelayEnableMsg[msglen - 1] = Checksum(getAlarmRelayEnableMsg, msglen);
            return getAlarmRelayEnableMsg;
        }

        /// <summary>
        /// Reads indices 3 and 4 directly as a UInt16, so no sign conversion is involved: FF FF
        /// gives 65535. It returns 0 for no port, no reply, a wrong type byte or a bad checksum,
        /// the same value as a device value of 0.
        /// </summary>
        public UInt16 ReadAlarmRelayEnable1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            UInt16 mAlarmRelayEnable = 0;

            // message len includes esc, command, and checksum
            int msglen = getAlarmRelayEnableMsg.Count();
            // set checksum in message
            Write(getAlarmRelayEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.ReadAlarmRelayEnable() buf == null");
                }
                return 0;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                // use 2 bytes after msg type
                if (ChecksumValid(buf, buf.Length))
                {
                    mAlarmRelayEnable = BitConverter.ToUInt16(buf, 3);
                }
                else
                {
                    // not valid, return 0
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadAlarmRelayEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadAlarmRelayEnable() mAlarmRelayEnable=" + mAlarmRelayEnable.ToString());
            }

            return mAlarmRelayEnable;
        }

        /// <summary>
        /// Places both bytes of val at indices 6 and 7 in BitConverter order, then the checksum at
        /// 8. It logs val and returns the template that WriteAlarmRelayEnable1 also patches.
        /// </summary>
        public byte[] WriteAlarmRelayEnable(UInt16 val)
        {
            // message len includes esc, command, and checksum
            int msglen = setAlarmRelayEnableMsg.Count();
            byte[] tmpBuf = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setAlarmRelayEnableMsg[6] = tmpBuf[0];
            setAlarmRelayEnableMsg[7] = tmpBuf[1];
            // set checksum in message
            setAlarmRelayEnableMsg[msglen - 1] = Checksum(setAlarmRelayEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmRelayEnable() mAlarmSettlingTime=" + val.ToString());
            }

            return setAlarmRelayEnableMsg;
        }

        /// <summary>
        /// Performs the exchange with the same two value bytes as WriteAlarmRelayEnable. It returns
        /// 0 on a valid FF 02 90 acknowledgement and 1 in every other case.
        /// </summary>
        public int WriteAlarmRelayEnable1(UInt16 val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setAlarmRelayEnableMsg.Count();
            byte[] tmpBuf = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setAlarmRelayEnableMsg[6] = tmpBuf[0];
            setAlarmRelayEnableMsg[7] = tmpBuf[1];
            // set checksum in message
            Write(setAlarmRelayEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteAlarmRelayEnable() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    // not valid
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteAlarmRelayEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmRelayEnable() mAlarmSettlingTime=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Alarm latch enable request builder. It refreshes the checksum only and sends nothing.
        /// </summary>
        public byte[] ReadAlarmLatchEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getAlarmLatchEnableMsg.Count();
            // set checksum in message
            getAlarmLatchEnableMsg[msglen - 1] = Checksum(getAlarmLatchEnableMsg, msglen);
            return getAlarmLatchEnableMsg;
        }

        /// <summary>
        /// Sends the latch request and returns the UInt16 at indices 3 and 4 of a checksum-valid
        /// 0x8E reply. Every failure returns 0, the same value as a device value of 0.
        /// </summary>
        public UInt16 ReadAlarmLatchEnable1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            UInt16 mAlarmLatchEnable = 0;

            // message len includes esc, command, and checksum
            int msglen = getAlarmLatchEnableMsg.Count();
            // set checksum in message
            Write(getAlarmLatchEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.ReadAlarmLatchEnable() buf == null");
                }
                return 0;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                // use 2 bytes after msg type
                if (ChecksumValid(buf, buf.Length))
                {
                    mAlarmLatchEnable = BitConverter.ToUInt16(buf, 3);
                }
                else
                {
                    // not valid, return 0
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadAlarmLatchEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadAlarmLatchEnable() mAlarmLatchEnable=" + mAlarmLatchEnable.ToString());
            }

            return mAlarmLatchEnable;
        }

        /// <summary>
        /// Patches the two bytes of val into indices 6 and 7 and the checksum into 8, then returns
        /// the shared latch template for the caller to send.
        /// </summary>
        public byte[] WriteAlarmLatchEnable(UInt16 val)
        {
            int msglen = setAlarmLatchEnableMsg.Count();
            byte[] tmpBuf = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setAlarmLatchEnableMsg[6] = tmpBuf[0];
            setAlarmLatchEnableMsg[7] = tmpBuf[1];
            // set checksum in message
            setAlarmLatchEnableMsg[msglen - 1] = Checksum(setAlarmLatchEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmRelayEnable() mAlarmSettlingTime=" + val.ToString());
            }

            return setAlarmLatchEnableMsg;
        }

        /// <summary>
        /// Writes the latch value and waits for the acknowledgement. It returns 0 for FF 02 90 with
        /// a good checksum and 1 otherwise.
        /// </summary>
        public int WriteAlarmLatchEnable1(UInt16 val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            int msglen = setAlarmLatchEnableMsg.Count();
            byte[] tmpBuf = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setAlarmLatchEnableMsg[6] = tmpBuf[0];
            setAlarmLatchEnableMsg[7] = tmpBuf[1];
            // set checksum in message
            Write(setAlarmLatchEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteAlarmLatchEnable() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    // not valid
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteAlarmLatchEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmLatchEnable() mAlarmSettlingTime=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Rezero fault enable request builder. It sets the checksum and returns the field.
        /// </summary>
        public byte[] ReadRezeroFaultEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getRezeroFaultEnableMsg.Count();
            // set checksum in message
            getRezeroFaultEnableMsg[msglen - 1] = Checksum(getRezeroFaultEnableMsg, msglen);
            return getRezeroFaultEnableMsg;

        }

        /// <summary>
        /// Pressure faults enable request builder. It only refreshes the checksum; the port is not
        /// used.
        /// </summary>
        public byte[] ReadPressureFaultsEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getPressureFaultsEnableMsg.Count();
            // set checksum in message
            getPressureFaultsEnableMsg[msglen - 1] = Checksum(getPressureFaultsEnableMsg, msglen);
            return getPressureFaultsEnableMsg;
        }

        /// <summary>
        /// Unlike the other methods ending in 1, this sends no request before Read. It returns a
        /// value only if a reply is already arriving on the port; otherwise Read waits out its 1000
        /// ms timeout and 0 is returned.
        /// </summary>
        public byte ReadPressureAlarmEnable1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            byte mPressureAlarmEnable = 0;

            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.ReadPressureAlarmEnable() buf == null");
                }
                return 0;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                BitConverter.ToUInt16(buf, 3);
                // Only index 3 is kept, and it is returned as the raw byte, so a device value of 2
                // comes back as 2 rather than being turned into a flag.
                byte tmpEnable = buf[3];
                if (ChecksumValid(buf, buf.Length))
                {
                    mPressureAlarmEnable = tmpEnable;
                }
                else
                {
                    // not valid, return 0
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadPressureAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadPressureAlarmEnable() mPressureAlarmEnable=" + mPressureAlarmEnable.ToString());
            }

            return mPressureAlarmEnable;
        }


        /// <summary>
        /// Sets index 6 to 0 or 1 and the checksum at index 7, logs the requested value and returns
        /// the shared template.
        /// </summary>
        public byte[] WriteRezeroFaultEnable(bool val)
        {
            // message len includes esc, command, and checksum
            int msglen = setRezeroFaultEnableMsg.Count();

            // set status in message len-2
            setRezeroFaultEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            setRezeroFaultEnableMsg[msglen - 1] = Checksum(setRezeroFaultEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteRezeroFaultEnable() mAlarmEnable=" + val.ToString());
            }
            return setRezeroFaultEnableMsg;

        }

        /// <summary>
        /// Casts val to byte, which keeps only the low 8 bits: 0x0103 is sent as 0x03, and 300 as
        /// 44 (0x2C). The checksum then goes to index 7.
        /// </summary>
        public byte[] WritePressureFaultsEnable(UInt16 val)
        {
            // message len includes esc, command, and checksum
            int msglen = setPressureFaultsEnableMsg.Count();

            // set status in message len-2
            setPressureFaultsEnableMsg[6] = (byte)val;
            // set checksum in message
            setPressureFaultsEnableMsg[msglen - 1] = Checksum(setPressureFaultsEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteRezeroFaultEnable() mAlarmEnable=" + val.ToString());
            }
            return setPressureFaultsEnableMsg;
        }

        /// <summary>
        /// Inlet pressure alarm enable request builder. It refreshes the checksum and returns the
        /// field unsent.
        /// </summary>
        public byte[] ReadInletPressureAlarmEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getInletPressureAlarmEnableMsg.Count();
            // set checksum in message
            getInletPressureAlarmEnableMsg[msglen - 1] = Checksum(getInletPressureAlarmEnableMsg, msglen);
            return getInletPressureAlarmEnableMsg;

        }

        /// <summary>
        /// Same decoding as ReadAlarmEnable1 with the inlet template. Index 3 nonzero gives true,
        /// and a false result covers both a zero value and any failed exchange.
        /// </summary>
        public bool ReadInletPressureAlarmEnable1()
        {
            if (m_serialport == null)
            {
                return false;
            }

            int mAlarmEnable = 0;
            // message len includes esc, command, and checksum
            int msglen = getInletPressureAlarmEnableMsg.Count();
            // set checksum in message
            Write(getInletPressureAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return false;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                if (ChecksumValid(buf, buf.Length))
                {
                    mAlarmEnable = buf[3];
                }
                else
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadInletPressureAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadInletPressureAlarmEnable() mAlarmEnable=" + mAlarmEnable.ToString());
            }

            return (mAlarmEnable != 0);
        }

        /// <summary>
        /// Writes 1 or 0 at index 6 and the checksum at index 7, logs the value and returns the
        /// template shared with WriteInletPressureAlarmEnable1.
        /// </summary>
        public byte[] WriteInletPressureAlarmEnable(bool val)
        {
            // message len includes esc, command, and checksum
            int msglen = setInletPressureAlarmEnableMsg.Count();

            // set status in message len-2
            setInletPressureAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            setInletPressureAlarmEnableMsg[msglen - 1] = Checksum(setInletPressureAlarmEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WtiteInletPressureAlarmEnable() mAlarmEnable=" + val.ToString());
            }

            return setInletPressureAlarmEnableMsg;
        }

        /// <summary>
        /// Patches the flag, sends it and expects the four-byte FF 02 90 acknowledgement. It
        /// returns 0 on that reply and 1 otherwise.
        /// </summary>
        public int WriteInletPressureAlarmEnable1(bool val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setInletPressureAlarmEnableMsg.Count();

            // set status in message len-2
            setInletPressureAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            Write(setInletPressureAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WtiteInletPressureAlarmEnable() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WtiteInletPressureAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WtiteInletPressureAlarmEnable() mAlarmEnable=" + val.ToString());
            }
            return 0;
        }

        /// <summary>
        /// High pressure tip point request builder, returning the field with a fresh checksum.
        /// </summary>
        public byte[] ReadHighPressureTipPoint()
        {
            // message len includes esc, command, and checksum
            int msglen = getHighPressureTipPointMsg.Count();
            // set checksum in message
            getHighPressureTipPointMsg[msglen - 1] = Checksum(getHighPressureTipPointMsg, msglen);
            return getHighPressureTipPointMsg;
        }

        /// <summary>
        /// Reads indices 3 and 4 as a signed 16-bit value and scales it by 133/32686. For example
        /// 16343 gives 66.5, 32686 gives 133, and -32768 gives about -133.33. Replies of 5 bytes or
        /// fewer, wrong types and bad checksums all give 0, which cannot be told apart from a real
        /// 0.
        /// </summary>
        public float ReadHighPressureTipPoint1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            float mHighPressureTipPoint = 0;

            // message len includes esc, command, and checksum
            int msglen = getHighPressureTipPointMsg.Count();
            // set checksum in message
            Write(getHighPressureTipPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    int tmpData = BitConverter.ToInt16(buf, 3);
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mHighPressureTipPoint = 133f * tmpData / 32686f;
                    }
                    else
                    {
                        // not valid, return 0
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadHighPressureTipPoint() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadHighPressureTipPoint() mHighPressureTipPoint=" + mHighPressureTipPoint.ToString());
            }

            return mHighPressureTipPoint;
        }

        public byte[] WriteHighPressureTipPoint(float val)
        {
            // message len includes esc, command, and checksum
            int msglen = setHighPressureTipPointMsg.Count();
            // Inverse of the read scaling: 66.5 becomes 16343. Convert.ToInt16 rounds to the
            // nearest integer, so 1.0 becomes 245.76, then 246, which reads back as about 1.00098.
            // Values outside roughly -133.33 to 133.33 make Convert.ToInt16 throw
            // OverflowException before anything is stored. Only the low two of the four int bytes
            // are used, so -1 is sent as FF FF.
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));
            // set status in message low-high len-2,3
            setHighPressureTipPointMsg[6] = tmpInt[0];
            setHighPressureTipPointMsg[7] = tmpInt[1];
            // set checksum in message
            setHighPressureTipPointMsg[msglen - 1] = Checksum(setHighPressureTipPointMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteHighPressureTipPoint() mHighPressureTipPoint=" + val.ToString());
            }

            return setHighPressureTipPointMsg;
        }

        /// <summary>
        /// The scaling runs before Write, so an out-of-range val throws OverflowException from this
        /// method without sending anything. Otherwise it returns 0 for the acknowledgement and 1
        /// for any other outcome.
        /// </summary>
        public int WriteHighPressureTipPoint1(float val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setHighPressureTipPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));
            // set status in message low-high len-2,3
            setHighPressureTipPointMsg[6] = tmpInt[0];
            setHighPressureTipPointMsg[7] = tmpInt[1];
            // set checksum in message
            Write(setHighPressureTipPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteHighPressureTipPoint() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteHighPressureTipPoint() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteHighPressureTipPoint() mHighPressureTipPoint=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Low pressure tip point request builder. The checksum is refreshed and the field is
        /// returned without sending.
        /// </summary>
        public byte[] ReadLowPressureTipPoint()
        {
            // message len includes esc, command, and checksum
            int msglen = getLowPressureTipPointMsg.Count();
            // set checksum in message
            getLowPressureTipPointMsg[msglen - 1] = Checksum(getLowPressureTipPointMsg, msglen);

            return getLowPressureTipPointMsg;

        }

        /// <summary>
        /// Uses the same 133/32686 scaling and the same length, type and checksum tests as
        /// ReadHighPressureTipPoint1 on the low template. A raw value of -16343 gives -66.5.
        /// </summary>
        public float ReadLowPressureTipPoint1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            float mLowPressureTipPoint = 0;

            // message len includes esc, command, and checksum
            int msglen = getLowPressureTipPointMsg.Count();
            // set checksum in message
            Write(getLowPressureTipPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    int tmpData = BitConverter.ToInt16(buf, 3);
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mLowPressureTipPoint = 133f * tmpData / 32686f;
                    }
                    else
                    {
                        // not valid, return 0
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadLowPressureTipPoint() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadLowPressureTipPoint() mLowPressureTipPoint=" + mLowPressureTipPoint.ToString());
            }

            return mLowPressureTipPoint;
        }

        /// <summary>
        /// Scales val by 32686/133 with rounding, so 10 becomes 2457.6, then 2458, and stores the
        /// low two bytes at indices 6 and 7. Values beyond about ±133.33 throw OverflowException.
        /// </summary>
        public byte[] WriteLowPressureTipPoint(float val)
        {
            // message len includes esc, command, and checksum
            int msglen = setLowPressureTipPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));
            // set status in message low-high len-2,3
            setLowPressureTipPointMsg[6] = tmpInt[0];
            setLowPressureTipPointMsg[7] = tmpInt[1];
            // set checksum in message
            setLowPressureTipPointMsg[msglen - 1] = Checksum(setLowPressureTipPointMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteLowPressureTipPoint() mLowPressureTipPoint=" + val.ToString());
            }

            return setLowPressureTipPointMsg;
        }

        /// <summary>
        /// Same scaling as WriteLowPressureTipPoint before the exchange. It returns 0 only on the
        /// FF 02 90 acknowledgement and 1 otherwise.
        /// </summary>
        public int WriteLowPressureTipPoint1(float val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setLowPressureTipPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));
            // set status in message low-high len-2,3
            setLowPressureTipPointMsg[6] = tmpInt[0];
            setLowPressureTipPointMsg[7] = tmpInt[1];
            // set checksum in message
            Write(setLowPressureTipPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteLowPressureTipPoint() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {

                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteLowPressureTipPoint() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteLowPressureTipPoint() mLowPressureTipPoint=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Setpoint-not-flow alarm enable request builder, returning the field after the checksum
        /// update.
        /// </summary>
        public byte[] ReadSetpointNotFlowAlarmEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getSetpointNotFlowAlarmEnableMsg.Count();
            // set checksum in message
            getSetpointNotFlowAlarmEnableMsg[msglen - 1] = Checksum(getSetpointNotFlowAlarmEnableMsg, msglen);
            return getSetpointNotFlowAlarmEnableMsg;

        }

        /// <summary>
        /// Sends the request and returns true for a nonzero byte at index 3 of a valid 0x8E reply.
        /// It returns false for a zero value and for every failure.
        /// </summary>
        public bool ReadSetpointNotFlowAlarmEnable1()
        {
            if (m_serialport == null)
            {
                return false;
            }

            int mAlarmEnable = 0;

            // message len includes esc, command, and checksum
            int msglen = getSetpointNotFlowAlarmEnableMsg.Count();
            // set checksum in message
            Write(getSetpointNotFlowAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return false;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                if (ChecksumValid(buf, buf.Length))
                {
                    mAlarmEnable = buf[3];
                }
                else
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadSetpointNotFlowAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadSetpointNotFlowAlarmEnable() mAlarmEnable=" + mAlarmEnable.ToString());
            }

            return (mAlarmEnable != 0);
        }

        /// <summary>
        /// Sets the flag byte at index 6 and the checksum at index 7, logs the value and returns
        /// the shared template.
        /// </summary>
        public byte[] WriteSetpointNotFlowAlarmEnable(bool val)
        {
            // message len includes esc, command, and checksum
            int msglen = setSetpointNotFlowAlarmEnableMsg.Count();

            // set status in message len-2
            setSetpointNotFlowAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            setSetpointNotFlowAlarmEnableMsg[msglen - 1] = Checksum(setSetpointNotFlowAlarmEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteSetpointNotFlowAlarmEnable() mAlarmEnable=" + val.ToString());
            }

            return setSetpointNotFlowAlarmEnableMsg;

        }

        /// <summary>
        /// Sends the flag and returns 0 only when the device answers with the four-byte
        /// acknowledgement. No port, no reply or any other frame gives 1.
        /// </summary>
        public int WriteSetpointNotFlowAlarmEnable1(bool val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setSetpointNotFlowAlarmEnableMsg.Count();

            // set status in message len-2
            setSetpointNotFlowAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            Write(setSetpointNotFlowAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteSetpointNotFlowAlarmEnable() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteSetpointNotFlowAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteSetpointNotFlowAlarmEnable() mAlarmEnable=" + val.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Flow alarm enable request builder. Only the last byte changes.
        /// </summary>
        public byte[] ReadFlowAlarmEnable()
        {
            // message len includes esc, command, and checksum
            int msglen = getFlowAlarmEnableMsg.Count();
            // set checksum in message
            getFlowAlarmEnableMsg[msglen - 1] = Checksum(getFlowAlarmEnableMsg, msglen);
            return getFlowAlarmEnableMsg;

        }

        /// <summary>
        /// Same pattern as ReadSetpointNotFlowAlarmEnable1 on the flow alarm template. A nonzero
        /// byte at index 3 gives true, and any other outcome gives false.
        /// </summary>
        public bool ReadFlowAlarmEnable1()
        {
            if (m_serialport == null)
            {
                return false;
            }

            int mAlarmEnable = 0;

            // message len includes esc, command, and checksum
            int msglen = getFlowAlarmEnableMsg.Count();
            // set checksum in message
            Write(getFlowAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return false;
            }

            if (buf[0] == 0xFF &&
                buf[2] == 0x8E)
            {
                if (ChecksumValid(buf, buf.Length))
                {
                    mAlarmEnable = buf[3];
                }
                else
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.ReadFlowAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadFlowAlarmEnable() mAlarmEnable=" + mAlarmEnable.ToString());
            }

            return (mAlarmEnable != 0);
        }

        /// <summary>
        /// Writes 1 or 0 at index 6 and the checksum at index 7, then returns the template that
        /// WriteFlowAlarmEnable1 also patches.
        /// </summary>
        public byte[] WriteFlowAlarmEnable(bool val)
        {
            // message len includes esc, command, and checksum
            int msglen = setFlowAlarmEnableMsg.Count();

            // set status in message len-2
            setFlowAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            setFlowAlarmEnableMsg[msglen - 1] = Checksum(setFlowAlarmEnableMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteFlowAlarmEnable() mAlarmEnable=" + val.ToString());
            }

            return setFlowAlarmEnableMsg;

        }

        /// <summary>
        /// Performs the flow alarm flag write and checks for the FF 02 90 acknowledgement with a
        /// matching checksum. It returns 0 on success and 1 otherwise.
        /// </summary>
        public int WriteFlowAlarmEnable1(bool val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setFlowAlarmEnableMsg.Count();

            // set status in message len-2
            setFlowAlarmEnableMsg[6] = (val == false) ? (byte)0 : (byte)1;
            // set checksum in message
            Write(setFlowAlarmEnableMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteFlowAlarmEnable() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteFlowAlarmEnable() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteFlowAlarmEnable() mAlarmEnable=" + val.ToString());
            }
            return 0;

        }

        /// <summary>
        /// Flow delta request builder. It refreshes the checksum and hands back the field.
        /// </summary>
        public byte[] ReadFlowDelta()
        {
            // message len includes esc, command, and checksum
            int msglen = getFlowDeltaMsg.Count();
            // set checksum in message
            getFlowDeltaMsg[msglen - 1] = Checksum(getFlowDeltaMsg, msglen);
            return getFlowDeltaMsg;
        }

        /// <summary>
        /// Scales the signed 16-bit value at indices 3 and 4 by 100/24576. For example 12288 gives
        /// 50, 24576 gives 100, and 32767 gives about 133.33. Any failure returns 0.
        /// </summary>
        public float ReadFlowDelta1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            float mFlowDelta = 0;

            // message len includes esc, command, and checksum
            int msglen = getFlowDeltaMsg.Count();
            // set checksum in message
            Write(getFlowDeltaMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    int tmpData = BitConverter.ToInt16(buf, 3);
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mFlowDelta = 100f * tmpData / 24576f;
                    }
                    else
                    {
                        // not valid, return 0
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadFlowDelta() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadFlowDelta() mFlowDelta=" + mFlowDelta.ToString());
            }

            return mFlowDelta;
        }

        public byte[] WriteFlowDelta(float val)
        {
            // message len includes esc, command, and checksum
            int msglen = setFlowDeltaMsg.Count();
            // Inverse scaling, 24576/100, rounded by Convert.ToInt16. For example 50 becomes
            // 12288, while 0.5 becomes 122.88, then 123, which reads back as about 0.5005. Values
            // above about 133.33 or below about -133.33 throw OverflowException.
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(24576f * val / 100f));

            // set status in message low-high len-2,3
            setFlowDeltaMsg[6] = tmpInt[0];
            setFlowDeltaMsg[7] = tmpInt[1];
            // set checksum in message
            setFlowDeltaMsg[msglen - 1] = Checksum(setFlowDeltaMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteFlowDelta() mFlowDelta=" + val.ToString());
            }

            return setFlowDeltaMsg;
        }

        /// <summary>
        /// Runs the same scaling as WriteFlowDelta, so an out-of-range value throws before Write.
        /// Otherwise it returns 0 on the acknowledgement and 1 otherwise.
        /// </summary>
        public int WriteFlowDelta1(float val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setFlowDeltaMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(24576f * val / 100f));

            // set status in message low-high len-2,3
            setFlowDeltaMsg[6] = tmpInt[0];
            setFlowDeltaMsg[7] = tmpInt[1];
            // set checksum in message
            Write(setFlowDeltaMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteFlowDelta() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteFlowDelta() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteFlowDelta() mFlowDelta=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Flow setpoint settling time request builder, returning the field with its checksum set.
        /// </summary>
        public byte[] ReadFlowSetpointSettlingTime()
        {
            // message len includes esc, command, and checksum
            int msglen = getFlowSetpointSettlingTimeMsg.Count();
            // set checksum in message
            getFlowSetpointSettlingTimeMsg[msglen - 1] = Checksum(getFlowSetpointSettlingTimeMsg, msglen);
            return getFlowSetpointSettlingTimeMsg;

        }

        /// <summary>
        /// Returns indices 3 and 4 as a signed 16-bit value widened to int, so FF FF gives -1 and
        /// values from 0x8000 upward come back negative. This differs from the UInt16 settling time
        /// readers. Failures return 0.
        /// </summary>
        public int ReadFlowSetpointSettlingTime1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            int mFlowSetpointSettlingTime = 0;
            // message len includes esc, command, and checksum
            int msglen = getFlowSetpointSettlingTimeMsg.Count();
            // set checksum in message
            Write(getFlowSetpointSettlingTimeMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 byte, low dest in low memory after msg type
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mFlowSetpointSettlingTime = BitConverter.ToInt16(buf, 3);
                    }
                    else
                    {
                        // not valid, return 0 time
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadFlowSetpointSettlingTime() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadFlowSetpointSettlingTime() mFlowSetpointSettlingTime=" + mFlowSetpointSettlingTime.ToString());
            }

            return mFlowSetpointSettlingTime;
        }

        public byte[] WriteFlowSetpointSettlingTime(int val)
        {
            // message len includes esc, command, and checksum
            int msglen = setFlowSetpointSettlingTimeMsg.Count();
            // GetBytes(int) yields four bytes and only the low two are sent, so values above 65535
            // lose their high bits. For example 70000 (0x11170) is sent as 70 11 and reads back as
            // 4464, and -1 is sent as FF FF and reads back as -1.
            byte[] tmpInt = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setFlowSetpointSettlingTimeMsg[6] = tmpInt[0];
            setFlowSetpointSettlingTimeMsg[7] = tmpInt[1];
            // set checksum in message
            setFlowSetpointSettlingTimeMsg[msglen - 1] = Checksum(setFlowSetpointSettlingTimeMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteFlowSetpointSettlingTime() mFlowSetpointSettlingTime=" + val.ToString());
            }

            return setFlowSetpointSettlingTimeMsg;

        }

        /// <summary>
        /// Same truncation to the low 16 bits as WriteFlowSetpointSettlingTime. It returns 0 only
        /// on the FF 02 90 acknowledgement and 1 otherwise.
        /// </summary>
        public int WriteFlowSetpointSettlingTime1(int val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setFlowSetpointSettlingTimeMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes(val);

            // set status in message low-high len-2,3
            setFlowSetpointSettlingTimeMsg[6] = tmpInt[0];
            setFlowSetpointSettlingTimeMsg[7] = tmpInt[1];
            // set checksum in message
            Write(setFlowSetpointSettlingTimeMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteFlowSetpointSettlingTime() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteFlowSetpointSettlingTime() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteFlowSetpointSettlingTime() mFlowSetpointSettlingTime=" + val.ToString());
            }
            return 0;
        }

        /// <summary>
        /// High flow trip point request builder, refreshing only the last byte.
        /// </summary>
        public byte[] ReadHighFlowTripPoint()
        {
            // message len includes esc, command, and checksum
            int msglen = getHighFlowTripPointMsg.Count();
            // set checksum in message
            getHighFlowTripPointMsg[msglen - 1] = Checksum(getHighFlowTripPointMsg, msglen);
            return getHighFlowTripPointMsg;

        }

        /// <summary>
        /// Uses the same 133/32686 scale as the pressure tip point readers. For example a raw 16343
        /// gives 66.5, and short, mistyped or checksum-failed replies give 0.
        /// </summary>
        public float ReadHighFlowTripPoint1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            float mHighFlowTripPoint = 0;

            // message len includes esc, command, and checksum
            int msglen = getHighFlowTripPointMsg.Count();
            // set checksum in message
            Write(getHighFlowTripPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    int tmpData = BitConverter.ToInt16(buf, 3);
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mHighFlowTripPoint = 133f * tmpData / 32686f;
                    }
                    else
                    {
                        // not valid, return 0
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadHighFlowTripPoint() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadHighFlowTripPoint() mHighFlowTripPoint=" + mHighFlowTripPoint.ToString());
            }

            return mHighFlowTripPoint;

        }

        /// <summary>
        /// Scales val by 32686/133 with rounding and places the low two bytes at indices 6 and 7.
        /// Values beyond about ±133.33 throw OverflowException from Convert.ToInt16.
        /// </summary>
        public byte[] WriteHighFlowTripPoint(float val)
        {
            // message len includes esc, command, and checksum
            int msglen = setHighFlowTripPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));

            // set status in message low-high len-2,3
            setHighFlowTripPointMsg[6] = tmpInt[0];
            setHighFlowTripPointMsg[7] = tmpInt[1];
            // set checksum in message
            setHighFlowTripPointMsg[msglen - 1] = Checksum(setHighFlowTripPointMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteHighFlowTripPoint() mHighFlowTripPoint=" + val.ToString());
            }

            return setHighFlowTripPointMsg;

        }

        /// <summary>
        /// Applies the same scaling before Write, so overflow throws without sending anything.
        /// Otherwise it returns 0 for a valid acknowledgement and 1 otherwise.
        /// </summary>
        public int WriteHighFlowTripPoint1(float val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setHighFlowTripPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));

            // set status in message low-high bytes at 6 and 7, len-2,3
            setHighFlowTripPointMsg[6] = tmpInt[0];
            setHighFlowTripPointMsg[7] = tmpInt[1];
            // set checksum in message
            Write(setHighFlowTripPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteHighFlowTripPoint() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteHighFlowTripPoint() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteHighFlowTripPoint() mHighFlowTripPoint=" + val.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Low flow trip point request builder. It sets the checksum and returns the field unsent.
        /// </summary>
        public byte[] ReadLowFlowTripPoint()
        {
            // message len includes esc, command, and checksum
            int msglen = getLowFlowTripPointMsg.Count();
            // set checksum in message
            getLowFlowTripPointMsg[msglen - 1] = Checksum(getLowFlowTripPointMsg, msglen);
            return getLowFlowTripPointMsg;
        }

        /// <summary>
        /// Scales the raw signed value by 133/32686, the same as ReadHighFlowTripPoint1, and
        /// returns 0 when the exchange or any check fails.
        /// </summary>
        public float ReadLowFlowTripPoint1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            float mLowFlowTripPoint = 0;

            // message len includes esc, command, and checksum
            int msglen = getLowFlowTripPointMsg.Count();
            // set checksum in message
            Write(getLowFlowTripPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    int tmpData = BitConverter.ToInt16(buf, 3);
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mLowFlowTripPoint = 133f * tmpData / 32686f;
                    }
                    else
                    {
                        // not valid, return 0
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadLowFlowTripPoint() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadLowFlowTripPoint() mLowFlowTripPoint=" + mLowFlowTripPoint.ToString());
            }

            return mLowFlowTripPoint;
        }

        /// <summary>
        /// Rounds 32686 * val / 133 to a 16-bit value and stores its low two bytes, so 133 becomes
        /// 32686. Values beyond about ±133.33 throw OverflowException.
        /// </summary>
        public byte[] WriteLowFlowTripPoint(float val)
        {
            // message len includes esc, command, and checksum
            int msglen = setLowFlowTripPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));

            // set status in message low-high len-2,3
            setLowFlowTripPointMsg[6] = tmpInt[0];
            setLowFlowTripPointMsg[7] = tmpInt[1];
            // set checksum in message
            setLowFlowTripPointMsg[msglen - 1] = Checksum(setLowFlowTripPointMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmSettlingTime() mLowFlowTripPoint=" + val.ToString());
            }
            return setLowFlowTripPointMsg;
        }

        /// <summary>
        /// Sends the scaled low flow trip point and returns 0 only for the FF 02 90 acknowledgement
        /// with a good checksum. It returns 1 for every other outcome.
        /// </summary>
        public int WriteLowFlowTripPoint1(float val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setLowFlowTripPointMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes((int)Convert.ToInt16(32686f * val / 133f));

            // set status in message low-high len-2,3
            setLowFlowTripPointMsg[6] = tmpInt[0];
            setLowFlowTripPointMsg[7] = tmpInt[1];
            // set checksum in message
            Write(setLowFlowTripPointMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteAlarmSettlingTime() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteAlarmSettlingTime() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteAlarmSettlingTime() mLowFlowTripPoint=" + val.ToString());
            }
            return 0;
        }

        /// <summary>
        /// High-low settling time request builder, returning the template after the checksum
        /// update.
        /// </summary>
        public byte[] ReadHighLowSettlingTime()
        {
            // message len includes esc, command, and checksum
            int msglen = getHighLowSettlingTimeMsg.Count();
            // set checksum in message
            getHighLowSettlingTimeMsg[msglen - 1] = Checksum(getHighLowSettlingTimeMsg, msglen);
            return getHighLowSettlingTimeMsg;
        }

        /// <summary>
        /// Reads indices 3 and 4 as Int16 and casts to UInt16 keeping the bits, so FF FF gives
        /// 65535. It needs a reply longer than 5 bytes, and any failure yields 0.
        /// </summary>
        public UInt16 ReadHighLowSettlingTime1()
        {
            if (m_serialport == null)
            {
                return 0;
            }

            UInt16 mHighLowSettlingTime = 0;

            // message len includes esc, command, and checksum
            int msglen = getHighLowSettlingTimeMsg.Count();
            // set checksum in message
            Write(getHighLowSettlingTimeMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                return 0;
            }

            if (buf.Length > 5)
            {
                if (buf[0] == 0xFF &&
                    buf[2] == 0x8E)
                {
                    // use 2 bytes after msg type
                    if (ChecksumValid(buf, buf.Length))
                    {
                        mHighLowSettlingTime = (UInt16)BitConverter.ToInt16(buf, 3);
                    }
                    else
                    {
                        // not valid, return 0 time
                        if (Logging.IfLogging())
                        {
                            Logging.Error("IFC65XXComms.ReadHighLowSettlingTime() failed: ");
                            Logging.WriteBuf(buf, 0);
                        }
                    }
                }
            }
            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.ReadHighLowSettlingTime() mHighLowSettlingTime=" + mHighLowSettlingTime.ToString());
            }

            return mHighLowSettlingTime;
        }

        /// <summary>
        /// Only the low two of val's four bytes are sent, so 70000 is sent as 70 11 and reads back
        /// through ReadHighLowSettlingTime1 as 4464. The value -1 is sent as FF FF and reads back
        /// as 65535.
        /// </summary>
        public byte[] WriteHighLowSettlingTime(int val)
        {
            // message len includes esc, command, and checksum
            int msglen = setHighLowSettlingTimeMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes(val);
            // set status in message low-high len-2,3
            setHighLowSettlingTimeMsg[6] = tmpInt[0];
            setHighLowSettlingTimeMsg[7] = tmpInt[1];
            // set checksum in message
            setHighLowSettlingTimeMsg[msglen - 1] = Checksum(setHighLowSettlingTimeMsg, msglen);

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteHighLowSettlingTime() mHighLowSettlingTime=" + val.ToString());
            }

            return setHighLowSettlingTimeMsg;
        }

        /// <summary>
        /// Same 16-bit truncation as WriteHighLowSettlingTime before the exchange. It returns 0 for
        /// the FF 02 90 acknowledgement and 1 when the port is missing, no reply arrives or any
        /// other frame comes back.
        /// </summary>
        public int WriteHighLowSettlingTime1(int val)
        {
            if (m_serialport == null)
            {
                return 1;
            }

            // message len includes esc, command, and checksum
            int msglen = setHighLowSettlingTimeMsg.Count();
            byte[] tmpInt = BitConverter.GetBytes(val);
            // set status in message low-high len-2,3
            setHighLowSettlingTimeMsg[6] = tmpInt[0];
            setHighLowSettlingTimeMsg[7] = tmpInt[1];

            // set checksum in message
            Write(setHighLowSettlingTimeMsg, msglen);

            if (mMessageTimeoutMs != 0)
            {
                System.Threading.Thread.Sleep(mMessageTimeoutMs);
            }
            byte[] buf = Read();
            if (buf == null)
            {
                if (Logging.IfLogging())
                {
                    Logging.Info("IFC65XXComms.WriteHighLowSettlingTime() buf == null");
                }
                return 1;
            }

            if (buf[0] == 0xFF &&
                buf[1] == 2 &&
                buf[2] == 0x90)
            {
                if (!ChecksumValid(buf, buf.Length))
                {
                    if (Logging.IfLogging())
                    {
                        Logging.Error("IFC65XXComms.WriteHighLowSettlingTime() failed: ");
                        Logging.WriteBuf(buf, 0);
                    }
                    // not valid
                    return 1;
                }
            }
            else
            {
                return 1;
            }

            if (Logging.IfLogging())
            {
                Logging.Info("IFC65XXComms.WriteHighLowSettlingTime() mHighLowSettlingTime=" + val.ToString());
            }

            return 0;
        }
    }
}
