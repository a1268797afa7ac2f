/*
 * Holds one timestamped sample of flow, two pressures, valve position, setpoint, a rezero flag and
 * an alarm LED value. The time-only constructor leaves every reading as NaN and both integer
 * fields at zero, so a point can mark a time with no readings. The full constructor takes every
 * value, and the point is read-only afterwards through getters.
 */
namespace TechTool.Model
{
    public class PlotPoint
    {
        private long mTime;
        private float mFlow;
        private float mPressure;
        private float mPressure2;
        private float mValvePos;
        private float mSetpoint;
        private int mRezeroActive;
        private int mAlarmLEDs;

        /// <summary>
        /// NaN is used instead of 0 so a point with no readings can't be mistaken for a real zero
        /// reading.
        /// </summary>
        public PlotPoint(long time)
        {
            mTime = time;
            mFlow = float.NaN;
            mPressure = float.NaN;
            mPressure2 = float.NaN;
            mValvePos = float.NaN;
            mSetpoint = float.NaN;
            mRezeroActive = 0;
            mAlarmLEDs = 0;
        }

        public PlotPoint(long time, float flow, float pressure, float pressure2, float valve_pos, float setpoint, bool rezeroActive, int alarmLEDs)
        {
            mTime = time;
            mFlow = flow;
            mPressure = pressure;
            mPressure2 = pressure2;
            mValvePos = valve_pos;
            mSetpoint = setpoint;
            // The flag is stored as 1 or 0, so RezeroActive returns an int.
            mRezeroActive = rezeroActive ? 1 : 0;
            mAlarmLEDs = alarmLEDs;
        }

        public float Flow
        {
            get { return mFlow; }
        }

        public float Pressure
        {
            get { return mPressure; }
        }

        public float Pressure2
        {
            get { return mPressure2; }
        }

        public float ValvePosition
        {
            get { return mValvePos; }
        }

        public float Setpoint
        {
            get { return mSetpoint; }
        }

        public long Time
        {
            get { return mTime; }
        }

        public int RezeroActive
        {
            get { return mRezeroActive; }
        }

        public int AlarmLEDs
        {
            get { return mAlarmLEDs; }
        }
    }
}
