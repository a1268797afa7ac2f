/*
 * Checks that RealtimeRecorder writes plot points to a CSV file: a header row, then rows at the
 * sampling period, until Add returns true once the recording duration has elapsed. Each test
 * starts the recorder at mStart, feeds points a whole number of seconds later and reads the file
 * back. xUnit builds a new instance for each test, so each test gets its own temporary file, which
 * Dispose deletes.
 */
using System;
using System.Globalization;
using System.IO;
using TechTool.Model;
using Xunit;

namespace TechTool.Tests
{
    public class RealtimeRecorderTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID name keeps tests from sharing a file.
        /// </summary>
        private readonly string mFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
        private readonly long mStart = new DateTime(2026, 12, 14, 10, 0, 0).Ticks;

        public void Dispose()
        {
            File.Delete(mFile);
        }

        private PlotPoint PointAt(int second)
        {
            // Every point carries the same readings, so only its time varies.
            return new PlotPoint(mStart + TimeSpan.FromSeconds(second).Ticks, 50f, 40f, 20f, 50f, 50f, false, 0);
        }

        [Fact]
        public void Recording_WritesARowEachPeriod_AndStopsAtTheDuration()
        {
            RealtimeRecorder recorder = new RealtimeRecorder();
            recorder.Start(mFile, mStart);
            for (int second = 1; second < 10; second++)
            {
                Assert.False(recorder.Add(PointAt(second), 2, 10, false));
            }
            // Ten one-second points at a 2-second period give five rows after the header, and the
            // point that reaches the 10-second duration makes Add return true.
            Assert.True(recorder.Add(PointAt(10), 2, 10, false));

            string[] lines = File.ReadAllLines(mFile);
            Assert.Equal("Time,Flow,Pressure 1,Pressure 2,Valve position,Setpoint,Rezero active,Alarm LEDs", lines[0]);
            Assert.Equal(6, lines.Length);
            Assert.Equal(10, recorder.CurrentIndex);
            Assert.Equal(5, recorder.RecordingIndex);
            Assert.Equal(10.0, recorder.RecordingTime);

            // Starting again on the same path replaces the file. The 20 new rows plus the header
            // give 21 lines rather than being added to the earlier six.
            recorder.Start(mFile, mStart);
            for (int second = 1; second <= 20; second++)
            {
                // With the last argument true, Add keeps returning false past the 10-second
                // duration and writes a row for each 1-second period.
                Assert.False(recorder.Add(PointAt(second), 1, 10, true));
            }
            Assert.Equal(21, File.ReadAllLines(mFile).Length);
        }

        [Fact]
        public void Row_UsesInvariantNumbers_AndKeepsNaNOfAMissedRound()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // A comma decimal separator would turn 12.5 into 12,5 if rows followed the current
            // culture; the rows must still use dots.
            CultureInfo.CurrentCulture = comma;
            try
            {
                RealtimeRecorder recorder = new RealtimeRecorder();
                recorder.Start(mFile, mStart);
                recorder.Add(new PlotPoint(mStart + TimeSpan.TicksPerSecond, 12.5f, 40.25f, 20f, 49.5f, 50f, true, 32), 1, 10, true);
                // A point built from its time alone writes NaN for each reading and 0 for the flag
                // and the LED value.
                recorder.Add(new PlotPoint(mStart + 2 * TimeSpan.TicksPerSecond), 1, 10, true);
            }
            finally
            {
                // Restoring the culture keeps the comma separator from leaking into other tests.
                CultureInfo.CurrentCulture = culture;
            }

            string[] lines = File.ReadAllLines(mFile);
            Assert.Equal("2026-12-14 10:00:01,12.5,40.25,20,49.5,50,1,32", lines[1]);
            Assert.Equal("2026-12-14 10:00:02,NaN,NaN,NaN,NaN,NaN,0,0", lines[2]);
        }
    }
}
