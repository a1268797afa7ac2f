/*
 * Runs the tool's window over one Presenter, which is set as the DataContext for the XAML
 * bindings. Presenter messages sent through the Mediator can arrive on worker threads, so each
 * callback is moved onto the window's thread before it touches lists or controls. A half-second
 * DispatcherTimer drains the Presenter's plot points into a bounded list for the canvas chart and
 * into a RealtimeRecorder. The recorder's counters and time are copied back into the Presenter
 * after every point. Alarm boxes pass parsed numbers to the Presenter, and closing is handed to
 * the Presenter rather than done here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using CustomControls2;
using TechTool.Helpers;
using TechTool.Model;
using TechTool.ViewModel;

namespace TechTool.View
{
    /// <summary>
    /// The tool's window. It binds to a Presenter, drains the Presenter's plot points into the
    /// chart and the CSV recording, and answers the Presenter's Mediator messages.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly Presenter mPresenter;
        /// <summary>
        /// Oldest first; PlotTimer_Tick drops the oldest point whenever an add takes the count
        /// above MaxPlotPoints.
        /// </summary>
        private readonly List<PlotPoint> mPlotPoints = new List<PlotPoint>();
        /// <summary>
        /// Its file is opened by StartRecording on the WriteCSVHeader message and fed by
        /// RecordPoint; both run only on the window's thread.
        /// </summary>
        private readonly RealtimeRecorder mRecorder = new RealtimeRecorder();
        /// <summary>
        /// A DispatcherTimer ticks on the window's dispatcher thread, so PlotTimer_Tick can change
        /// the list and the canvas without marshalling.
        /// </summary>
        private readonly DispatcherTimer mPlotTimer;

        /// <summary>
        /// Share of MaxPlotPoints the chart shows; the mouse wheel zooms in and out.
        /// </summary>
        private double mZoom = 1.0;

        public MainWindow()
        {
            Logging.SetLogging(true);
            Logging.SetupTracers(false, true);
            Logging.CleanLogFolder();

            mPresenter = new Presenter();
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against this Presenter.
            DataContext = mPresenter;

            Width = MainWindowInfo.DesiredWidth;
            Height = MainWindowInfo.DesiredHeight;

            // The Presenter notifies from worker threads too.
            Mediator.Register("ClearPlotGraph", args => OnUiThread(() => { mPlotPoints.Clear(); DrawChart(); }));
            Mediator.Register("Graph_ResetZoom", args => OnUiThread(() => { mZoom = 1.0; DrawChart(); }));
            Mediator.Register("ClearDroodownList", args => OnUiThread(() => mPresenter.DropDownComlist = null));
            Mediator.Register("RescanForUnits", args => OnUiThread(() => mPresenter.FindUnits(false)));
            // StartRecording reads CSVRecordingFilename when the queued call runs, so the
            // Presenter must have its filename set before it sends this message.
            Mediator.Register("WriteCSVHeader", args => OnUiThread(StartRecording));

            mPlotTimer = new DispatcherTimer();
            mPlotTimer.Interval = TimeSpan.FromMilliseconds(500);
            mPlotTimer.Tick += PlotTimer_Tick;
            mPlotTimer.Start();

            Loaded += (sender, e) => mPresenter.FindUnits(false);
        }

        /// <summary>
        /// On the window's thread the action runs at once, before the caller continues; from any
        /// other thread it is queued with BeginInvoke and the caller goes on without waiting.
        /// </summary>
        private void OnUiThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
        }

        #region Plotting and recording

        /// <summary>
        /// Drains the Presenter's queue whether or not plotting is on, since it holds only 50
        /// points; each point goes to the chart while plotting and to the recording while
        /// recording.
        /// </summary>
        private void PlotTimer_Tick(object sender, EventArgs e)
        {
            PlotPoint point;
            // Dequeue returning null means the queue is empty and ends the drain.
            while ((point = mPresenter.PlotPoints.Dequeue()) != null)
            {
                if (mPresenter.Plotting)
                {
                    mPlotPoints.Add(point);
                    if (mPlotPoints.Count > mPresenter.MaxPlotPoints)
                    {
                        mPlotPoints.RemoveAt(0);
                    }
                }

                // Checked for each point apart from Plotting, so a recording goes on while the
                // chart is paused.
                if (mPresenter.RecordingToCSV)
                {
                    RecordPoint(point);
                }
            }

            // Redrawn on every tick even with no new points, so a change to the enabled series or
            // the canvas size shows within half a second.
            DrawChart();
        }

        private void StartRecording()
        {
            // Time counts from when the header is written, not from the first point's timestamp.
            mRecorder.Start(mPresenter.CSVRecordingFilename, DateTime.Now.Ticks);
            mPresenter.RecordingTime = mRecorder.RecordingTime;
        }

        private void RecordPoint(PlotPoint point)
        {
            // Period, duration and the indefinite flag are read again for each point, so a change
            // made mid-recording applies from the next point.
            bool done = mRecorder.Add(point, mPresenter.RealtimeRecordPeriod, mPresenter.RealtimeRecordDuration, mPresenter.RecordRealtimeIndefinitely);
            mPresenter.RecordingToCSV_currentIndex = mRecorder.CurrentIndex;
            mPresenter.RecordingToCSV_recordingIndex = mRecorder.RecordingIndex;
            mPresenter.RecordingTime = mRecorder.RecordingTime;
            if (done)
            {
                // The same path as the Stop Recording button.
                mPresenter.OnRecordRealtimeCommand();
            }
        }

        /// <summary>
        /// Draws each enabled series over the last points of the zoom, on one scale fitted to the
        /// shown values; a NaN value (a missed round) breaks the line.
        /// </summary>
        private void DrawChart()
        {
            PlotCanvas.Children.Clear();
            MaxLabel.Text = "";
            MinLabel.Text = "";

            // Each tuple holds whether the series is enabled, how to read its value from a point,
            // and its colour.
            var series = new[]
            {
                Tuple.Create(mPresenter.PlotFlowEnabled, (Func<PlotPoint, float>)(p => p.Flow), Brushes.Blue),
                Tuple.Create(mPresenter.PlotPressureEnabled, (Func<PlotPoint, float>)(p => p.Pressure), Brushes.Red),
                Tuple.Create(mPresenter.PlotPressure2Enabled, (Func<PlotPoint, float>)(p => p.Pressure2), Brushes.DarkOrange),
                Tuple.Create(mPresenter.PlotValvePositionEnabled, (Func<PlotPoint, float>)(p => p.ValvePosition), Brushes.Green),
                Tuple.Create(mPresenter.PlotSetpointEnabled, (Func<PlotPoint, float>)(p => p.Setpoint), Brushes.Black),
            };

            // Number of x slots, never fewer than 10: MaxPlotPoints 500 at zoom 0.1 gives 50. With
            // fewer points than slots, the lines start at the left edge and stop short of the
            // right.
            int shown = Math.Max(10, (int)(mPresenter.MaxPlotPoints * mZoom));
            // The oldest point shown, so the newest points are always on screen.
            int first = Math.Max(0, mPlotPoints.Count - shown);

            // Start values that any real value replaces; min ends above max only when no enabled
            // series has a non-NaN value in view, and then nothing is drawn.
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (var s in series)
            {
                for (int i = first; s.Item1 && i < mPlotPoints.Count; i++)
                {
                    float value = s.Item2(mPlotPoints[i]);
                    if (!float.IsNaN(value))
                    {
                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                    }
                }
            }
            if (min > max)
            {
                return;
            }
            // A flat or near-flat range is widened around its values, which also keeps yScale
            // finite: all values 5.0 give min 4.5 and max 5.5.
            if (max - min < 1.0)
            {
                max += 0.5;
                min -= 0.5;
            }

            double height = PlotCanvas.ActualHeight;
            // shown - 1 gaps across the width; shown is at least 10, so this never divides by
            // zero.
            double xStep = PlotCanvas.ActualWidth / (shown - 1);
            double yScale = height / (max - min);
            foreach (var s in series)
            {
                Polyline line = null;
                for (int i = first; s.Item1 && i < mPlotPoints.Count; i++)
                {
                    float value = s.Item2(mPlotPoints[i]);
                    if (float.IsNaN(value))
                    {
                        // Forgetting the line makes the next valid value start a new Polyline,
                        // which leaves a gap.
                        line = null;
                        continue;
                    }
                    if (line == null)
                    {
                        line = new Polyline();
                        line.Stroke = s.Item3;
                        line.StrokeThickness = 1.5;
                        PlotCanvas.Children.Add(line);
                    }
                    // Canvas y grows downward, so the value is flipped: min sits at the bottom
                    // edge and max at the top.
                    line.Points.Add(new Point((i - first) * xStep, height - (value - min) * yScale));
                }
            }

            MaxLabel.Text = max.ToString("0.0");
            MinLabel.Text = min.ToString("0.0");
        }

        private void Chart_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta zooms in to 1/1.25 as many points, down to 2% of MaxPlotPoints; a
            // negative one zooms out, up to all of them. From 1.0, one notch in gives 0.8, so 400
            // of 500 points are shown.
            mZoom = e.Delta > 0 ? Math.Max(mZoom / 1.25, 0.02) : Math.Min(mZoom * 1.25, 1.0);
            DrawChart();
        }

        #endregion

        #region Alarm values

        /// <summary>
        /// One handler serves the alarm boxes and tells them apart by Name; text that does not
        /// parse as a float, such as a lone "-", sends nothing.
        /// </summary>
        private void AlarmValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            FloatUpDownTextBox box = (FloatUpDownTextBox)sender;
            float value;
            if (!float.TryParse(box.Text, out value))
            {
                return;
            }

            switch (box.Name)
            {
                // The settling times are cast to whole numbers, which drops the fraction: 2.9
                // becomes 2. A box with a name not listed here does nothing.
                case "PressureAllSettlingTimeBox": mPresenter.PressureAllSettlingTime_TextChanged((int)value); break;
                case "HighPressureTipPointBox": mPresenter.HighPressureTipPoint_TextChanged(value); break;
                case "LowPressureTipPointBox": mPresenter.LowPressureTipPoint_TextChanged(value); break;
                case "FlowDeltaBox": mPresenter.FlowDelta_TextChanged(value); break;
                case "FlowSetpointSettlingTimeBox": mPresenter.FlowSetpointSettlingTime_TextChanged((UInt16)value); break;
                case "HighFlowTripPointBox": mPresenter.HighFlowTripPoint_TextChanged(value); break;
                case "LowFlowTripPointBox": mPresenter.LowFlowTripPoint_TextChanged(value); break;
                case "HighLowSettlingTimeBox": mPresenter.HighLowSettlingTime_TextChanged((int)value); break;
            }
        }

        #endregion

        #region Window

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Shift+M shows or hides the extra readings.
            if (e.Key == Key.M && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                mPresenter.MagicMode = !mPresenter.MagicMode;
                // Marking the preview event handled keeps the key from reaching the focused
                // control.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies size, position and state into MainWindowInfo on every change; the constructor
        /// takes its starting size from the same class.
        /// </summary>
        private void Window_InfoChanged(object sender, EventArgs e)
        {
            MainWindowInfo.WindowWidth = Width;
            MainWindowInfo.WindowHeight = Height;
            MainWindowInfo.WindowTop = Top;
            MainWindowInfo.WindowLeft = Left;
            MainWindowInfo.State = WindowState;
        }

        /// <summary>
        /// The close box shows the closing overlay, then lets the Presenter end the process.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window open. OnClose is queued at Background priority, below
            // rendering, so the closing overlay can be drawn before OnClose runs.
            e.Cancel = true;
            mPresenter.ClosingWindowVisibility = Visibility.Visible;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(mPresenter.OnClose));
        }

        #endregion
    }
}
