/*
 * Drives IFC65XXComms against replies the test writes itself to the device end of a
 * pseudo-terminal pair. It checks that stray leading bytes are skipped, and that bad checksums,
 * wrong acknowledgements, oversized lengths, cut-short replies and an unopened port each give the
 * method's failure value rather than an exception. Each reply is written before the call, so it
 * waits in the port buffer for the method to read.
 */
using System;
using System.IO.Ports;
using Xunit;

namespace TechTool.Tests
{
    /// <summary>
    /// IFC65XXComms fed bad replies by the test itself on the device end of a pty pair.
    /// </summary>
    public class CommsErrorTests : IDisposable
    {
        /// <summary>
        /// This is a well-formed serial-number reply whose last byte is its checksum, and tests
        /// clone it before altering it.
        /// </summary>
        private static readonly byte[] SerialReply = { 0xFF, 0x06, 0x8E, 0x03, 0x41, 0x42, 0x43, 0x57 };

        private readonly PtyPair mPty = new PtyPair();
        private readonly SerialPort mDevice;
        private readonly IFC65XXComms mComms;

        /// <summary>
        /// xUnit builds a fresh instance for every test, so each test gets its own pty pair with no
        /// leftover bytes.
        /// </summary>
        public CommsErrorTests()
        {
            mDevice = mPty.OpenDeviceEnd();
            mComms = mPty.OpenTool();
        }

        public void Dispose()
        {
            mComms.Close();
            mDevice.Close();
            mPty.Dispose();
        }

        private void Reply(params byte[] bytes)
        {
            mDevice.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void BytesBeforeTheStartMarker_AreSkipped()
        {
            Reply(0x00, 0x7F, 0x12);
            Reply(SerialReply);
            Assert.Equal("ABC", mComms.ReadSerialNumber1());
        }

        [Fact]
        public void BadChecksum_GivesEachMethodsFailureValue()
        {
            byte[] bad = (byte[])SerialReply.Clone();
            // Raising the last byte by one breaks only the checksum.
            bad[bad.Length - 1]++;
            Reply(bad);
            Assert.Null(mComms.ReadSerialNumber1());

            Reply(0xFF, 0x03, 0x8E, 0x01, 0x00);
            Assert.False(mComms.ReadAlarmEnable1());

            Reply(0xFF, 0x04, 0x8E, 0x05, 0x02, 0x00);
            Assert.Equal(0, mComms.ReadAlarmRelayEnable1());

            // Write methods report failure as 1, while reads report it as null, false or 0,
            // depending on their return type.
            Reply(0xFF, 0x02, 0x90, 0x00);
            Assert.Equal(1, mComms.WriteAlarmEnable1(true));
        }

        [Fact]
        public void WriteAnsweredWithOtherThanTheAck_Fails()
        {
            // The device answers with a read-style reply instead of the write acknowledgement, and
            // that alone makes the write fail.
            Reply(0xFF, 0x03, 0x8E, 0x01, 0x8F);
            Assert.Equal(1, mComms.WriteAlarmEnable1(true));
        }

        [Fact]
        public void LengthOver40_GivesNull()
        {
            Reply(0xFF, 41);
            Assert.Null(mComms.ReadSerialNumber1());
        }

        [Fact]
        public void ReplyCutShort_TimesOutToNull()
        {
            // Only the first five bytes arrive, so the read waits out its timeout and returns
            // null.
            Reply(SerialReply[..5]);
            Assert.Null(mComms.ReadSerialNumber1());
        }

        [Fact]
        public void CommsNeverOpened_ReturnTheirFailureValues()
        {
            IFC65XXComms comms = new IFC65XXComms(mPty.ToolEnd + "_missing", 19200, Parity.None, 8, StopBits.One);
            Assert.False(comms.Open());
            Assert.False(comms.IsOpen());
            Assert.Null(comms.Read());
            // Write on a port that never opened must return without throwing.
            comms.Write(comms.ReadFlow(), 7);
            Assert.Null(comms.ReadSerialNumber1());
            Assert.False(comms.ReadAlarmEnable1());
            Assert.Equal(0, comms.ReadHighPressureTipPoint1());
            Assert.Equal(1, comms.WriteAlarmEnable1(true));
        }
    }
}
