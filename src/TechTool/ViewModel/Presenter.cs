using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection; // Assembly.GetExecutingAssembly().Location
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.CompilerServices;

using TechTool.Helpers;
using TechTool.Model;
using TechTool.Properties;



namespace TechTool.ViewModel
{
    /// <summary>
    /// Keeps each bound value in a private field behind a property that raises a change event
    /// through ObservableObject's RaisePropertyChangedEvent, in most cases only when the value
    /// changes. These properties are written from several threads: the UI thread, the
    /// communications thread through ProcessReceivedMessage, and the connected thread during a
    /// forced disconnect.
    /// </summary>
    public class Presenter : ObservableObject
    {
        public static readonly string BlankSerialNumber = "XXXXXX"; //Serial number when no unit connected
        /// <summary>
        /// ConnectionLossWarningText shows this text while ConnectionLost is true;
        /// _ConnectionLossWarningNone is used otherwise and is also the starting value.
        /// </summary>
        private static readonly string _ConnectionLossWarningText = "Trouble establishing real-time communications." +
                                              "Retrying... (displayed real-time data might be invalid)";
        private static readonly string _ConnectionLossWarningNone = "No";

        /// <summary>
        /// Stays BlankSerialNumber until the probe in OnConnectCommand succeeds, and ClearValues
        /// sets it back. ProcessReceivedMessage treats a different serial number as a unit swap
        /// only while this field holds a real number.
        /// </summary>
        private string _connectedSerialNumber = BlankSerialNumber; //holds serial # of connected unit to help if connets to diff unit
        private string _serialNumber = ""; //Holds user entered Serial number getting write to unit
        private string _pressureOneSerial = "";
        private string _pressureTwoSerial = "";
        private string _actuatorSerial = "";
        private string _hardwareRev = "";
        private string _firmwareNum = "";
        private string _softwareRev = "";
        private string mSoftwareRevText = "";
        private string _manufModelNumber = "";

        // Real-time reading.
        private string _setPoint = "";
        private string _flow = "";
        private string _pressureOne = "";
        private string _pressureTwo = "";
        private string _valvePos = "";
        private string _flowDPReZero = "";
        
        /// <summary>
        /// RezeroActiveLed sets this to "RezeroActiveLed_True" or "RezeroActiveLed_False", a text
        /// key built from the flag's state.
        /// </summary>
        private string mRezeroActiveLedUid = "";
        private bool _rezeroActiveLed;

        /// <summary>
        /// Common fault byte. FaultsCommon keeps only its low 8 bits, and the CriticalFaultsLed
        /// getter reads this field directly.
        /// </summary>
        private Int32 mLedFaultsCommon;
        /// <summary>
        /// Rebuilt from the full 32-bit value on each FaultsDevice assignment; only bits 1, 2, 3, 6
        /// and 7 are read from it.
        /// </summary>
        private BitArray mLedFaultsDeviceBitArr = new BitArray(16);
        private bool _criticalFaultsLed;
        private Int32 _faultsDevice = 0;
        private bool _flowLowFaultLed;
        private bool _flowHighFaultLed;
        private bool _setpointNotFlowFaultLed;
        private bool _pressureLowFaultLed;
        private bool _pressureHighFaultLed;
        /// <summary>
        /// Unlike _faultsDevice, FaultsManuf stores this value without masking;
        /// ProcessReceivedMessage masks it to 8 bits before assigning it.
        /// </summary>
        public Int32 _faultsManuf = 0;
        private BitArray mLedManufactureFaultsBitArr = new BitArray(16);
        private bool _criticalFaultsManuf = false;
        private bool _deviceCriticalFaultLed;
        private bool _rezeroFaultLed;
        private bool _overPressureFaultLed;
        private bool _underPressureFaultLed;
        private bool _zeroPressureFaultLed;

        /// <summary>
        /// Serial link to the connected unit. OnConnectCommand creates and probes it on the UI
        /// thread; CommunicationsLoop reopens it, uses it, and sets it to null when it exits.
        /// StopCommunicationsThread and ConnectedLoop poll for that null as the sign the port is
        /// closed, and SendMessage drops requests while it is null.
        /// </summary>
        private IFC65XXComms UUT_Comms;

        /// <summary>
        /// Gates the once-a-second sampling in ConnectedLoop. While false, no batches are queued
        /// from there and no time-only plot points are added.
        /// </summary>
        bool mUpdateValues = true; //used for readonly debug display
        //Widget fast plotting point retrieval
        public BlockingQueue<PlotPoint> PlotPoints; //Holds plotted data points so charting window finds points fast!

        public readonly int MaxPlotPoints = 500; //Circular queue max size. Amount of time for charting changes w/comm speed!!!

        public readonly Int32 PlotPointsCount = 502;

        /// <summary>
        /// Request bytes waiting for the communications thread. Entry n here belongs to entry n of
        /// mMessageIdQueue, so the two queues must only be filled or emptied together under
        /// mMessageQueuesLock.
        /// </summary>
        BlockingQueue<byte[]> mSendMessageQueue;
        /// <summary>
        /// Message id for each queued request. CommunicationsLoop passes it to
        /// ProcessReceivedMessage so the reply read after the matching bytes is decoded the right
        /// way.
        /// </summary>
        BlockingQueue<IFC65XXComms.MessageId> mMessageIdQueue;
        // Held while an id and its bytes are queued or the queues are emptied, so they stay paired.
        readonly object mMessageQueuesLock = new object();
        /// <summary>
        /// SendMessage sets this after queuing, and StopCommunicationsThread sets it during
        /// shutdown. CommunicationsLoop blocks on it between batches; because it is an auto-reset
        /// event, each Set releases one wait.
        /// </summary>
        AutoResetEvent mSendMessageQueueRequest;
        /// <summary>
        /// Liveness timer created by ConnectedLoop. Each decoded reply re-arms it with
        /// SetConnectedWait(5); on a timeout its callback, ReceiveMessageTimerElapsed, flags a lost
        /// connection and sends a probe.
        /// </summary>
        ConnectionTimer mAliveTimer;
        /// <summary>
        /// Id of the last request UpdateValues queued in the current batch. When
        /// ProcessReceivedMessage handles a reply with this id, the batch counts as complete and a
        /// full plot point is enqueued.
        /// </summary>
        IFC65XXComms.MessageId mLastMessageInUpdate;
        /// <summary>
        /// Tick count at which ConnectedLoop started the current batch of readings. Zero means no
        /// batch is waiting to become a plot point.
        /// </summary>
        long mUpdateValuesTime;

        bool mRecordRealtimeIndefinitely = true; //default to indefinitely, not time-limited
        float mRealtimeRecordPeriodLimit; //max. period that fits to graph window range
        int mRealtimeRecordDuration = 1;
        int mRealtimeRecordPeriod = 1;
        int mRealtimeRecordPeriodIntervals = 1;

        public float MininumRTRecordPeriod = 10f;

        /// <summary>
        /// Starts as the no-loss text; the ConnectionLost setter switches between the two static
        /// strings.
        /// </summary>
        private string mConnectionLossWarningText = _ConnectionLossWarningNone;

        private static readonly string mConnectButtonText_Connect = "Connect";
        private static readonly string mConnectButtonText_Disconnect = "Disconnect";
        /// <summary>
        /// Holds mConnectButtonText_Connect or mConnectButtonText_Disconnect, as chosen by
        /// SetConnectButtonText.
        /// </summary>
        private string _connectButtonText = mConnectButtonText_Connect;

        private readonly string mNotConnectedText = "Not Connected";
        /// <summary>
        /// Composite format string; its {0} receives the serial number read by the connect probe.
        /// </summary>
        private readonly string mConnectedText = "Connected - {0}";
        private string _connectionText = "";

        //link it to userselected in the drop-down list of available unit
        private string _selectedUnit = "";
        /// <summary>
        /// OnConnectCommand cuts this port name from the front of SelectedUnit and opens the serial
        /// link on it.
        /// </summary>
        private string _selectedComport = "";

        /// <summary>
        /// ClosePresenter sets this. The port scans check it before each port and stop early, so a
        /// scan does not go on after shutdown starts.
        /// </summary>
        private bool m_bKill = false;
        private bool m_FindButtonEnabled = true;

        private string _techToolVersion = "0.0.0";

        private bool _plottingDefault = true;
        /// <summary>
        /// Starts true; the constructor reassigns it from the saved PlottingDefault so the button
        /// text matches the saved choice.
        /// </summary>
        private bool _plotting = true;

        private readonly string mPlottingButtonText_StartPlotting = "Start Plotting";
        private readonly string mPlottingButtonText_StopPlotting = "Stop Plotting";
        private string _plottingButtonText = "";


        //Additional menu options
        private bool _plotFlowEnabled = true;
        private string mPlotFlowUid = ""; //text index for spin-off menu icons

        private bool _plotPressureEnabled = true;
        private string mPlotPressureUid = "";

        private bool _plotPressure2Enabled = true;
        private string mPlotPressure2Uid = "";

        private bool _plotValvePositionEnabled = true;
        private string mPlotValvePositionUid = "";

        private bool _plotSetpointEnabled = true;
        private string mPlotSetpointUid = "";

        #region Buttons
        private RelayCommand _closeCommand; //close window
        private RelayCommand _connectCommand; //connection to a model
        private RelayCommand _findCommand; //Find port(s) available not necessarily connected
        private RelayCommand _recordRealtimeCommand; //record real-time events
        private RelayCommand _openRealtimePathCommand; //Open realtime tracing file folder

        //Management-type screen button enable for Management
        private RelayCommand _readAlarmValues;
        private RelayCommand _writeAlarmValues;

        //Screen control
        private RelayCommand _startPlottingCommand; //triggers plotting of flow, pressure, valve position on chart
        private RelayCommand _graph_ResetZoom; //refresh graph from plotting time going forward
        #endregion


        //Record Realtime to file
        private bool mRezeroFaultFlag = false;
        private string mRealtimeSaveToPath; //Recording real-time save to file location
        private const string mStartRecordingRealtimeText = "Record Realtime";
        private const string mStopRecordingRealtimeText = "Stop Recording";
        private string _startRecordingRealtimeText = mStartRecordingRealtimeText;
        /// <summary>
        /// OnRecordRealtimeCommand resets both indices to zero when recording stops;
        /// SetRecordRealtimeText resets the current index when recording starts.
        /// </summary>
        private int _recordingToCSV_recordingIndex = 0;
        private int _recordingToCSV_currentIndex = 0;
        

        private Visibility _closingWindowVisibility = System.Windows.Visibility.Collapsed;


        public IFC65XXComms Comms { get; set; }


        /// <summary>
        /// Reads saved settings and seeds the bound properties. Several setters called here save
        /// settings, and RealtimeRecordPeriod queues work on Application.Current's dispatcher, so
        /// the presenter must be built inside a running WPF application.
        /// </summary>
        public Presenter()
        {
            AdminMode = TechTool.Properties.Settings.Default.AdminMode; //1.0.1.3
            ForceDisconnect = false;
            ConnectionLedText = mNotConnectedText;

            PlottingButtonText = mPlottingButtonText_StartPlotting; //Starting action "Start plotting"

            //Get version number after build
            System.Diagnostics.FileVersionInfo fileVersionInfo =
                System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Assigning TechToolVersion also builds AppversionText from it.
            TechToolVersion = fileVersionInfo.FileVersion;

            PlotPoints = new BlockingQueue<PlotPoint>();

            AlarmData = new AlarmTabData();

            // Assigning through the setter normalizes the saved path. An empty value becomes the
            // user's documents folder, a trailing backslash is added, and the folder is created if
            // it does not exist.
            RealtimeSaveToPath = TechTool.Properties.Settings.Default.RealtimeSaveToPath;
            RealtimeRecordPeriod = TechTool.Properties.Settings.Default.RealtimeRecordPeriod;
            RealtimeRecordDuration = TechTool.Properties.Settings.Default.RealtimeRecordDuration;

            PlottingDefault = TechTool.Properties.Settings.Default.PlottingDefault;

            // Each of these setters also builds its Uid text. PlotPressure2Enabled and
            // PlotValvePositionEnabled are not assigned here, so their Uid texts stay empty until
            // something sets them.
            PlotFlowEnabled = true;
            PlotPressureEnabled = true;
            PlotSetpointEnabled = true;

            // Runs after PlottingDefault is loaded, so the plotting state and button text follow
            // the saved choice.
            Plotting = PlottingDefault;
        }

        /// <summary>
        /// Ends the communications and connected threads and, when close is true, exits the process
        /// with code 0.
        /// </summary>
        public void ClosePresenter(bool close)
        {
            // Any port scan in progress stops at its next port.
            m_bKill = true;

            // Clearing CommsEnabled and closing the queues and the event let CommunicationsLoop
            // leave its loops. The 100 ms pause gives it a moment before both threads are aborted.
            CommsEnabled = false;
            if (mSendMessageQueue != null) mSendMessageQueue.Close();
            if (mSendMessageQueueRequest != null) mSendMessageQueueRequest.Close();
            if (mMessageIdQueue != null) mMessageIdQueue.Close();

            System.Threading.Thread.Sleep(100);
            if (mWorkerThread != null) mWorkerThread.Abort();
            if (mConnectedThread != null) mConnectedThread.Abort();

            if (close)
            {
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Handler for the Close command; it always exits the process through ClosePresenter(true).
        /// </summary>
        public void OnClose()
        {
            // Clean up all properties and save any pertinent settings!
            {
                if (Logging.IfLogging()) Logging.Info("Presenter.OnClose()");

                ClosePresenter(true);
            }
        }

        #region Background thread managing comms
        //Threads
        Thread mWorkerThread;
        Thread mConnectedThread = null;

        /// <summary>
        /// Run flag shared by SendMessage and both loops in CommunicationsLoop.
        /// ProcessReceivedMessage clears it when a different unit answers.
        /// </summary>
        public bool CommsEnabled { get; set; }

        //2.0.0.1
        private void StartCommunicationsThread()
        {
            // The event and both queues are created before CommsEnabled is set and the thread
            // starts, so requests queued by the new thread have somewhere to go. Each session gets
            // new instances because StopCommunicationsThread closes and nulls the old ones.
            mSendMessageQueueRequest = new AutoResetEvent(false);
            mSendMessageQueue = new BlockingQueue<byte[]>();
            mMessageIdQueue = new BlockingQueue<IFC65XXComms.MessageId>();

            CommsEnabled = true;

            if (Logging.IfLogging()) Logging.Info(string.Format("CommunicationsThread() Start thread: {0}", DateTime.Now.ToString("F")));
            // As a background thread, it does not keep the process alive after the window closes.
            mWorkerThread = new Thread(new ThreadStart(CommunicationsLoop));
            mWorkerThread.IsBackground = true;
            mWorkerThread.Name = "CommunicationsThread";
            mWorkerThread.Start();
        }

        //2.0.0.1
        private void StopCommunicationsThread()
        {
            // Ends the communications thread and releases its queues. The steps run in this order:
            // disable, drain, wake, wait, then close.
            if (Logging.IfLogging()) Logging.Info("StopCommunicationsThread()");

            // Clearing the flag first stops SendMessage from queuing more and lets the loop checks
            // see the stop. The while that follows empties the byte queue until Dequeue returns
            // null.
            CommsEnabled = false;
            while (mSendMessageQueue != null && mSendMessageQueue.Dequeue() != null);
            // Wakes CommunicationsLoop from WaitOne. It then sees CommsEnabled is false, closes
            // the port and sets UUT_Comms to null; the wake comes before the close so that wait
            // can return.
            if (mSendMessageQueueRequest != null) mSendMessageQueueRequest.Set();
            // Waits at most 10 × 100 ms = 1 s for UUT_Comms to become null. After that, shutdown
            // continues whether or not the loop has finished.
            for (int i = 0; i < 10 && UUT_Comms != null; i++) System.Threading.Thread.Sleep(100);

            // Closed and set to null so the next StartCommunicationsThread builds new ones.
            if (mSendMessageQueueRequest != null) mSendMessageQueueRequest.Close();
            if (mSendMessageQueue != null) mSendMessageQueue.Close();
            if (mMessageIdQueue != null) mMessageIdQueue.Close();

            mSendMessageQueueRequest = null;
            mSendMessageQueue = null;
            mMessageIdQueue = null;

            if (Logging.IfLogging()) Logging.Info("StopCommunicationsThread() Exit");
        }

        /// <summary>
        /// Body of the communications thread. It polls once a second until Connected is true,
        /// queues the initial identity, reading and alarm requests, then opens the port and serves
        /// batches. Each time the event is set, it sends the queued requests one by one, reading a
        /// reply after each, until the queue is empty or comms are disabled. On exit it closes the
        /// port and sets UUT_Comms to null, which other threads wait for.
        /// </summary>
        private void CommunicationsLoop()
        {
            if (Logging.IfLogging()) Logging.Info("CommunicationsLoop() thread: " + Thread.CurrentThread.ManagedThreadId);

            while (CommsEnabled == true)
            {
                // OnConnectCommand sets Connected before the connected thread starts this thread,
                // so in the normal case the first pass queues the requests at once.
                if (Connected)
                {
                    // Queued before the port is opened; the requests wait in the queues until the
                    // main loop below drains them.
                    ReadConnectedValues();

                    AlarmData.Update();
                    // Queues every alarm read and marks READ_AlarmRelayEnable as the reply after
                    // which the main loop calls AlarmData.Update again.
                    OnReadAlarmValues();

                    if (Logging.IfLogging()) Logging.Info("CommunicationsLoop() in queue count=" + mSendMessageQueue.Count);
                    // Only one pass of this loop does work; the loop exists to wait for Connected.
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }

            // In the normal case OnConnectCommand has already created the link; this creates one
            // on the selected port if UUT_Comms is null.
            if (UUT_Comms == null)
            {
                UUT_Comms = new IFC65XXComms(SelectedComport, 19200, Parity.None, 8, StopBits.One);
                Logging.Warning("CommunicationsLoop() Should not need this init here. Should already be Initialized!");
            }

            if (Logging.IfLogging()) Logging.Info("CommunicationsLoop() Open Comms");
            // OnConnectCommand closed the link after its probe, so the same object is reopened
            // here.
            UUT_Comms.Open();

            byte[] str;
            while (CommsEnabled == true)
            {
                // Blocks until SendMessage or StopCommunicationsThread sets the event. The inner
                // loop picks up requests queued while a batch runs, without a new wait.
                mSendMessageQueueRequest.WaitOne();

                bool update = false;
                // The loop treats a null from Dequeue as the end of the queue. Checking
                // CommsEnabled first lets a unit swap found mid-batch skip the remaining requests.
                while (CommsEnabled == true && (str = mSendMessageQueue.Dequeue()) != null)
                {
                    // Ids are taken in the same order as the bytes; the pairing holds because
                    // SendMessage and ReceiveMessageTimerElapsed change both queues under one
                    // lock.
                    IFC65XXComms.MessageId msgId = mMessageIdQueue.Dequeue();

                    if (Logging.IfLogging()) Logging.Info("CommunicationsLoop() out queue count=" + mSendMessageQueue.Count);

                    // One request, one reply: writes and reads strictly alternate, so each reply
                    // is decoded with the id of the request just sent.
                    UUT_Comms.Write(str, str.Length);
                    byte[] respBuf = UUT_Comms.Read();
                    // A null or malformed reply returns false; it is logged with its raw bytes and
                    // then skipped, and the next request is still sent.
                    bool bret = ProcessReceivedMessage(msgId, respBuf);
                    if (!bret && Logging.IfLogging())
                    {
                        Logging.Error("CommunicationsLoop() ProcessReceivedMessage failed: id=" + msgId.ToString());

                        if (respBuf != null) Logging.WriteBuf(respBuf, 0);
                    }

                    // Only a decoded reply counts as proof the unit is alive, so failed replies
                    // leave the alive timer running toward ReceiveMessageTimerElapsed.
                    if (bret && CommsEnabled == true)
                    {
                        ConnectionLost = false;

                        mAliveTimer.SetConnectedWait(5);

                        // Notes that this batch held the reply AlarmData was waiting for, so
                        // Update runs once after the batch rather than once per message.
                        if (msgId == AlarmData.UpdateNeeded) update = true;
                    }
                }

                if (update) AlarmData.Update();
            }

            // Closing the link and setting UUT_Comms to null is the signal that
            // StopCommunicationsThread and ConnectedLoop wait for.
            if (UUT_Comms != null)
                UUT_Comms.Close();
            UUT_Comms = null;

            if (Logging.IfLogging()) Logging.Info("CommunicationsLoop() Connect thread exits");
        }

        /// <summary>
        /// Builds the request bytes for one message id and queues them for the communications
        /// thread; it does not wait for the reply. Read ids need no argument, and write ids take
        /// their value from AlarmData. Nothing is queued for an id not handled in the switch, when
        /// UUT_Comms is null, or when comms are disabled.
        /// </summary>
        public void SendMessage(IFC65XXComms.MessageId id)
        {
            if (UUT_Comms == null)
            {
                Logging.Error("SendMessage() UUT_Comms == null!");
                return;
            }

            if (Logging.IfLogging()) Logging.Info("SendMessage() id=" + id.ToString());

            byte[] buf = null;
            // Each builder on UUT_Comms returns a complete request frame; buf stays null for ids
            // outside this switch.
            switch (id)
            {
                case IFC65XXComms.MessageId.READ_SerialNumber: buf = UUT_Comms.ReadSerialNumber(); break;
                case IFC65XXComms.MessageId.READ_Pressure1SerialNumber: buf = UUT_Comms.ReadPressure1SerialNumber(); break;
                case IFC65XXComms.MessageId.READ_Pressure2SerialNumber: buf = UUT_Comms.ReadPressure2SerialNumber(); break;
                case IFC65XXComms.MessageId.READ_ActuatorSerialNumber: buf = UUT_Comms.ReadActuatorSerialNumber(); break;

                case IFC65XXComms.MessageId.READ_HdwrRevLevel: buf = UUT_Comms.ReadHdwrRevLevel(); break;
                case IFC65XXComms.MessageId.READ_FirmwareNum: buf = UUT_Comms.ReadFirmwareNum(); break;

                case IFC65XXComms.MessageId.READ_SoftwareRevLevel: buf = UUT_Comms.ReadSoftwareRevLevel(); break;

                case IFC65XXComms.MessageId.READ_ManufModelNumber: buf = UUT_Comms.ReadManufModelNumber(); break;

                case IFC65XXComms.MessageId.READ_SetPoint: buf = UUT_Comms.ReadSetPoint(); break;
                case IFC65XXComms.MessageId.READ_Flow: buf = UUT_Comms.ReadFlow(); break;
                case IFC65XXComms.MessageId.READ_ValvePos: buf = UUT_Comms.ReadValvePos(); break;
                case IFC65XXComms.MessageId.READ_DPZero: buf = UUT_Comms.ReadDPZero(); break;
                case IFC65XXComms.MessageId.READ_Pressure1: buf = UUT_Comms.ReadPressure1(); break;
                case IFC65XXComms.MessageId.READ_Pressure2: buf = UUT_Comms.ReadPressure2(); break;
                case IFC65XXComms.MessageId.READ_RezeroActive: buf = UUT_Comms.ReadRezeroActive(); break;

                case IFC65XXComms.MessageId.READ_FaultLeds: buf = UUT_Comms.ReadFaultLeds(); break;

                case IFC65XXComms.MessageId.READ_AlarmEnable: buf = UUT_Comms.ReadAlarmEnable(); break;
                case IFC65XXComms.MessageId.READ_AlarmRelayPolarity: buf = UUT_Comms.ReadAlarmRelayPolarity(); break;
                case IFC65XXComms.MessageId.READ_AlarmSettlingTime: buf = UUT_Comms.ReadAlarmSettlingTime(); break;
                case IFC65XXComms.MessageId.READ_RezeroFaultEnable: buf = UUT_Comms.ReadRezeroFaultEnable(); break;
                case IFC65XXComms.MessageId.READ_PressureFaultsEnable: buf = UUT_Comms.ReadPressureFaultsEnable(); break;
                case IFC65XXComms.MessageId.READ_InletPressureAlarmEnable: buf = UUT_Comms.ReadInletPressureAlarmEnable(); break;
                case IFC65XXComms.MessageId.READ_HighPressureTipPoint: buf = UUT_Comms.ReadHighPressureTipPoint(); break;
                case IFC65XXComms.MessageId.READ_LowPressureTipPoint: buf = UUT_Comms.ReadLowPressureTipPoint(); break;
                case IFC65XXComms.MessageId.READ_SetpointNotFlowAlarmEnable: buf = UUT_Comms.ReadSetpointNotFlowAlarmEnable(); break;
                case IFC65XXComms.MessageId.READ_FlowAlarmEnable: buf = UUT_Comms.ReadFlowAlarmEnable(); break;
                case IFC65XXComms.MessageId.READ_FlowDelta: buf = UUT_Comms.ReadFlowDelta(); break;
                case IFC65XXComms.MessageId.READ_FlowSetpointSettlingTime: buf = UUT_Comms.ReadFlowSetpointSettlingTime(); break;
                case IFC65XXComms.MessageId.READ_HighFlowTripPoint: buf = UUT_Comms.ReadHighFlowTripPoint(); break;
                case IFC65XXComms.MessageId.READ_LowFlowTripPoint: buf = UUT_Comms.ReadLowFlowTripPoint(); break;
                case IFC65XXComms.MessageId.READ_HighLowSettlingTime: buf = UUT_Comms.ReadHighLowSettlingTime(); break;
                case IFC65XXComms.MessageId.READ_AlarmRelayEnable: buf = UUT_Comms.ReadAlarmRelayEnable(); break;

                case IFC65XXComms.MessageId.WRITE_AlarmEnable: buf = UUT_Comms.WriteAlarmEnable(AlarmData.AlarmEnable); break;
                case IFC65XXComms.MessageId.WRITE_AlarmRelayPolarity: buf = UUT_Comms.WriteAlarmRelayPolarity(AlarmData.AlarmRelayPolarityNO); break;
                case IFC65XXComms.MessageId.WRITE_AlarmSettlingTime: buf = UUT_Comms.WriteAlarmSettlingTime(AlarmData.PressureAllSettlingTime); break;
                case IFC65XXComms.MessageId.WRITE_RezeroFaultEnable: buf = UUT_Comms.WriteRezeroFaultEnable(AlarmData.RezeroFaultEnable); break;
                case IFC65XXComms.MessageId.WRITE_PressureFaultsEnable: buf = UUT_Comms.WritePressureFaultsEnable(AlarmData.PressureFaultsEnable); break;
                case IFC65XXComms.MessageId.WRITE_InletPressureAlarmEnable: buf = UUT_Comms.WriteInletPressureAlarmEnable(AlarmData.InletPressureAlarmEnable); break;
                // The two pressure tip points, the flow delta and the two flow trip points are
                // sent from their _cmp copies, which the *_TextChanged handlers fill. Each copy
                // goes into the live field first. Reads overwrite only the live field, so an edit
                // the user has not written yet survives a refresh.
                case IFC65XXComms.MessageId.WRITE_HighPressureTipPoint:
                    AlarmData.HighPressureTipPoint = AlarmData.HighPressureTipPoint_cmp;
                    buf = UUT_Comms.WriteHighPressureTipPoint(AlarmData.HighPressureTipPoint);
                    break;
                case IFC65XXComms.MessageId.WRITE_LowPressureTipPoint:
                    AlarmData.LowPressureTipPoint = AlarmData.LowPressureTipPoint_cmp;
                    buf = UUT_Comms.WriteLowPressureTipPoint(AlarmData.LowPressureTipPoint);
                    break;
                    
                case IFC65XXComms.MessageId.WRITE_SetpointNotFlowAlarmEnable: buf = UUT_Comms.WriteSetpointNotFlowAlarmEnable(AlarmData.SetpointNotFlowAlarmEnable); break;
                case IFC65XXComms.MessageId.WRITE_FlowAlarmEnable: buf = UUT_Comms.WriteFlowAlarmEnable(AlarmData.FlowAlarmEnable); break;
                case IFC65XXComms.MessageId.WRITE_FlowDelta:
                    AlarmData.FlowDelta = AlarmData.FlowDelta_cmp;
                    buf = UUT_Comms.WriteFlowDelta(AlarmData.FlowDelta);
                    break;
                case IFC65XXComms.MessageId.WRITE_FlowSetpointSettlingTime: buf = UUT_Comms.WriteFlowSetpointSettlingTime(AlarmData.FlowSetpointSettlingTime); break;
                case IFC65XXComms.MessageId.WRITE_HighFlowTripPoint:
                    AlarmData.HighFlowTripPoint = AlarmData.HighFlowTripPoint_cmp;
                    buf = UUT_Comms.WriteHighFlowTripPoint(AlarmData.HighFlowTripPoint);
                    break;
                case IFC65XXComms.MessageId.WRITE_LowFlowTripPoint:
                    AlarmData.LowFlowTripPoint = AlarmData.LowFlowTripPoint_cmp;
                    buf = UUT_Comms.WriteLowFlowTripPoint(AlarmData.LowFlowTripPoint);
                    break;
                case IFC65XXComms.MessageId.WRITE_HighLowSettlingTime: buf = UUT_Comms.WriteHighLowSettlingTime(AlarmData.HighLowSettlingTime); break;
                case IFC65XXComms.MessageId.WRITE_AlarmRelayEnable: buf = UUT_Comms.WriteAlarmRelayEnable(AlarmData.AlarmRelayEnable); break;
            }

            // Checking CommsEnabled keeps anything from being queued while the session is
            // stopping.
            if (buf != null && CommsEnabled == true)
            {
                // The id and its bytes are added together under the lock, so a flush in
                // ReceiveMessageTimerElapsed cannot leave the queues out of step.
                lock (mMessageQueuesLock)
                {
                    if (mMessageIdQueue != null) mMessageIdQueue.Enqueue(id);

                    if (mSendMessageQueue != null) mSendMessageQueue.Enqueue(buf);
                }
                // Wakes CommunicationsLoop. If a batch is already running, the event stays set and
                // causes one extra pass, which drains whatever is then queued.
                if (mSendMessageQueueRequest != null) mSendMessageQueueRequest.Set();
            }
        }

        /// <summary>
        /// Decodes one reply into properties; id names the request the reply answers. Every case
        /// first checks that byte 0 is 255 and byte 2 is 142 (144 for write acknowledgements);
        /// payload starts at offset 3 and is read with BitConverter in the machine's byte order.
        /// Returns true only when a case accepts the frame. A null buffer, an id with no case, a
        /// frame that fails its check, or an exception such as a short buffer returns false. The
        /// method also completes a plot point when the reply closes the current batch.
        /// </summary>
        public bool ProcessReceivedMessage(IFC65XXComms.MessageId id, byte[] buf)
        {
            bool bret = false;
            if (buf == null) return bret;

            try
            {
                if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() id=" + id.ToString());

                switch (id)
                {
                    //UART IN (0xFF 0x02 0x8E 0x06 0xTT 0xMM 0xLL 0xDD 0xCS)
                    // (0xFF 0x02 0x8E 0x06 0xTT 0xMM 0xLL 0xDD 0xCS)
                    case IFC65XXComms.MessageId.READ_SerialNumber:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            char[] cc = null;
                            int len = 0;
                            {
                                // Byte 3 gives the text length, and the text starts at byte 4:
                                // with byte 3 equal to 6, bytes 4 to 9 are copied. Array.Copy
                                // widens each byte to the char with the same code.
                                len = buf[3];
                                cc = new char[len];
                                Array.Copy(buf, 4, cc, 0, len);
                            }
                            SerialNumber = new string(cc); //formated from decimal byte values to ascii chars
                            // A different number while a unit is recorded as connected means
                            // another unit now answers on the port. Until the connect probe stores
                            // a number, ConnectedSerialNumber is blank and any number is accepted.
                            if (SerialNumber != ConnectedSerialNumber &&
                                ConnectedSerialNumber != BlankSerialNumber) //1.0.1.2 Don't try to read others on startup
                            {
                                if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() New SerialNumber=" + SerialNumber);

                                // Clearing these flags ends CommunicationsLoop and ConnectedLoop.
                                // ForceDisconnect makes ConnectedLoop reset the screen and ask for
                                // a rescan once it exits.
                                CommsEnabled = false;
                                Connected = false;
                                ForceDisconnect = true;
                            }
                            else
                            {
                                if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() SerialNumber=" + SerialNumber);
                            }

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x73 0x03 0x97 0x11 0xE6)
                    // (0xFF 0x83 0x8E 0x0C 0x42 0x32 0x37 0x46 0x33 0x31 0x44 0x32 0x37 0x43 0x37 0x43 0x43 0x49)
                    case IFC65XXComms.MessageId.READ_Pressure1SerialNumber:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // The four payload bytes at offset 3 are read as a signed 32-bit
                            // integer and shown in decimal.
                            Int32 val = System.BitConverter.ToInt32(buf, 3);
                            PressureOneSerial = string.Format("{0}", val);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() PressureOneSerial=" + PressureOneSerial);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x88 0x01 0xC9 0xF9 0x7D)
                    // (0xFF 0x83 0x8E 0x0C 0x42 0x32 0x37 0x46 0x33 0x31 0x44 0x32 0x37 0x43 0x43 0x44 0x44 0x4F)
                    case IFC65XXComms.MessageId.READ_Pressure2SerialNumber:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int32 val = System.BitConverter.ToInt32(buf, 3);
                            PressureTwoSerial = string.Format("{0}", val);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() PressureTwoSerial=" + PressureTwoSerial);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x6C 0x0E 0x02 0xF2 0x31)
                    case IFC65XXComms.MessageId.READ_ActuatorSerialNumber:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // Only two payload bytes are used here, read as an unsigned 16-bit
                            // value.
                            UInt16 val = System.BitConverter.ToUInt16(buf, 3);
                            ActuatorSerial = string.Format("{0}", val);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() ActuatorSerial=" + ActuatorSerial);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x00 0x00 0x00 0x41 0x3F)

                    case IFC65XXComms.MessageId.READ_HdwrRevLevel:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // Byte 4, not byte 3, is shown as a single character.
                            HardwareRev = string.Format("{0}", (char)buf[4]); //ASCII?
                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() HardwareRev=" + HardwareRev);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x00 0x00 0x00 0x0F 0x0D)
                    case IFC65XXComms.MessageId.READ_FirmwareNum:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // The two bytes at offset 3 are read as a signed 16-bit number and
                            // shown in decimal.
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            FirmwareNum = string.Format("{0}", val);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() FirmwareNum=" + FirmwareNum);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x72 0x03 0x09 0x7A 0xE7)
                    case IFC65XXComms.MessageId.READ_SoftwareRevLevel:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            char[] cc = null;
                            int len = 0;
                            {
                                // Same length-prefixed text layout as the serial number reply.
                                len = buf[3];
                                cc = new char[len];
                                Array.Copy(buf, 4, cc, 0, len);
                            }
                            SoftwareRev = new string(cc); //formated from decimal byte values to ascii chars
                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() SoftwareRev=" + SoftwareRev);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x47 0x30 0x00 0x00 0xE4)
                    // (0xFF 0x83 0x8E 0x0C 0x47 0x30 0x35 0x2D 0x35 0x32 0x31 0x35 0x2D 0x30 0x36 0x30 0x4C 0x8C)
                    case IFC65XXComms.MessageId.READ_ManufModelNumber:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            char[] cc = null;
                            int len = 0;
                            {
                                len = buf[3];
                                cc = new char[len];
                                Array.Copy(buf, 4, cc, 0, len);
                            }
                            // AddDashesToManufModelNum splits the raw text into dashed groups.
                            ManufModelNumber = AddDashesToManufModelNum(new string(cc)); //formated from decimal byte values to ascii chars

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() ManufModelNumber=" + ManufModelNumber);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x05 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x00 0x80 0x00 0x80 0xDD)
                    // (0xFF 0x02 0x8E 0x06 0x00 0x70 0x54 0x3B 0x44)
                    case IFC65XXComms.MessageId.READ_SetPoint:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            // Raw 24576 maps to 100.0, so raw 12288 gives 12288 × 100 / 24576 =
                            // 50.0, and negative raw values give negative results. Setting
                            // SetPoint_val also updates the SetPoint text.
                            SetPoint_val = val * 100.0f / 24576.0f;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() SetPoint=" + SetPoint);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x05 0x8E 0x00 0x0X)
                    // (0xFF 0x02 0x8E 0x06 0x00 0x80 0x00 0x80 0xDD)
                    // (0xFF 0x02 0x8E 0x06 0x00 0x70 0x54 0x3B 0x44)
                    case IFC65XXComms.MessageId.READ_Flow:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            // Same scaling as the set point: raw 6144 gives 25.0.
                            Flow_val = val * 100.0f / 24576.0f;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() Flow=" + Flow);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_ValvePos:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            // Raw 2560 gives 2560 / 5120 × 100 = 50.0.
                            ValvePos_val = val / 5120.0f * 100.0f; //raw 5120 = 100%

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() Flow=" + ValvePos_val);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_DPZero:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // The four bytes at offset 3 are read as a single-precision float and
                            // stored without scaling.
                            FlowDPReZero_val = System.BitConverter.ToSingle(buf, 3);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() FlowDPReZero_val=" + FlowDPReZero);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_Pressure1:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            float fval = System.BitConverter.ToSingle(buf, 3);
                            // Here the four payload bytes form a float, scaled like the set point:
                            // 24576.0 becomes 100.0.
                            PressureOne_val = fval * 100.0f / 24576.0f;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() PressureOne=" + PressureOne);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_Pressure2:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            float fval = System.BitConverter.ToSingle(buf, 3);
                            PressureTwo_val = fval * 100.0f / 24576.0f;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() PressureTwo=" + PressureTwo);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_RezeroActive:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // Any nonzero byte 3 turns the indicator on.
                            RezeroActiveLed = (buf[3] != 0);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() RezeroActiveLed=" + RezeroActiveLed);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_FaultLeds:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                          //FF 04 8e 17 02 ff 00 03 00 00 00 00 01 00 00 00 00 00 ff ff fc
                          //FF 04 8e 15 02 ff 00 03 00 00 00 00 01 00 00 00 00 00 ff ff fc
                          //FF 04 8e 07 02 00 00 03 00 00 00 00 F7
                            int size = buf[1];
                            // Byte 1 is the frame size and decides how much of the payload is
                            // parsed. With a size of 12, all three blocks are tried; with 6, only
                            // the common block; with 4, none, though the reply still counts as
                            // accepted. Each block is read only when its tag byte matches: 0x02 at
                            // byte 3, 0x03 at byte 6, 0x01 at byte 10.
                            if (size > 4 && buf[3] == 0x02) //Faults_common
                            {

                                // On a little-endian machine, masking with 0xFF keeps the low byte
                                // of the read, which is byte 4 alone; the setter applies the same
                                // mask again.
                                FaultsCommon = System.BitConverter.ToInt16(buf, 4) & 0xFF; //raw and 0000 0000 1111 1111
                                if (Logging.IfLogging()) Logging.Info(string.Format("ProcessReceivedMessage() FaultsCommon=0x{0:X00}", FaultsCommon));
                            }
                            if (size > 8 && buf[6] == 0x03) //Faults_dev
                            {
                                // Four bytes are read from offset 7, but after the mask only byte
                                // 7 counts on a little-endian machine. The setter drives five
                                // device fault indicators from its bits.
                                FaultsDevice = System.BitConverter.ToInt32(buf, 7) & 0xFF; //raw and 0000 0000 1111 1111
                                if (Logging.IfLogging()) Logging.Info(string.Format("ProcessReceivedMessage() FaultsDevice=0x{0:X00}", FaultsDevice));
                            }
                            if (size > 10 && buf[10] == 0x01) //Faults_mfr
                            {
                                // After masking this is byte 11; the setter splits it into the
                                // critical flag and four indicators.
                                FaultsManuf = System.BitConverter.ToInt16(buf, 11) & 0xFF; //raw and 0000 0000 1111 1111
                                if (Logging.IfLogging()) Logging.Info(string.Format("ProcessReceivedMessage() FaultsManuf=0x{0:X00}", FaultsManuf));
                            }

                            bret = true;
                        }
                        break;



                    case IFC65XXComms.MessageId.READ_AlarmEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // Any nonzero byte 3 counts as enabled.
                            Int16 val = buf[3];
                            AlarmData.AlarmEnable = (val != 0);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() AlarmEnable=" + AlarmData.AlarmEnable);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_AlarmRelayPolarity:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = buf[3];
                            // The same NO flag that WRITE_AlarmRelayPolarity sends.
                            AlarmData.AlarmRelayPolarityNO = (val != 0);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() AlarmRelayPolarityNO=" + AlarmData.AlarmRelayPolarityNO);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_AlarmSettlingTime:
                        // Cases that read two payload bytes also require the buffer to be longer
                        // than 5 bytes.
                        if ((buf.Length > 5) && (buf[0] == 255 && buf[2] == 142))
                        {
                            // The signed read is cast back to unsigned, so raw 0xFFFF gives 65535
                            // rather than -1.
                            UInt16 val = (UInt16)System.BitConverter.ToInt16(buf, 3);
                            AlarmData.PressureAllSettlingTime = val;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() PressureAllSettlingTime=" + AlarmData.PressureAllSettlingTime);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_RezeroFaultEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = buf[3];
                            AlarmData.RezeroFaultEnable = (val != 0);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() RezeroFaultEnable=" + AlarmData.RezeroFaultEnable);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_PressureFaultsEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // Only byte 3 is stored.
                            AlarmData.PressureFaultsEnable = buf[3];

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() PressureFaultsEnable=" + AlarmData.PressureFaultsEnable);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_InletPressureAlarmEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = buf[3];
                            AlarmData.InletPressureAlarmEnable = val != 0;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() InletPressureAlarmEnable=" + AlarmData.InletPressureAlarmEnable);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_HighPressureTipPoint:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            // Raw values are scaled by 133 / 32686, so raw 16343 gives 133 × 16343
                            // / 32686 = 66.5. The same factor is used for both pressure tip points
                            // and both flow trip points.
                            float fval = (133.0f * val) / 32686.0f;
                            AlarmData.HighPressureTipPoint = fval;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() HighPressureTipPoint=" + AlarmData.HighPressureTipPoint);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_LowPressureTipPoint:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            float fval = (133.0f * val) / 32686.0f;
                            AlarmData.LowPressureTipPoint = fval;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() LowPressureTipPoint=" + AlarmData.LowPressureTipPoint);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_SetpointNotFlowAlarmEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = buf[3];
                            AlarmData.SetpointNotFlowAlarmEnable = (val != 0);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() SetpointNotFlowAlarmEnable=" + AlarmData.SetpointNotFlowAlarmEnable);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_FlowAlarmEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = buf[3];
                            AlarmData.FlowAlarmEnable = (val != 0);

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() FlowAlarmEnable=" + AlarmData.FlowAlarmEnable);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_FlowDelta:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            // The flow delta uses the set-point scale instead: raw 2458 gives
                            // about 10.0.
                            float fval = 100.0f * val / 24576.0f;
                            AlarmData.FlowDelta = fval;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() FlowDelta=" + AlarmData.FlowDelta);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_FlowSetpointSettlingTime:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            UInt16 val = (UInt16)System.BitConverter.ToInt16(buf, 3);
                            AlarmData.FlowSetpointSettlingTime = val;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() FlowSetpointSettlingTime=" + AlarmData.FlowSetpointSettlingTime);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_HighFlowTripPoint:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            float fval = (133.0f * val) / 32686.0f;
                            AlarmData.HighFlowTripPoint = fval;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() HighFlowTripPoint=" + AlarmData.HighFlowTripPoint);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_LowFlowTripPoint:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            Int16 val = System.BitConverter.ToInt16(buf, 3);
                            float fval = (133.0f * val) / 32686.0f;
                            AlarmData.LowFlowTripPoint = fval;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() LowFlowTripPoint=" + AlarmData.LowFlowTripPoint);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_HighLowSettlingTime:
                        if ((buf.Length > 5) && buf[0] == 255 && buf[2] == 142)
                        {
                            UInt16 val = (UInt16)System.BitConverter.ToInt16(buf, 3);
                            AlarmData.HighLowSettlingTime = val;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() HighLowSettlingTime=" + AlarmData.HighLowSettlingTime);

                            bret = true;
                        }
                        break;

                    case IFC65XXComms.MessageId.READ_AlarmRelayEnable:
                        if (buf[0] == 255 && buf[2] == 142)
                        {
                            // Stored as an unsigned 16-bit number, not as a flag.
                            UInt16 val = System.BitConverter.ToUInt16(buf, 3);
                            AlarmData.AlarmRelayEnable = val;

                            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() AlarmRelayEnable=" + AlarmData.AlarmRelayEnable);

                            bret = true;
                        }
                        break;

                    //UART IN (0xFF 0x04 0x90 0x00 0x00)
                    case IFC65XXComms.MessageId.WRITE_AlarmEnable:
                    case IFC65XXComms.MessageId.WRITE_AlarmRelayPolarity:
                    case IFC65XXComms.MessageId.WRITE_AlarmSettlingTime:
                    case IFC65XXComms.MessageId.WRITE_RezeroFaultEnable:
                    case IFC65XXComms.MessageId.WRITE_PressureFaultsEnable:
                    case IFC65XXComms.MessageId.WRITE_InletPressureAlarmEnable:
                    case IFC65XXComms.MessageId.WRITE_HighPressureTipPoint:
                    case IFC65XXComms.MessageId.WRITE_LowPressureTipPoint:
                    case IFC65XXComms.MessageId.WRITE_SetpointNotFlowAlarmEnable:
                    case IFC65XXComms.MessageId.WRITE_FlowAlarmEnable:
                    case IFC65XXComms.MessageId.WRITE_FlowDelta:
                    case IFC65XXComms.MessageId.WRITE_FlowSetpointSettlingTime:
                    case IFC65XXComms.MessageId.WRITE_HighFlowTripPoint:
                    case IFC65XXComms.MessageId.WRITE_LowFlowTripPoint:
                    case IFC65XXComms.MessageId.WRITE_HighLowSettlingTime:
                    case IFC65XXComms.MessageId.WRITE_AlarmRelayEnable:
                        // Every write is acknowledged with the same frame: byte 0 is 255, byte 1
                        // is 2 and byte 2 is 144. Nothing from the reply is stored.
                        if (buf[0] == 255 && buf[1] == 2 && buf[2] == 144)
                        {
                            if (Logging.IfLogging()) Logging.Info(string.Format("ProcessReceivedMessage() {0} good response!", id));
                            bret = true;
                        }

                        break;
                }


                // A batch is complete when the reply to its last request is handled. The full plot
                // point carries the batch's start ticks, the latest values and the packed
                // FaultLEDs code. This runs even if this reply failed its frame check, using
                // values from earlier replies.
                if (id == mLastMessageInUpdate && mUpdateValuesTime != 0)
                {
                    //Add a new plot point to plot queue ALL value are now updated
                    PlotPoint pp = new PlotPoint(mUpdateValuesTime, Flow_val, PressureOne_val, PressureTwo_val, ValvePos_val, SetPoint_val, RezeroActiveLed, FaultLEDs);

                    // Zeroing the time marks the batch as done, so ConnectedLoop does not also add
                    // a time-only point for it.
                    mUpdateValuesTime = 0;

                    PlotPoints.Enqueue(pp);
                }
            }
            catch (Exception e)
            {
                // An exception, such as an index past the end of a short buffer, is logged and the
                // method returns false.
                if (Logging.IfLogging()) Logging.Error("ProcessReceivedMessage() Exception: " + e.Message);
            }

            if (Logging.IfLogging()) Logging.Info("ProcessReceivedMessage() bret=" + bret);
            return bret;
        }

        private string AddDashesToManufModelNum(string rawModelNum)
        {
            Int32 rawModelNumPointer = 0;
            string processedModelNum = "";

            try
            {
                int rawModelNumLength = rawModelNum.Length;
                processedModelNum = rawModelNum.Substring(rawModelNumPointer, 4);
                rawModelNumPointer += 4;
                processedModelNum += "-";

                processedModelNum += rawModelNum.Substring(rawModelNumPointer, 2); //only 2s
                rawModelNumPointer += 2;

                // The optional third character is taken only when it is a digit; otherwise the
                // group stays at two characters and the pointer does not move.
                if (Char.IsDigit(rawModelNum[rawModelNumPointer]))
                {
                    processedModelNum += rawModelNum.Substring(rawModelNumPointer, 1); //1 or al less than 10
                    rawModelNumPointer += 1;
                }
                processedModelNum += "-";

                processedModelNum += rawModelNum.Substring(rawModelNumPointer, 2); //only 2s
                rawModelNumPointer += 2;
                if (Char.IsDigit(rawModelNum[rawModelNumPointer]))
                {
                    processedModelNum += rawModelNum.Substring(rawModelNumPointer, 1); //1 or al less than 10
                    rawModelNumPointer += 1;
                }
                processedModelNum += "-";

                processedModelNum += rawModelNum.Substring(rawModelNumPointer, 3);
                rawModelNumPointer += 3;
                processedModelNum += "-";


                processedModelNum += rawModelNum.Substring(rawModelNumPointer, 1);
                rawModelNumPointer += 1;
                processedModelNum += "-";

                processedModelNum += rawModelNum.Substring(rawModelNumPointer, 2);
                rawModelNumPointer += 2;
                processedModelNum += "-";

                processedModelNum += rawModelNum.Substring(rawModelNumPointer, 2);
                rawModelNumPointer += 2;
                processedModelNum += "-";

                // The last group is everything left, possibly nothing, so the result can end with
                // a dash.
                processedModelNum += rawModelNum.Substring(rawModelNumPointer, rawModelNumLength - rawModelNumPointer);
            }
            catch (Exception)
            {
            }


            return processedModelNum;
        }

        /// <summary>
        /// Callback of the ConnectionTimer created in ConnectedLoop, so it runs on a timer thread.
        /// On a timeout it re-arms the timer with SetNotConnectedWait(2) and queues a serial-number
        /// read as a probe. If the timer's IfConnected is false, it first flags the connection as
        /// lost and discards every queued request, so the probe is not stuck behind stale ones.
        /// </summary>
        void ReceiveMessageTimerElapsed(object stateInfo)
        {
            // ConnectedLoop sets mAliveTimer to null when it exits, so a late callback returns at
            // once.
            if (mAliveTimer == null) return;

            if (mAliveTimer.IfTimeout())
            {
                if (!mAliveTimer.IfConnected)
                {
                    ConnectionLost = true;

                    // Both queues are emptied under the same lock SendMessage uses, so no
                    // half-added pair survives the flush.
                    lock (mMessageQueuesLock)
                    {
                        if (mMessageIdQueue != null) while (mMessageIdQueue.Count != 0) mMessageIdQueue.Dequeue();

                        if (mSendMessageQueue != null) while (mSendMessageQueue.Count != 0) mSendMessageQueue.Dequeue();
                    }
                }

                // Re-armed on every timeout, whether or not the connection was already flagged as
                // lost.
                mAliveTimer.SetNotConnectedWait(2);

                // A decoded reply to this probe clears ConnectionLost in CommunicationsLoop. The
                // probe also catches a swapped unit, because ProcessReceivedMessage compares
                // serial numbers.
                SendMessage(IFC65XXComms.MessageId.READ_SerialNumber);
            }
        }

        #endregion



        #region Commands
        #region Close app
        /// <summary>
        /// Each command is created on first use and then reused; its lambda ignores the command
        /// parameter.
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(
                        param => OnClose() //Action:Execute lamda
                        );
                }
                return _closeCommand;
            }
        }
        #endregion

        #region Connect/Disconnect
        public RelayCommand ConnectCommand
        {
            get
            {
                if (_connectCommand == null)
                {
                    _connectCommand = new RelayCommand(
                        param => OnConnectCommand() //Action:Execute lamda
                        );
                }
                return _connectCommand;
            }
        }
        #endregion

        #region Find the available ports and auto or prompt user to choose port
        public RelayCommand FindCommand
        {
            get
            {
                if (_findCommand == null)
                {
                    _findCommand = new RelayCommand(
                        param => FindUnits(true));
                }
                return _findCommand;
            }
        }
        #endregion

        #region Record Realtime
        public RelayCommand RecordRealtimeCommand
        {
            get
            {
                if (_recordRealtimeCommand == null)
                {
                    _recordRealtimeCommand = new RelayCommand(
                        param => OnRecordRealtimeCommand()
                        );
                }
                return _recordRealtimeCommand;
            }
        }
        #endregion

        #region Open realtime saveto path
        public RelayCommand OpenRealtimePathCommand
        {
            get
            {
                if (_openRealtimePathCommand == null)
                {
                    _openRealtimePathCommand = new RelayCommand(
                        param => OnOpenRealtimePathCommand());
                }
                return _openRealtimePathCommand;
            }
        }
        #endregion

        #region Admin alarm
        public RelayCommand ReadAlarmValues
        {
            get
            {
                if (_readAlarmValues == null)
                {
                    _readAlarmValues = new RelayCommand(
                        param => OnReadAlarmValues()
                        );
                }
                return _readAlarmValues;
            }
        }

        public RelayCommand WriteAlarmValues
        {
            get
            {
                if (_writeAlarmValues == null)
                {
                    _writeAlarmValues = new RelayCommand(
                        param => OnWriteAlarmValues()
                        );
                }
                return _writeAlarmValues;
            }
        }
        #endregion

        #region Graph commands
        public RelayCommand StartPlottingCommand
        {
            get
            {
                if (_startPlottingCommand == null)
                {
                    _startPlottingCommand = new RelayCommand(
                        param => OnStartPlottingCommand()
                        );
                }
                return _startPlottingCommand;
            }
        }

        //3.3.6
        public RelayCommand Graph_ResetZoom
        {
            get
            {
                if (_graph_ResetZoom == null)
                {
                    _graph_ResetZoom = new RelayCommand(
                        param => OnResetZoom());
                }
                return _graph_ResetZoom;
            }
        }

        #endregion

        #endregion

        #region OnCommand methods
        //3.3.6
        public void OnResetZoom()
        {
            if (Logging.IfLogging()) Logging.Info("Presenter.OnResetZoom()");

            // Sent through Mediator; whatever is registered for "Graph_ResetZoom" performs the
            // reset.
            Mediator.NotifyColleagues("Graph_ResetZoom", null);
        }

        /// <summary>
        /// Toggles plotting. Turning it on also asks the graph to clear, so a new trace starts on
        /// an empty chart.
        /// </summary>
        private void OnStartPlottingCommand()
        {
            if (Logging.IfLogging()) Logging.Info("Presenter.OnStartPlottingCommand() Plotting=" + Plotting);

            Plotting = !Plotting;
            if (Plotting)
            {
                Mediator.NotifyColleagues("ClearPlotGraph", null); // Notify graph in window to clear chart
            }
        }


        #region Alarm Command
        /// <summary>
        /// These handlers receive already-parsed values from the alarm tab. Settling times go
        /// straight into AlarmData; percentages go into the _cmp fields, which SendMessage copies
        /// into the live values just before writing them.
        /// </summary>
        public void PressureAllSettlingTime_TextChanged(int timeMS)
        {
            // The cast keeps the low 16 bits, so 70000 ms becomes 4464.
            AlarmData.PressureAllSettlingTime = (UInt16)timeMS;
        }

        public void HighPressureTipPoint_TextChanged(float percent)
        {
            AlarmData.HighPressureTipPoint_cmp = percent;
        }

        public void LowPressureTipPoint_TextChanged(float percent)
        {
            AlarmData.LowPressureTipPoint_cmp = percent;
        }

        public void FlowDelta_TextChanged(float percent)
        {
            AlarmData.FlowDelta_cmp = percent;
        }

        public void FlowSetpointSettlingTime_TextChanged(UInt16 timeMS)
        {
            AlarmData.FlowSetpointSettlingTime = timeMS;
        }

        public void HighFlowTripPoint_TextChanged(float percent)
        {
            AlarmData.HighFlowTripPoint_cmp = percent;
        }

        public void LowFlowTripPoint_TextChanged(float percent)
        {
            AlarmData.LowFlowTripPoint_cmp = percent;
        }

        public void HighLowSettlingTime_TextChanged(int timeMS)
        {
            AlarmData.HighLowSettlingTime = (UInt16)timeMS;
        }
        #endregion


        /// <summary>
        /// Queues the full set of reads for a new connection: identity text, live readings and
        /// fault bits. Admin mode adds the sensor and actuator serials, firmware number, hardware
        /// revision and DP zero; admin or magic mode adds pressure 2 and valve position. It only
        /// queues; replies are decoded later on the communications thread.
        /// </summary>
        private void ReadConnectedValues()
        {
            if (Logging.IfLogging()) Logging.Info("Presenter.ReadConnectedValues()");

            if (CommsEnabled)
            {
                // Queued first, so the unit's identity is checked before anything else is decoded.
                SendMessage(IFC65XXComms.MessageId.READ_SerialNumber);

                if (AdminMode)
                {
                    SendMessage(IFC65XXComms.MessageId.READ_Pressure1SerialNumber);
                    SendMessage(IFC65XXComms.MessageId.READ_Pressure2SerialNumber);
                    SendMessage(IFC65XXComms.MessageId.READ_ActuatorSerialNumber);

                    SendMessage(IFC65XXComms.MessageId.READ_FirmwareNum);
                    SendMessage(IFC65XXComms.MessageId.READ_HdwrRevLevel);
                }

                SendMessage(IFC65XXComms.MessageId.READ_SoftwareRevLevel);
                SendMessage(IFC65XXComms.MessageId.READ_ManufModelNumber);


                SendMessage(IFC65XXComms.MessageId.READ_SetPoint);
                SendMessage(IFC65XXComms.MessageId.READ_Flow);
                SendMessage(IFC65XXComms.MessageId.READ_Pressure1);
                SendMessage(IFC65XXComms.MessageId.READ_RezeroActive);

                SendMessage(IFC65XXComms.MessageId.READ_FaultLeds);

                // Magic mode adds only these two readings; DP zero below stays admin-only.
                if (AdminMode || MagicMode)
                {
                    SendMessage(IFC65XXComms.MessageId.READ_Pressure2);
                    SendMessage(IFC65XXComms.MessageId.READ_ValvePos);
                }

                if (AdminMode)
                {
                    SendMessage(IFC65XXComms.MessageId.READ_DPZero);
                }
            }
        }

        /// <summary>
        /// Queues one batch of live readings; ConnectedLoop calls it about once a second. The batch
        /// ends with READ_RezeroActive or READ_FaultLeds, alternating between calls, and records
        /// that id in mLastMessageInUpdate so ProcessReceivedMessage knows when the batch is
        /// complete. Nothing is queued while the connection is flagged as lost, which leaves the
        /// link to the timer's probe.
        /// </summary>
        public void UpdateValues()
        {
            if (ConnectionLost == true) return;

            SendMessage(IFC65XXComms.MessageId.READ_SetPoint);
            SendMessage(IFC65XXComms.MessageId.READ_Flow);
            SendMessage(IFC65XXComms.MessageId.READ_Pressure1);

            if (AdminMode || MagicMode)
            {
                SendMessage(IFC65XXComms.MessageId.READ_Pressure2);
                SendMessage(IFC65XXComms.MessageId.READ_ValvePos);
            }

            if (AdminMode)
            {
                SendMessage(IFC65XXComms.MessageId.READ_DPZero);
            }

            // Starting from false, the first call ends with READ_FaultLeds, the second with
            // READ_RezeroActive, and so on.
            if (mRezeroFaultFlag == true)
            {
                SendMessage(IFC65XXComms.MessageId.READ_RezeroActive);
                mLastMessageInUpdate = IFC65XXComms.MessageId.READ_RezeroActive;
            }
            else
            {
                SendMessage(IFC65XXComms.MessageId.READ_FaultLeds);
                mLastMessageInUpdate = IFC65XXComms.MessageId.READ_FaultLeds;
            }

            mRezeroFaultFlag = !mRezeroFaultFlag;
        }
        #endregion

        #region administrator methods

        /// <summary>
        /// Queues reads of all sixteen alarm settings, then names the last one as the reply after
        /// which CommunicationsLoop calls AlarmData.Update.
        /// </summary>
        private void OnReadAlarmValues()
        {
            if (Logging.IfLogging()) Logging.Info("Presenter.OnReadAlarmValues()");

            SendMessage(IFC65XXComms.MessageId.READ_AlarmEnable);
            SendMessage(IFC65XXComms.MessageId.READ_AlarmRelayPolarity);
            SendMessage(IFC65XXComms.MessageId.READ_AlarmSettlingTime);
            SendMessage(IFC65XXComms.MessageId.READ_RezeroFaultEnable);
            SendMessage(IFC65XXComms.MessageId.READ_PressureFaultsEnable);
            SendMessage(IFC65XXComms.MessageId.READ_InletPressureAlarmEnable);
            SendMessage(IFC65XXComms.MessageId.READ_HighPressureTipPoint);
            SendMessage(IFC65XXComms.MessageId.READ_LowPressureTipPoint);
            SendMessage(IFC65XXComms.MessageId.READ_SetpointNotFlowAlarmEnable);
            SendMessage(IFC65XXComms.MessageId.READ_FlowAlarmEnable);
            SendMessage(IFC65XXComms.MessageId.READ_FlowDelta);
            SendMessage(IFC65XXComms.MessageId.READ_FlowSetpointSettlingTime);
            SendMessage(IFC65XXComms.MessageId.READ_HighFlowTripPoint);
            SendMessage(IFC65XXComms.MessageId.READ_LowFlowTripPoint);
            SendMessage(IFC65XXComms.MessageId.READ_HighLowSettlingTime);
            SendMessage(IFC65XXComms.MessageId.READ_AlarmRelayEnable);

            // CommunicationsLoop compares this value with the id of each decoded reply.
            AlarmData.UpdateNeeded = IFC65XXComms.MessageId.READ_AlarmRelayEnable;
        }

        /// <summary>
        /// Queues writes of all sixteen alarm settings, in the same order as the reads and with
        /// values from AlarmData. The acknowledgement of the last write is marked as the point to
        /// call AlarmData.Update.
        /// </summary>
        private void OnWriteAlarmValues()
        {
            if (Logging.IfLogging()) Logging.Info("Presenter.OnWriteAlarmValues()");

            SendMessage(IFC65XXComms.MessageId.WRITE_AlarmEnable);
            SendMessage(IFC65XXComms.MessageId.WRITE_AlarmRelayPolarity);
            SendMessage(IFC65XXComms.MessageId.WRITE_AlarmSettlingTime);
            SendMessage(IFC65XXComms.MessageId.WRITE_RezeroFaultEnable);
            SendMessage(IFC65XXComms.MessageId.WRITE_PressureFaultsEnable);
            SendMessage(IFC65XXComms.MessageId.WRITE_InletPressureAlarmEnable);
            SendMessage(IFC65XXComms.MessageId.WRITE_HighPressureTipPoint);
            SendMessage(IFC65XXComms.MessageId.WRITE_LowPressureTipPoint);
            SendMessage(IFC65XXComms.MessageId.WRITE_SetpointNotFlowAlarmEnable);
            SendMessage(IFC65XXComms.MessageId.WRITE_FlowAlarmEnable);
            SendMessage(IFC65XXComms.MessageId.WRITE_FlowDelta);
            SendMessage(IFC65XXComms.MessageId.WRITE_FlowSetpointSettlingTime);
            SendMessage(IFC65XXComms.MessageId.WRITE_HighFlowTripPoint);
            SendMessage(IFC65XXComms.MessageId.WRITE_LowFlowTripPoint);
            SendMessage(IFC65XXComms.MessageId.WRITE_HighLowSettlingTime);
            SendMessage(IFC65XXComms.MessageId.WRITE_AlarmRelayEnable);

            AlarmData.UpdateNeeded = IFC65XXComms.MessageId.WRITE_AlarmRelayEnable;
        }
        #endregion

        #region Connect/Disconnect methods
        /// <summary>
        /// Handles the Connect/Disconnect button. When not connected and no forced disconnect is
        /// pending, it probes the selected port for a serial number and, on success, starts the
        /// connected thread. Otherwise it stops any recording, clears the connection flags, stops
        /// the communications thread and blanks the screen.
        /// </summary>
        void OnConnectCommand()
        {
            if (Logging.IfLogging()) Logging.Info("Presenter.OnConnectCommand() Connected=" + Connected);

            // A pending ForceDisconnect sends the press down the disconnect path even when
            // Connected is already false.
            if (!Connected && !ForceDisconnect)
            {
                try
                {
                    // The button shows Disconnect during the attempt and goes back to Connect if
                    // the attempt fails.
                    SetConnectButtonText(false);

                    //selected unit is: "COM1","COM2",...,"COM#" followed by the serial number but parse for just the comport
                    string temp = SelectedUnit; //"COMX - serial"
                    // SelectedUnit is either "COMx - serial" or a bare port name. At most the
                    // first 5 characters are taken and trimmed, so "COM3 - 123456" gives "COM3"
                    // and "COM12 - 123456" gives "COM12".
                    int find_space = Math.Min(temp.Length, 5); //get "COM#" if string size is 0 return 0, max 5
                    SelectedComport = temp.Substring(0, find_space).Trim(); //get only the COM string!!!!

                    {
                        // The probe opens the port, reads the serial number synchronously with
                        // ReadSerialNumber1 and closes the port again. CommunicationsLoop keeps
                        // and reuses this object.
                        UUT_Comms = new IFC65XXComms(SelectedComport, 19200, Parity.None, 8, StopBits.One);
                        UUT_Comms.Open();
                        // The port is closed again after this probe, even when it throws.
                        // CommunicationsLoop reopens the same object later.
                        try
                        {
                            SerialNumber = UUT_Comms.ReadSerialNumber1();
                        }
                        finally
                        {
                            UUT_Comms.Close();
                        }
                    }

                    // A null serial number means the probe got no answer, and SerialNumber itself
                    // becomes null. An exception in the probe goes to the catch below and also
                    // leaves Connected false.
                    Connected = SerialNumber != null ? true : false;
                    if (Connected)
                    {
                        //Base enable/disable
                        FindButtonEnabled = false;

                        ConnectionLedText = string.Format(mConnectedText, SerialNumber); //set online and display connected Unit
                        // Stored so ProcessReceivedMessage can detect a different unit answering
                        // later.
                        ConnectedSerialNumber = SerialNumber; //Save so when refreshed, if new unit is connected will know to refresh itself

                        if (Logging.IfLogging()) Logging.Info("Presenter.OnConnectCommand() Connected on " + SelectedComport + " " + SerialNumber + "!");

                        // Started only after Connected is set, because ConnectedLoop runs while
                        // Connected stays true and CommunicationsLoop waits for it.
                        StartConnectedThread(); //Must be started last and separate thread
                    }
                }
                catch (Exception e)
                {
                    if (Logging.IfLogging()) Logging.Error("OnConnectCommand() " + e.Message);
                    Connected = false; //Still not connected
                }

                // Reached both when the probe found no serial number and when it threw; the button
                // goes back to Connect.
                if (!Connected)
                {
                    MessageBox.Show("Not able to connect to unit on " + SelectedComport, "Connect"); //1.0.1.4
                    SetConnectButtonText(true);
                }
            }
            else
            {
                try
                {
                    SetConnectButtonText(true);

                    // Stops an active recording; while RecordingToCSV is true,
                    // OnRecordRealtimeCommand only resets the recording state.
                    if (RecordingToCSV)
                    {
                        OnRecordRealtimeCommand(); //does not send a message
                    }

                    ConnectionLedText = mNotConnectedText; //(offline)
                    // Clearing Connected ends ConnectedLoop's sampling loop;
                    // StopCommunicationsThread then ends the communications thread.
                    Connected = false;
                    ConnectionLost = false;
                    FindButtonEnabled = true; //Not connected so enable find

                    StopCommunicationsThread();

                    ClearValues();
                    Mediator.NotifyColleagues("ClearPlotGraph", null); // Notify graph in window to clear chart
                }
                catch (Exception e)
                {
                    if (Logging.IfLogging()) Logging.Error("OnConnectCommand() " + e.Message);
                }
                System.Threading.Thread.Sleep(100);
                // Clears any forced disconnect, so the next press takes the connect path.
                ForceDisconnect = false;
            }
        }

        /// <summary>
        /// Runs ConnectedLoop on a named background thread.
        /// </summary>
        void StartConnectedThread()
        {
            if (Logging.IfLogging()) Logging.Info(string.Format("ConnectedThread() Start thread: {0}", DateTime.Now.ToString("F")));
            mConnectedThread = new Thread(new ThreadStart(ConnectedLoop));
            mConnectedThread.IsBackground = true;
            mConnectedThread.Name = "ConnectedThread";
            mConnectedThread.Start();
        }

        bool mMagicMode = false;
        /// <summary>
        /// The unit-swap case in ProcessReceivedMessage sets this; a normal disconnect from
        /// OnConnectCommand does not. When set, ConnectedLoop runs its reset-and-rescan path, and
        /// the button takes the disconnect path until the flag is cleared.
        /// </summary>
        public bool ForceDisconnect { get; set; }


        /// <summary>
        /// Body of the connected thread; it lives for one session. It creates the alive timer and
        /// starts the communications thread. Then, every 50 ms, it checks whether another whole
        /// second has passed since it started and, if so, queues a batch through UpdateValues. When
        /// Connected turns false, it closes the timer, waits up to 5 s for the port to close, and
        /// on a forced disconnect resets the screen and asks for a rescan.
        /// </summary>
        private void ConnectedLoop()
        {
            if (Logging.IfLogging()) Logging.Info("ConnectedLoop() thread: " + Thread.CurrentThread.ManagedThreadId);

            ConnectionLost = false;

            mAliveTimer = new ConnectionTimer(new TimerCallback(ReceiveMessageTimerElapsed)); //2.0.0.1

            StartCommunicationsThread();

            // Gives CommunicationsLoop a second to queue its initial requests and open the port
            // before the first timed batch.
            System.Threading.Thread.Sleep(1000); //sleep before trying to read
            long start_ticks = DateTime.Now.Ticks;
            long prev_time = 1;

            while (Connected)
            {
                long curr_ticks = DateTime.Now.Ticks;

                //Elapsed time since start
                TimeSpan delta = new TimeSpan(curr_ticks - start_ticks);
                // prev_time counts whole seconds starting at 1: the first batch goes out once 1 s
                // has passed, the next at 2 s, and so on. If the thread falls behind, say to 3.5 s
                // with prev_time at 2, the next passes (50 ms apart) each send a batch until
                // prev_time reaches 4.
                if (delta.TotalSeconds >= prev_time)
                {
                    prev_time++; //elapse time between messages
                                 //Widget trending
                    if (mUpdateValues)
                    {
                        //Add a new plot point to plot queue ALL value are now updated
                        if (mUpdateValuesTime != 0)
                        {
                            // A nonzero time here means the previous batch's closing reply had not
                            // been handled by the time this batch starts. A time-only point is
                            // queued in its place so the plot still marks that second.
                            PlotPoint pp = new PlotPoint(mUpdateValuesTime);
                            PlotPoints.Enqueue(pp);
                        }

                        UpdateValues(); //Sends the command

                        // Stamped after queuing; the reply that closes this batch uses this value
                        // for its plot point.
                        mUpdateValuesTime = curr_ticks;
                    }
                }

                // The 50 ms poll limits how late a batch can start after its second boundary.
                System.Threading.Thread.Sleep(50);
            }

            // With the field set to null, any later ReceiveMessageTimerElapsed call returns at
            // once.
            if (mAliveTimer != null) mAliveTimer.Close(); //2.0.0.1
            mAliveTimer = null;

            int cnt;
            // Waits up to 100 × 50 ms = 5 s for CommunicationsLoop to close the port; cnt is
            // logged to show how long the wait took.
            for (cnt = 0; cnt < 100; cnt++)
            {
                if (UUT_Comms == null) break;
                System.Threading.Thread.Sleep(50);
            }

            if (Logging.IfLogging()) Logging.Info("ConnectedLoop() ForceDisconnect=true UUT_Comms==null? " + ((UUT_Comms == null) ? true : false) + " wait=" + cnt);
            // Only the unit-swap path in ProcessReceivedMessage sets ForceDisconnect, so only that
            // path reaches this cleanup.
            if (ForceDisconnect)
            {
                ForceDisconnect = false;
                SetConnectButtonText(true);

                // Clears the dropdown and requests a rescan so the newly attached unit can be
                // chosen.
                Mediator.NotifyColleagues("ClearDroodownList", null); //Notify screen to clear dropdown box before rescan
                if (RecordingToCSV) OnRecordRealtimeCommand(); //stop recording event
                ConnectionLedText = mNotConnectedText; //(offline)
                Connected = false;
                ConnectionLost = false;
                FindButtonEnabled = true; //Not connected so enable find

                ClearValues();
                Mediator.NotifyColleagues("ClearPlotGraph", null); // Notify graph in window to clear chart
                Mediator.NotifyColleagues("RescanForUnits", null); //Rescan and refresh as close the circle
            }

            if (Logging.IfLogging()) Logging.Info("ConnectedLoop() Connect thread exits!");
        }


        #endregion

        #region Clear Values
        /// <summary>
        /// Blanks the identity and reading texts and zeroes the three fault values; their setters
        /// turn off the indicators they drive. The numeric *_val fields keep their last values.
        /// PressureTwo, ValvePos and FlowDPReZero parse their text back into a number, and an empty
        /// string fails that parse.
        /// </summary>
        public void ClearValues()
        {
            SerialNumber = ""; //Holds user entered Serial number getting write to unit
            // Set back to blank so the next connect accepts whatever serial number it reads.
            ConnectedSerialNumber = BlankSerialNumber;

            HardwareRev = ""; //Not stored in Settings
            SoftwareRev = ""; //Not stored
            FirmwareNum = ""; //Not stored
            ManufModelNumber = ""; //Not stored

            SetPoint = ""; //Not stored
            Flow = ""; //Not stored
            PressureOne = ""; //Not stored
            PressureTwo = ""; //Not stored
            ValvePos = ""; //Not stored
            FlowDPReZero = ""; //Not stored

            RezeroActiveLed = false; //Not stored
            FaultsCommon = 0;
            FaultsDevice = 0;
            FaultsManuf = 0;
        }
        #endregion

        #region Find methods

        /// <summary>
        /// Probes each port that can be opened and returns entries such as "COM3 - 123456" for the
        /// ones that answer with a serial number. Ports that time out or fail are skipped. Returns
        /// null instead of a list if shutdown starts mid-scan.
        /// </summary>
        public ObservableCollection<string> FindConnectedUnits()
        {
            if (Logging.IfLogging()) Logging.Info("FindConnectedUnits()");

            ObservableCollection<string> dropdowns = new ObservableCollection<string>();

            foreach (string portname in FindAvailablePorts())
            {
                if (Logging.IfLogging()) Logging.Info("FindConnectedUnits() Trying port: " + portname);

                if (m_bKill) return null;

                IFC65XXComms comms = null;
                try
                {
                    comms = new IFC65XXComms(portname, 19200, Parity.None, 8, StopBits.One);
                    comms.Open();
                    // Each probe opens the port, reads the serial number synchronously, and closes
                    // the port in the finally block.
                    String serialnum = comms.ReadSerialNumber1();
                    if (serialnum != null) dropdowns.Add(portname + " - " + serialnum); //add to list

                    if (Logging.IfLogging()) Logging.Info("FindConnectedUnits() serial=" + serialnum);
                }
                catch (System.TimeoutException)
                {
                }
                catch (Exception)
                {
                }
                finally
                {
                    comms.Close();
                }
            }

            return dropdowns;
        }

        /// <summary>
        /// Lists openable ports by name only, for use when no unit answers; returns null if
        /// shutdown starts.
        /// </summary>
        public ObservableCollection<string> FindPorts()
        {
            if (Logging.IfLogging()) Logging.Info("FindConnectedUnits()");

            ObservableCollection<string> ports = new ObservableCollection<string>();

            foreach (string portname in FindAvailablePorts())
            {
                if (m_bKill) return null;

                ports.Add(portname);
            }

            return ports;
        }

        /// <summary>
        /// Handles the Find button. It replaces DropDownComlist with the units found. When none
        /// answer, it lists bare port names instead, selects the first entry and, if bWarn is true,
        /// warns the user. The Find button is disabled while the scan runs.
        /// </summary>
        public void FindUnits(bool bWarn)
        {
            FindButtonEnabled = false;

            if (Logging.IfLogging()) Logging.Info("FindUnits()");

            //Do scan first
            if (DropDownComlist != null) // clear DropDownComlist first
            {
                DropDownComlist.Clear();
                DropDownComlist = null;
            }

            DropDownComlist = FindConnectedUnits();
            // A null list means ClosePresenter has started; the method returns with the Find
            // button still disabled.
            if (DropDownComlist == null) return;

            if (DropDownComlist.Count == 0)
            {
                // This fallback list holds bare names such as "COM3"; OnConnectCommand turns them
                // into a port name the same way as full entries.
                DropDownComlist = FindPorts();

                if (DropDownComlist.Count != 0)
                {
                    SelectedUnit = DropDownComlist[0]; //"COM #"
                }

                // The warning appears whenever no unit answered, even if bare ports were listed.
                if (bWarn) MessageBox.Show(
                    "No available units were found!",
                    "Find Units", MessageBoxButton.OK);
            }
            else
            {
                SelectedUnit = DropDownComlist[0]; //"COM #"
            }

            FindButtonEnabled = true;
        }

        /// <summary>
        /// Returns the names from GetPortNames that can actually be opened right now. Each port is
        /// opened and closed once; a port that throws on open, for example because another program
        /// holds it, is removed.
        /// </summary>
        public List<string> FindAvailablePorts()
        {
            //SerialPort.GetPorts() never gives "updated" list! Try and determine real Ports available for open!
            List<string> ports = System.IO.Ports.SerialPort.GetPortNames().ToList(); //this is always stale list of possible com ports!
            // Starts as a copy of all names and removes failures, so stopping early on m_bKill
            // also returns names that were never tested.
            List<string> availports = new List<string>(ports);
            foreach (string portname in ports)
            {
                if (m_bKill) break;

                SerialPort serialPort = new System.IO.Ports.SerialPort(portname);
                try
                {
                    serialPort.Open();

                    if (Logging.IfLogging()) Logging.Info("FindAvailablePorts() " + portname + " available.");
                }
                catch (Exception)
                {
                    availports.Remove(portname); //Don't add so we don't try to query a busy port
                }
                finally
                {
                    serialPort.Close();
                }
            }

            if (Logging.IfLogging()) Logging.Info("FindAvailablePorts() cnt=" + availports.Count);
            return availports;
        }
        #endregion

        private bool mRecordingToCSV = false;
        private double mRecordingTime = 0.0;

        public String CSVRecordingFilename { get; set; }

        #region OnRecordRealtimeCommand

        /// <summary>
        /// Toggles CSV recording. If recording, it stops at once and resets the indices and button
        /// text. Otherwise it builds a file name and shows the recording window, passing this
        /// presenter; recording does not start here.
        /// </summary>
        public void OnRecordRealtimeCommand() //whether to record realtime data to csv file
        {
            if (RecordingToCSV)
            {
                RecordingToCSV_recordingIndex = 0;
                RecordingToCSV_currentIndex = 0;

                StartRecordingRealtimeText = mStartRecordingRealtimeText;
                RecordingToCSV = false;
            }
            else
            {
                TechTool.RealTimeRecordWindow.ChildWindowView d1 = new RealTimeRecordWindow.ChildWindowView();

                string time = BuildRecordRealtimeFilename();
                d1.Show(time, this);
            }
        }

        public int RecordingToCSV_recordingIndex
        {
            get { return _recordingToCSV_recordingIndex; }
            set { _recordingToCSV_recordingIndex = value; }
        }
        public int RecordingToCSV_currentIndex
        {
            get { return _recordingToCSV_currentIndex; }
            set { _recordingToCSV_currentIndex = value; }
        }

        /// <summary>
        /// Turns recording on or off and sets the matching button text. Starting resets the current
        /// index and asks whatever handles "WriteCSVHeader" to write the header before
        /// RecordingToCSV is set.
        /// </summary>
        public void SetRecordRealtimeText(bool start)
        {
            if (start)
            {
                RecordingToCSV_currentIndex = 0;
                Mediator.NotifyColleagues("WriteCSVHeader", null); //Write the PlotDiscription		
                RecordingToCSV = true;
                StartRecordingRealtimeText = mStopRecordingRealtimeText;
            }
            else
            {
                RecordingToCSV = false;
                StartRecordingRealtimeText = mStartRecordingRealtimeText;
            }
        }

        #endregion

        #region Real-time record setup properties


        /// <summary>
        /// Also raises RealtimeDurationEnabled, whose getter returns the inverse of this flag.
        /// </summary>
        public bool RecordRealtimeIndefinitely
        {
            get { return mRecordRealtimeIndefinitely; }
            set
            {
                mRecordRealtimeIndefinitely = value;
                RaisePropertyChangedEvent("RecordRealtimeIndefinitely");
                RaisePropertyChangedEvent("RealtimeDurationEnabled");
            }
        }

        /// <summary>
        /// Every assignment, including the one in the constructor, is saved to settings at once.
        /// </summary>
        public int RealtimeRecordDuration
        {
            get { return mRealtimeRecordDuration; }
            set
            {
                mRealtimeRecordDuration = value;
                RaisePropertyChangedEvent("RealtimeRecordDuration");

                TechTool.Properties.Settings.Default.RealtimeRecordDuration = mRealtimeRecordDuration;
                TechTool.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Raises the change twice: once directly, and once queued at normal priority on the UI
        /// dispatcher, so bindings see it again after the current dispatcher work. Like the
        /// duration, the value is saved on every assignment.
        /// </summary>
        public int RealtimeRecordPeriod
        {
            get { return mRealtimeRecordPeriod; }
            set
            {
                mRealtimeRecordPeriod = value;
                RaisePropertyChangedEvent("RealtimeRecordPeriod");

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    RaisePropertyChangedEvent("RealtimeRecordPeriod");
                }));

                TechTool.Properties.Settings.Default.RealtimeRecordPeriod = value;
                TechTool.Properties.Settings.Default.Save();
            }
        }

        public float RealtimeRecordPeriodLimit
        {
            get { return mRealtimeRecordPeriodLimit; }
            set
            {
                mRealtimeRecordPeriodLimit = value;
                RaisePropertyChangedEvent("RealtimeRecordPeriodLimit");
            }
        }

        public int RealtimeRecordPeriodIntervals
        {
            get { return mRealtimeRecordPeriodIntervals; }
            set
            {
                mRealtimeRecordPeriodIntervals = value;
                RaisePropertyChangedEvent("RealtimeRecordPeriodIntervals");
            }
        }

        /// <summary>
        /// Normalizes and saves the recording folder when it changes. An empty value becomes the
        /// user's documents folder, a trailing backslash is added so file names can be appended
        /// directly, and a folder that does not exist is created. The setter expects a non-null
        /// value.
        /// </summary>
        public string RealtimeSaveToPath
        {
            get { return mRealtimeSaveToPath; }
            set
            {
                if (mRealtimeSaveToPath != value)
                {
                    mRealtimeSaveToPath = value;

                    if (mRealtimeSaveToPath.Length == 0) mRealtimeSaveToPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    // For example, C:\Data becomes C:\Data\, which BuildRecordRealtimeFilename
                    // depends on when it concatenates the path and name.
                    if (mRealtimeSaveToPath[mRealtimeSaveToPath.Length - 1] != '\\') mRealtimeSaveToPath += "\\";

                    if (!Directory.Exists(mRealtimeSaveToPath))
                    {
                        Directory.CreateDirectory(mRealtimeSaveToPath);
                    }

                    TechTool.Properties.Settings.Default.RealtimeSaveToPath = mRealtimeSaveToPath;
                    TechTool.Properties.Settings.Default.Save();


                    RaisePropertyChangedEvent("RealtimeSaveToPath");
                }
            }
        }

        /// <summary>
        /// The getter returns the inverse of RecordRealtimeIndefinitely; the setter ignores
        /// assigned values.
        /// </summary>
        public bool RealtimeDurationEnabled
        {
            get
            {
                if (mRecordRealtimeIndefinitely) return false; else return true;
            }
            set
            { }
        }
        #endregion

        #region RecordCSV time left to record
        /// <summary>
        /// With a duration of 60 and a RecordingTime of 12.5, this gives 47.5. The setter ignores
        /// assignments; the RecordingTime setter raises this change.
        /// </summary>
        public double RecordCSVTimeLeft
        {
            get
            {
                return RealtimeRecordDuration - RecordingTime;
            }
            set
            { }
        }
        #endregion

        #region RecordCSV
        /// <summary>
        /// Builds a name of the form TECHTOOL_RTTRACE_&lt;serial&gt;_&lt;short date with / replaced
        /// by _&gt;_&lt;HHmmss&gt;.csv. It stores the full path in CSVRecordingFilename and returns
        /// the bare name. The date part follows the current culture's short date format.
        /// </summary>
        public string BuildRecordRealtimeFilename()
        {
            StringBuilder sb = new StringBuilder();

            // Each part is padded to two digits, so 9:05:03 gives 090503. DateTime.Now is read
            // separately for each part, and again for the date.
            string strtime = DateTime.Now.Hour.ToString("D2") + DateTime.Now.Minute.ToString("D2") + DateTime.Now.Second.ToString("D2");
            sb.AppendFormat(
                "{0}_{1}_{2}_{3}_{4}.csv",
                "TECHTOOL",
                "RTTRACE",
                SerialNumber,
                DateTime.Now.ToShortDateString().Replace('/', '_'), strtime.Replace(':', '_'));

            // Depends on RealtimeSaveToPath having added the trailing backslash.
            CSVRecordingFilename = mRealtimeSaveToPath + sb.ToString();
            return sb.ToString();
        }

        public bool RecordingToCSV
        {
            get { return mRecordingToCSV; }
            set
            {
                mRecordingToCSV = value;
                RaisePropertyChangedEvent("RecordingToCSV");
            }
        }

        public double RecordingTime
        {
            get { return mRecordingTime; }
            set
            {
                mRecordingTime = value;
                RaisePropertyChangedEvent("RecordingTime");
                RaisePropertyChangedEvent("RecordCSVTimeLeft");
            }
        }

        /// <summary>
        /// Opens the recording folder in Explorer if the folder exists; a failure is logged and
        /// shown in a message box.
        /// </summary>
        public void OnOpenRealtimePathCommand()
        {
            try
            {
                if (Directory.Exists(RealtimeSaveToPath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", RealtimeSaveToPath);
                }
            }
            catch (System.AccessViolationException aexception)
            {
                Logging.Error("OpenRealtimePath*( AccessViolationException: " + aexception.Message);
                MessageBox.Show("Open path failure!\n" + aexception.Message);
            }
            catch (Exception exception)
            {
                Logging.Error("OpenRealtimePath*( Exception: " + exception.Message);
                MessageBox.Show("Open path failure!\n" + exception.Message);
            }
        }
        #endregion

        #region SN

        public string ConnectedSerialNumber
        {
            get { return _connectedSerialNumber; }
            // Assigns only when the value differs and raises no change event.
            set { if (_connectedSerialNumber != value) _connectedSerialNumber = value; }
        }

        /// <summary>
        /// Written by the connect probe, by serial-number replies and by ClearValues; it becomes
        /// null when the probe returns null.
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    RaisePropertyChangedEvent("SerialNumber");
                }
            }
        }

        public string PressureOneSerial
        {
            get { return _pressureOneSerial; }
            set
            {
                if (_pressureOneSerial != value)
                {
                    _pressureOneSerial = value;
                    RaisePropertyChangedEvent("PressureOneSerial");
                }
            }
        }

        public string PressureTwoSerial
        {
            get { return _pressureTwoSerial; }
            set
            {
                if (_pressureTwoSerial != value)
                {
                    _pressureTwoSerial = value;
                    RaisePropertyChangedEvent("PressureTwoSerial");
                }
            }
        }

        public string ActuatorSerial
        {
            get { return _actuatorSerial; }
            set
            {
                if (_actuatorSerial != value)
                {
                    _actuatorSerial = value;
                    RaisePropertyChangedEvent("ActuatorSerial");
                }
            }
        }

        public string HardwareRev
        {
            get { return _hardwareRev; }
            set
            {
                if (_hardwareRev != value)
                {
                    _hardwareRev = value;
                    RaisePropertyChangedEvent("HardwareRev");
                }
            }
        }

        //"FF 02 8E 06 00 00 00 0F 0D"
        public string FirmwareNum
        {
            get { return _firmwareNum; }
            set
            {
                if (_firmwareNum != value)
                {
                    _firmwareNum = value;
                    RaisePropertyChangedEvent("FirmwareNum");
                }
            }
        }

        public string SoftwareRev
        {
            get { return _softwareRev; }
            set
            {
                if (_softwareRev != value)
                {
                    _softwareRev = value;
                    RaisePropertyChangedEvent("SoftwareRev");

                    // SoftwareRevText follows every change of the revision text.
                    SoftwareRevText = string.Format("Current Firmware Version: {0}", value); //Update Home Screen Bottom
                }
            }
        }

        public string SoftwareRevText
        {
            get { return mSoftwareRevText; }
            set
            {
                mSoftwareRevText = value;
                RaisePropertyChangedEvent("SoftwareRevText");
            }
        }

        public string ManufModelNumber
        {
            get { return _manufModelNumber; }
            set
            {
                if (_manufModelNumber != value)
                {
                    _manufModelNumber = value;
                    RaisePropertyChangedEvent("ManufModelNumber");
                }
            }
        }
        #endregion

        #region Real-time Measurements

        /// <summary>
        /// Setting a numeric reading also rebuilds its text with one decimal, so 49.96 becomes
        /// "50.0". The text setter raises a change only when the rounded text differs.
        /// </summary>
        public float SetPoint_val
        {
            get { return _setPoint_val; }
            set { _setPoint_val = value; SetPoint = string.Format("{0:0.0}", _setPoint_val); }
        }
        private float _setPoint_val = 0.0f;

        public string SetPoint
        {
            get { return _setPoint; }
            set
            {
                if (_setPoint != value)
                {
                    _setPoint = value;
                    RaisePropertyChangedEvent("SetPoint");
                }
            }
        }

        public float Flow_val
        {
            get { return _flow_val; }
            set { _flow_val = value; Flow = string.Format("{0:0.0}", Flow_val); }
        }
        private float _flow_val = 0.0f;

        public string Flow
        {
            get { return _flow; }
            set
            {
                if (_flow != value)
                {
                    _flow = value;
                    RaisePropertyChangedEvent("Flow");
                }
            }
        }

        public float PressureOne_val
        {
            get { return _pressureOne_val; }
            set { _pressureOne_val = value; PressureOne = string.Format("{0:0.0}", _pressureOne_val); }
        }
        private float _pressureOne_val = 0.0f;

        public string PressureOne
        {
            get { return _pressureOne; }
            set
            {
                if (_pressureOne != value)
                {
                    _pressureOne = value;
                    RaisePropertyChangedEvent("PressureOne");
                }
            }
        }

        public float PressureTwo_val
        {
            get { return _pressureTwo_val; }
            set { _pressureTwo_val = value; PressureTwo = string.Format("{0:0.0}", _pressureTwo_val); }
        }
        private float _pressureTwo_val = 0.0f;

        /// <summary>
        /// When the text changes, it is parsed back into _pressureTwo_val. Because PressureTwo_val
        /// sets the number before the text, a new value of 12.34 is stored as 12.3, while a value
        /// whose text does not change keeps full precision. Text that fails to parse, such as an
        /// empty string, leaves the number as it was.
        /// </summary>
        public string PressureTwo
        {
            get { return _pressureTwo; }
            set
            {
                if (_pressureTwo != value)
                {
                    _pressureTwo = value;
                    float val;
                    if (float.TryParse(value, out val))
                    {
                        _pressureTwo_val = val;
                    }
                    RaisePropertyChangedEvent("PressureTwo");
                }
            }
        }

        public float ValvePos_val
        {
            get { return _valvePos_val; }
            set { _valvePos_val = value; ValvePos = string.Format("{0:0.0}", _valvePos_val); }
        }
        private float _valvePos_val = 0.0f;

        /// <summary>
        /// Same text-to-number write-back as PressureTwo.
        /// </summary>
        public string ValvePos
        {
            get { return _valvePos; }
            set
            {
                if (_valvePos != value)
                {
                    _valvePos = value;
                    float val;
                    if (float.TryParse(value, out val))
                    {
                        _valvePos_val = val;
                    }
                    RaisePropertyChangedEvent("ValvePos");
                }
            }
        }

        /// <summary>
        /// Shown with four decimals; as with PressureTwo, the text setter parses that text back
        /// into the number.
        /// </summary>
        public float FlowDPReZero_val
        {
            get { return _flowDPReZero_val; }
            set { _flowDPReZero_val = value; FlowDPReZero = string.Format("{0:0.0000}", _flowDPReZero_val); }
        }
        private float _flowDPReZero_val = 0.0f;

        public string FlowDPReZero
        {
            get { return _flowDPReZero; }
            set
            {
                if (_flowDPReZero != value)
                {
                    _flowDPReZero = value;
                    float val;
                    if (float.TryParse(value, out val))
                    {
                        _flowDPReZero_val = val;
                    }
                    RaisePropertyChangedEvent("FlowDPReZero");
                }
            }
        }

        /// <summary>
        /// Rebuilds RezeroActiveLedUid as well, but only when the state changes.
        /// </summary>
        public bool RezeroActiveLed
        {
            get { return _rezeroActiveLed; }
            set
            {
                if (_rezeroActiveLed != value)
                {
                    _rezeroActiveLed = value;
                    RaisePropertyChangedEvent("RezeroActiveLed");

                    RezeroActiveLedUid = "RezeroActiveLed_" + _rezeroActiveLed.ToString();
                }
            }
        }

        public string RezeroActiveLedUid
        {
            get { return mRezeroActiveLedUid; }
            set
            {
                mRezeroActiveLedUid = value;
                RaisePropertyChangedEvent("RezeroActiveLedUid");
            }
        }
        #endregion

        #region Fault indicators
        /// <summary>
        /// Packs nine indicator states into one integer, the first listed in the highest bit:
        /// PressureLowFaultLed is bit 8 and RezeroFaultLed is bit 0. With only those two on, the
        /// code is 0x101 = 257; with only FlowHighFaultLed on, it is 0x20 = 32.
        /// ProcessReceivedMessage stores this code in each full plot point.
        /// </summary>
        public int FaultLEDs
        {
            get
            {
                int led_code = 0;
                led_code <<= 1; led_code |= PressureLowFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= PressureHighFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= FlowLowFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= FlowHighFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= SetpointNotFlowFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= UnderPressureFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= ZeroPressureFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= OverPressureFaultLed == true ? 1 : 0;
                led_code <<= 1; led_code |= RezeroFaultLed == true ? 1 : 0;

                return led_code;
            }
        }

        //2.0.0.2
        //6.2.1 	FAULTS (first byte)
        public int FaultsCommon
        {
            get { return mLedFaultsCommon; }
            // Keeps the low 8 bits and derives the critical flag from them. Since
            // CriticalFaultsLed computes its value on read, this assignment only decides whether a
            // change event is raised.
            set
            {
                mLedFaultsCommon = value & 0xFF;

                //2.0.0.3
                CriticalFaultsLed = mLedFaultsCommon != 0 ? true : false;
            }
        }

        /// <summary>
        /// The getter ignores its backing field: it returns true when any common fault bit is set
        /// or CriticalFaultsManuf is true. The setter only tracks the last common-fault state to
        /// decide when to raise the change.
        /// </summary>
        public bool CriticalFaultsLed
        {
            get { if ((mLedFaultsCommon & 0xFFFF) != 0 || CriticalFaultsManuf == true) return true; else return false; }
            set
            {
                if (_criticalFaultsLed != value)
                {
                    _criticalFaultsLed = value;
                    RaisePropertyChangedEvent("CriticalFaultsLed");
                }
            }
        }

        //6.2.1 	FAULTS (fourth byte)
        public Int32 FaultsDevice
        {
            get { return _faultsDevice; }
            // Stores the masked value but builds the bit array from the value as given. Bit 1
            // drives FlowLowFaultLed, 2 FlowHighFaultLed, 3 SetpointNotFlowFaultLed, 6
            // PressureLowFaultLed and 7 PressureHighFaultLed. For 0x46 (bits 1, 2 and 6), the
            // flow-low, flow-high and pressure-low indicators come on.
            set
            {
                _faultsDevice = value & 0xFF; //Make sure only 8 bits max

                // A BitArray built from an Int32 array puts the value's bit 0 at index 0.
                mLedFaultsDeviceBitArr = new BitArray(new Int32[] { value });

                FlowLowFaultLed = mLedFaultsDeviceBitArr.Get(1); //FLOW_Low_Fault
                FlowHighFaultLed = mLedFaultsDeviceBitArr.Get(2); //FLOW_High_Fault
                SetpointNotFlowFaultLed = mLedFaultsDeviceBitArr.Get(3); //SetPoint_Flow_Fault
                PressureLowFaultLed = mLedFaultsDeviceBitArr.Get(6); //P1_Low_Fault
                PressureHighFaultLed = mLedFaultsDeviceBitArr.Get(7); //P1_High_Fault
            }
        }

        public bool FlowLowFaultLed
        {
            get { return _flowLowFaultLed; }
            set
            {
                if (_flowLowFaultLed != value)
                {
                    _flowLowFaultLed = value;
                    RaisePropertyChangedEvent("FlowLowFaultLed");
                }
            }
        }
        public bool FlowHighFaultLed
        {
            get { return _flowHighFaultLed; }
            set
            {
                if (_flowHighFaultLed != value)
                {
                    _flowHighFaultLed = value;
                    RaisePropertyChangedEvent("FlowHighFaultLed");
                }
            }
        }
        public bool SetpointNotFlowFaultLed
        {
            get { return _setpointNotFlowFaultLed; }
            set
            {
                if (_setpointNotFlowFaultLed != value)
                {
                    _setpointNotFlowFaultLed = value;
                    RaisePropertyChangedEvent("SetpointNotFlowFaultLed");
                }
            }
        }
        public bool PressureLowFaultLed
        {
            get { return _pressureLowFaultLed; }
            set
            {
                if (_pressureLowFaultLed != value)
                {
                    _pressureLowFaultLed = value;
                    RaisePropertyChangedEvent("PressureLowFaultLed");
                }
            }
        }
        public bool PressureHighFaultLed
        {
            get { return _pressureHighFaultLed; }
            set
            {
                if (_pressureHighFaultLed != value)
                {
                    _pressureHighFaultLed = value;
                    RaisePropertyChangedEvent("PressureHighFaultLed");
                }
            }
        }


        //6.2.1 	FAULTS (tenth byte)
        public Int32 FaultsManuf
        {
            get { return _faultsManuf; }
            // Splits the manufacturer fault byte. Any of bits 0 to 3 sets CriticalFaultsManuf, and
            // bits 4 to 7 drive RezeroFaultLed, OverPressureFaultLed, UnderPressureFaultLed and
            // ZeroPressureFaultLed, in that order. For 0x21 (bits 0 and 5), the critical flag and
            // the over-pressure indicator come on.
            set
            {
                _faultsManuf = value;

                mLedManufactureFaultsBitArr = new BitArray(new Int32[] { value });

                CriticalFaultsManuf = (value & 0xF) != 0 ? true : false; //Bits 0~3 (devS_G12_Hw_Fault, devS_G12_CheckSum_Fault, devS_SetPtLimit_Fault, devS_VelocityLimit_Fault)
                                                                         //True if any of these fault are asserted

                RezeroFaultLed = mLedManufactureFaultsBitArr.Get(4); //bit 4
                OverPressureFaultLed = mLedManufactureFaultsBitArr.Get(5);
                UnderPressureFaultLed = mLedManufactureFaultsBitArr.Get(6);
                ZeroPressureFaultLed = mLedManufactureFaultsBitArr.Get(7);
            }
        }

        public bool CriticalFaultsManuf
        {
            get { return _criticalFaultsManuf; }
            set
            {
                if (_criticalFaultsManuf != value)
                {
                    _criticalFaultsManuf = value;
                    RaisePropertyChangedEvent("CriticalFaultsManuf");
                    // CriticalFaultsLed's getter reads this flag too.
                    RaisePropertyChangedEvent("CriticalFaultsLed");
                }
            }
        }

        public bool DeviceCriticalFaultLed
        {
            get { return _deviceCriticalFaultLed; }
            set
            {
                if (_deviceCriticalFaultLed != value)
                {
                    _deviceCriticalFaultLed = value;
                    RaisePropertyChangedEvent("DeviceCriticalFaultLed");
                }
            }
        }

        public bool RezeroFaultLed
        {
            get { return _rezeroFaultLed; }
            set
            {
                if (_rezeroFaultLed != value)
                {
                    _rezeroFaultLed = value;
                    RaisePropertyChangedEvent("RezeroFaultLed");
                }
            }
        }
        public bool OverPressureFaultLed
        {
            get { return _overPressureFaultLed; }
            set
            {
                if (_overPressureFaultLed != value)
                {
                    _overPressureFaultLed = value;
                    RaisePropertyChangedEvent("OverPressureFaultLed");
                }
            }
        }
        public bool UnderPressureFaultLed
        {
            get { return _underPressureFaultLed; }
            set
            {
                if (_underPressureFaultLed != value)
                {
                    _underPressureFaultLed = value;
                    RaisePropertyChangedEvent("UnderPressureFaultLed");
                }
            }
        }
        public bool ZeroPressureFaultLed
        {
            get { return _zeroPressureFaultLed; }
            set
            {
                if (_zeroPressureFaultLed != value)
                {
                    _zeroPressureFaultLed = value;
                    RaisePropertyChangedEvent("ZeroPressureFaultLed");
                }
            }
        }
        #endregion

        #region Check for updates

        public void Defaults()
        {
        }

        #region AlarmData

        /// <summary>
        /// Holds the alarm tab values that SendMessage writes and ProcessReceivedMessage fills; the
        /// constructor creates it once.
        /// </summary>
        public AlarmTabData AlarmData
        {
            get { return mAlarmData; }
            set { mAlarmData = value; }
        }
        private AlarmTabData mAlarmData;

        #endregion
        #endregion

        #region Connection menu controls
        //Connected
        public bool Connected
        {
            get { return m_Connected; }
            // Raises a change on every assignment, even when the value is the same. ConnectedLoop,
            // CommunicationsLoop and OnConnectCommand read it to run or end a session.
            set
            {
                m_Connected = value;
                RaisePropertyChangedEvent("Connected");
            }
        }
        private bool m_Connected = false;

        /// <summary>
        /// ReceiveMessageTimerElapsed sets this when replies stop, and each decoded reply clears
        /// it. While it is true, UpdateValues queues nothing. The warning text follows it.
        /// </summary>
        public bool ConnectionLost
        {
            get { return m_ConnectionLost; }
            set
            {
                m_ConnectionLost = value;
                RaisePropertyChangedEvent("ConnectionLost");
                if (m_ConnectionLost)
                    ConnectionLossWarningText = _ConnectionLossWarningText;
                else
                    ConnectionLossWarningText = _ConnectionLossWarningNone;
            }
        }
        private bool m_ConnectionLost = false;

        public string ConnectionLossWarningText
        {
            get { return mConnectionLossWarningText; }
            set
            {
                mConnectionLossWarningText = value;
                RaisePropertyChangedEvent("ConnectionLossWarningText");
            }
        }

        //MagicModeOrAdminMode
        //1.0.1.4
        #region MagicModeOrAdminMode
        public bool AdminMode { get; set; }

        /// <summary>
        /// MagicMode adds pressure 2 and valve position to the readings. Its change is announced as
        /// MagicModeOrAdminMode, the combined flag. AdminMode raises no change event and is read
        /// from settings in the constructor.
        /// </summary>
        public bool MagicMode
        {
            get { return mMagicMode; }
            set
            {
                mMagicMode = value;
                RaisePropertyChangedEvent("MagicModeOrAdminMode");
            }
        }

        public bool MagicModeOrAdminMode
        {
            get { return mMagicMode || AdminMode; }
            set { }
        }
        #endregion

        //Connect Button
        public string ConnectButtonText
        {
            get { return _connectButtonText; }
            set
            {
                _connectButtonText = value;
                RaisePropertyChangedEvent("ConnectButtonText");
            }
        }

        /// <summary>
        /// true shows the Connect label and false the Disconnect label; the parameter says which
        /// action the button offers, not the current link state.
        /// </summary>
        void SetConnectButtonText(bool connected)
        {
            if (connected)
            {
                ConnectButtonText = mConnectButtonText_Connect;
            }
            else
            {
                ConnectButtonText = mConnectButtonText_Disconnect;
            }
        }

        public string ConnectionLedText
        {
            get { return _connectionText; }
            set
            {
                _connectionText = value;
                RaisePropertyChangedEvent("ConnectionLedText");
            }
        }

        /// <summary>
        /// Setting the list also sets ReadyToConnect, which is true only for a non-null, non-empty
        /// list. Items added to the same collection later do not update it.
        /// </summary>
        public ObservableCollection<string> DropDownComlist //connected units
        {
            get { return _DropDownComlist; }
            set
            {
                _DropDownComlist = value;
                if (DropDownComlist != null)
                {
                    if (DropDownComlist.Count == 0)
                    {
                        ReadyToConnect = false;
                    }
                    else
                    {
                        ReadyToConnect = true;
                    }
                }
                else
                {
                    ReadyToConnect = false;
                }
                RaisePropertyChangedEvent("DropDownComlist");
            }
        }

        private ObservableCollection<string> _DropDownComlist;

        public string SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                _selectedUnit = value;
                RaisePropertyChangedEvent("SelectedUnit");
            }
        }

        public string SelectedComport
        {
            get { return _selectedComport; }
            set
            {
                _selectedComport = value;
                RaisePropertyChangedEvent("SelectedComport");
            }
        }

        public bool ReadyToConnect
        {
            get { return m_ReadyToConnect; }
            set
            {
                m_ReadyToConnect = value;
                RaisePropertyChangedEvent("ReadyToConnect");
            }
        }
        private bool m_ReadyToConnect = false;

        public bool FindButtonEnabled
        {
            get { return m_FindButtonEnabled; }
            set
            {
                m_FindButtonEnabled = value;
                RaisePropertyChangedEvent("FindButtonEnabled");
            }
        }

        /// <summary>
        /// Setting the version also rebuilds the footer text through AppversionText.
        /// </summary>
        public string TechToolVersion
        {
            get { return _techToolVersion; }
            set
            {
                _techToolVersion = value;
                RaisePropertyChangedEvent("TechToolVersion");

                AppversionText = string.Format("SolmeTo© TechTool Version: {0}", value); //Update Home Screen Bottom
            }
        }

        //Options button
        public bool PlottingDefault
        {
            get { return _plottingDefault; }
            // Saved to settings on every assignment, including the load in the constructor.
            set
            {
                _plottingDefault = value;
                RaisePropertyChangedEvent("PlottingDefault");

                Settings.Default.PlottingDefault = _plottingDefault;
                Settings.Default.Save();
            }
        }
        #endregion

        #region Plotting buttons
        public bool Plotting
        {
            get { return _plotting; }
            set
            {
                // Raises no change event of its own; only the button text changes, to Stop
                // Plotting while on and Start Plotting while off.
                _plotting = value;

                if (_plotting)
                {
                    PlottingButtonText = mPlottingButtonText_StopPlotting;
                }
                else
                {
                    PlottingButtonText = mPlottingButtonText_StartPlotting;
                }
            }
        }

        public string PlottingButtonText
        {
            get { return _plottingButtonText; }
            set
            {
                _plottingButtonText = value;
                RaisePropertyChangedEvent("PlottingButtonText");
            }
        }
        #endregion

        #region Additional menu options

        #region flow point plotting
        /// <summary>
        /// Each plot toggle also rebuilds a key such as "PlotFlow_True"; the other four plot
        /// options follow the same pattern.
        /// </summary>
        public bool PlotFlowEnabled
        {
            get { return _plotFlowEnabled; }
            set
            {
                _plotFlowEnabled = value;
                RaisePropertyChangedEvent("PlotFlowEnabled");

                PlotFlowUid = "PlotFlow_" + _plotFlowEnabled.ToString();
            }
        }

        public string PlotFlowUid
        {
            get { return mPlotFlowUid; }
            set
            {
                mPlotFlowUid = value;
                RaisePropertyChangedEvent("PlotFlowUid");
            }
        }

        #endregion

        #region pressure point plotting
        public bool PlotPressureEnabled
        {
            get { return _plotPressureEnabled; }
            set
            {
                _plotPressureEnabled = value;
                RaisePropertyChangedEvent("PlotPressureEnabled");

                PlotPressureUid = "PlotPressure_" + _plotPressureEnabled.ToString();
            }
        }

        public string PlotPressureUid
        {
            get { return mPlotPressureUid; }
            set
            {
                mPlotPressureUid = value;
                RaisePropertyChangedEvent("PlotPressureUid");
            }
        }
        #endregion

        #region pressure 2 point plotting
        public bool PlotPressure2Enabled
        {
            get { return _plotPressure2Enabled; }
            set
            {
                _plotPressure2Enabled = value;
                RaisePropertyChangedEvent("PlotPressure2Enabled");

                PlotPressure2Uid = "PlotPressure2_" + _plotPressure2Enabled.ToString();
            }
        }

        public string PlotPressure2Uid
        {
            get { return mPlotPressure2Uid; }
            set
            {
                mPlotPressure2Uid = value;
                RaisePropertyChangedEvent("PlotPressure2Uid");
            }
        }
        #endregion

        #region valve point plotting
        public bool PlotValvePositionEnabled
        {
            get { return _plotValvePositionEnabled; }
            set
            {
                _plotValvePositionEnabled = value;
                RaisePropertyChangedEvent("PlotValvePositionEnabled");

                PlotValvePositionUid = "PlotValvePosition_" + _plotValvePositionEnabled.ToString();
            }
        }

        public string PlotValvePositionUid
        {
            get { return mPlotValvePositionUid; }
            set
            {
                mPlotValvePositionUid = value;
                RaisePropertyChangedEvent("PlotValvePositionUid");
            }
        }
        #endregion

        #region setpoint plotting
        public bool PlotSetpointEnabled
        {
            get { return _plotSetpointEnabled; }
            set
            {
                _plotSetpointEnabled = value;
                RaisePropertyChangedEvent("PlotSetpointEnabled");

                PlotSetpointUid = "PlotSetpoint_" + _plotSetpointEnabled.ToString();
            }
        }

        public string PlotSetpointUid
        {
            get { return mPlotSetpointUid; }
            set
            {
                mPlotSetpointUid = value;
                RaisePropertyChangedEvent("PlotSetpointUid");
            }
        }
        #endregion

        #endregion
        #region Realtime record CSV

        public string StartRecordingRealtimeText
        {
            get { return _startRecordingRealtimeText; }
            set
            {
                _startRecordingRealtimeText = value;
                RaisePropertyChangedEvent("StartRecordingRealtimeText");
            }
        }

        #endregion

        #region ClosingWindowVisibility
        public Visibility ClosingWindowVisibility
        {
            get { return _closingWindowVisibility; }
            set
            {
                _closingWindowVisibility = value;
                RaisePropertyChangedEvent("ClosingWindowVisibility");
            }
        }
        #endregion

        public string AppversionText
        {
            get { return mAppversionText; }
            set
            {
                // value is used as a composite format string with SoftwareRev as {0}. The text
                // TechToolVersion passes in already has its placeholder filled, so it normally
                // comes through unchanged.
                mAppversionText = string.Format(value, SoftwareRev);
                RaisePropertyChangedEvent("AppversionText");
            }
        }
        private string mAppversionText = "";
    }
}
