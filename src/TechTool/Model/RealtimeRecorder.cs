using System;
using System.Globalization;
using System.IO;

namespace TechTool.Model
{
    /// <summary>
    /// Writes a real-time recording to a CSV file: the header when it starts, then one row for
    /// every period-th plot point, until the duration is reached. The main window feeds it the
    /// points it drains from the Presenter, with the Presenter's settings.
    /// </summary>
    public class RealtimeRecorder
    {
        private string mFilename;
        private long mStartTime;

        public int CurrentIndex { get; private set; }
        public int RecordingIndex { get; private set; }
        public double RecordingTime { get; private set; }

        /// <summary>
        /// Creates or overwrites the file with the header line; startTime is in DateTime ticks.
        /// </summary>
        public void Start(string filename, long startTime)
        {
            mFilename = filename;
            mStartTime = startTime;
            CurrentIndex = 0;
            RecordingIndex = 0;
            RecordingTime = 0.0;
            File.WriteAllText(mFilename, "Time,Flow,Pressure 1,Pressure 2,Valve position,Setpoint,Rezero active,Alarm LEDs" + Environment.NewLine);
        }

        /// <summary>
        /// Counts one point, appends its row when the period has come round, and returns true
        /// once a limited recording has reached its duration.
        /// </summary>
        public bool Add(PlotPoint point, int period, int duration, bool indefinitely)
        {
            CurrentIndex++;
            if (CurrentIndex % period == 0)
            {
                File.AppendAllText(mFilename, FormatRow(point) + Environment.NewLine);
                RecordingIndex++;
            }

            RecordingTime = TimeSpan.FromTicks(point.Time - mStartTime).TotalSeconds;
            return !indefinitely && RecordingTime >= duration;
        }

        private static string FormatRow(PlotPoint point)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            return string.Join(",",
                new DateTime(point.Time).ToString("yyyy-MM-dd HH:mm:ss", invariant),
                point.Flow.ToString(invariant),
                point.Pressure.ToString(invariant),
                point.Pressure2.ToString(invariant),
                point.ValvePosition.ToString(invariant),
                point.Setpoint.ToString(invariant),
                point.RezeroActive.ToString(invariant),
                point.AlarmLEDs.ToString(invariant));
        }
    }
}
