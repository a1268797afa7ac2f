/*
 * Checks AlarmTabData's dirty tracking and bit packing. Properties are set directly, Update()
 * takes the snapshot that AlarmTabDirty compares against, and the packed masks
 * PressureFaultsEnable and AlarmRelayEnable are checked against their named bool flags both ways.
 */
using TechTool.Model;
using Xunit;

namespace TechTool.Tests
{
    public class AlarmTabDataTests
    {
        [Fact]
        public void DirtyFlag_FollowsEditsAgainstTheLastUpdate()
        {
            // Until the first Update(), even a value set to its default counts as a change.
            AlarmTabData data = new AlarmTabData();
            data.PressureAllSettlingTime = 0;
            Assert.True(data.AlarmTabDirty);

            data.Update();
            Assert.False(data.AlarmTabDirty);

            data.AlarmEnable = true;
            Assert.True(data.AlarmTabDirty);
            // Putting the value back clears the flag, so dirtiness is a comparison with the
            // snapshot, not a latch that any write sets.
            data.AlarmEnable = false;
            Assert.False(data.AlarmTabDirty);

            data.AlarmRelayEnable_FlowLow = true;
            Assert.True(data.AlarmTabDirty);
            data.Update();
            Assert.False(data.AlarmTabDirty);

            // Float trip points take part in the comparison as well as the bools.
            data.HighPressureTipPoint = 50.0f;
            Assert.True(data.AlarmTabDirty);
        }

        [Fact]
        public void TripPoint_CountsAsChangedOnlyPastTheSecondDecimal()
        {
            AlarmTabData data = new AlarmTabData();
            data.LowFlowTripPoint = 10.0f;
            data.Update();

            // Setting LowFlowTripPoint_cmp changes the value compared with the snapshot of 10.0. A
            // value of 10.004 is under a hundredth away and reads clean, while 10.02 reads dirty.
            data.LowFlowTripPoint_cmp = 10.004f;
            Assert.False(data.AlarmTabDirty);

            data.LowFlowTripPoint_cmp = 10.02f;
            Assert.True(data.AlarmTabDirty);
        }

        [Fact]
        public void PressureFaultsEnable_MapsBitsZeroToTwo()
        {
            AlarmTabData data = new AlarmTabData();
            // 0xFD has bits 0 and 2 set and bit 1 clear, so only the zero and over flags read
            // true. The mask reads back as 5 because the higher bits are dropped.
            data.PressureFaultsEnable = 0xFD;
            Assert.True(data.PressureAlarmEnable_ZeroPressure);
            Assert.False(data.PressureAlarmEnable_UnderPressure);
            Assert.True(data.PressureAlarmEnable_OverPressure);
            Assert.Equal(5, data.PressureFaultsEnable);

            // Setting one flag sets only its bit, so 5 with bit 1 added gives 7.
            data.PressureAlarmEnable_UnderPressure = true;
            Assert.Equal(7, data.PressureFaultsEnable);
        }

        [Fact]
        public void AlarmRelayEnable_MapsItsNamedBits()
        {
            AlarmTabData data = new AlarmTabData();
            data.AlarmRelayEnable = 0xFFFF;
            Assert.True(data.AlarmRelayEnable_ZeroingFault);
            Assert.True(data.AlarmRelayEnable_FlowLow);
            // Bit 1 and bits 10 to 15 have no name and are not taken.
            Assert.Equal(0x03FD, data.AlarmRelayEnable);

            data.AlarmRelayEnable = 0;
            data.AlarmRelayEnable_ZeroingFault = true;
            data.AlarmRelayEnable_FlowLow = true;
            // With only these two flags set the mask is 513 (0x201), so between them the two flags
            // hold bits 0 and 9.
            Assert.Equal(513, data.AlarmRelayEnable);
        }
    }
}
