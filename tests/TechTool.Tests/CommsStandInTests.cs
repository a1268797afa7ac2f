using System;
using Xunit;

namespace TechTool.Tests
{
    /// <summary>
    /// IFC65XXComms against the flow controller stand-in, over a pty pair.
    /// </summary>
    public class CommsStandInTests : IClassFixture<StandInFixture>, IDisposable
    {
        private readonly IFC65XXComms mComms;

        public CommsStandInTests(StandInFixture fixture)
        {
            mComms = fixture.Pty.OpenTool();
        }

        public void Dispose()
        {
            mComms.Close();
        }

        [Fact]
        public void FindAndConnectProbe_ReadsTheSerialNumber_ThenCloses()
        {
            Assert.True(mComms.IsOpen());
            Assert.Equal("FC12345", mComms.ReadSerialNumber1());

            // Dispose calls Close again afterwards, so a second Close on a closed port has to be
            // harmless.
            mComms.Close();
            Assert.False(mComms.IsOpen());
        }

        [Fact]
        public void BuilderFrames_AsThePresenterQueuesThem_AreAnsweredThroughRead()
        {
            byte[] request = mComms.ReadFlow();
            Assert.Equal(0x46, request[request.Length - 1]);
            mComms.Write(request, request.Length);
            byte[] reply = mComms.Read();
            Assert.Equal(new byte[] { 0xFF, 0x04, 0x8E }, reply[..3]);
            // The payload is read as a 16-bit integer starting just after the three-byte header.
            Assert.Equal(12165, BitConverter.ToInt16(reply, 3));

            request = mComms.WriteHighLowSettlingTime(4321);
            mComms.Write(request, request.Length);
            Assert.Equal(new byte[] { 0xFF, 0x02, 0x90, 0x90 }, mComms.Read());
            Assert.Equal(4321, mComms.ReadHighLowSettlingTime1());
        }

        [Fact]
        public void AlarmSettings_WrittenToTheDevice_ReadBackToTheirScale()
        {
            Assert.Equal(0, mComms.WriteFlowAlarmEnable1(true));
            Assert.True(mComms.ReadFlowAlarmEnable1());
            Assert.Equal(0, mComms.WriteFlowAlarmEnable1(false));
            Assert.False(mComms.ReadFlowAlarmEnable1());

            Assert.Equal(0, mComms.WriteAlarmRelayEnable1(0x0205));
            Assert.Equal(0x0205, mComms.ReadAlarmRelayEnable1());

            Assert.Equal(0, mComms.WriteFlowSetpointSettlingTime1(1500));
            Assert.Equal(1500, mComms.ReadFlowSetpointSettlingTime1());
            Assert.Equal(0, mComms.WriteAlarmSettlingTime1(2500));
            Assert.Equal(2500, mComms.ReadAlarmSettlingTime1());

            // 133 per 32686 counts, and 100 per 24576: half a count either way.
            Assert.Equal(0, mComms.WriteHighPressureTipPoint1(66.51f));
            // Each tolerance is about 0.002, so the float must survive conversion to device counts
            // and back to within one rounding step.
            Assert.Equal(66.51f, mComms.ReadHighPressureTipPoint1(), 133f / 32686f / 2);
            Assert.Equal(0, mComms.WriteFlowDelta1(12.34f));
            Assert.Equal(12.34f, mComms.ReadFlowDelta1(), 100f / 24576f / 2);
        }

        [Fact]
        public void ReadPressureAlarmEnable1_DecodesTheReplyToTheQueuedFrame()
        {
            // Read drains the write's reply first, so the read frame's reply is the next thing on
            // the line when ReadPressureAlarmEnable1 runs.
            byte[] write = mComms.WritePressureFaultsEnable(5);
            mComms.Write(write, write.Length);
            Assert.NotNull(mComms.Read());

            byte[] read = mComms.ReadPressureFaultsEnable();
            mComms.Write(read, read.Length);
            // The call returns 5, the value written above.
            Assert.Equal(5, mComms.ReadPressureAlarmEnable1());
        }
    }
}
