/*
 * Holds the alarm settings of an alarm tab as bindable properties and tracks whether any of them
 * differ from a saved baseline. Each setting keeps an edited value and a *_current baseline copy.
 * Float thresholds also keep a *_cmp value, and the dirty check reads that value. Every setter
 * stores its value, raises change notifications, usually refreshes a matching *Uid string such as
 * "AlarmEnable_True", and then recomputes AlarmTabDirty through IsAlarmsDirty. Calling Update
 * copies the edited values into the baselines, which makes them the new reference. Pressure and
 * relay enables are packed into BitArrays that can be read and written either as a ushort mask or
 * as separate bool properties.
 */
namespace TechTool.Model
{
    using System;
    using System.Collections;
    using TechTool.Helpers;
    using static IFC65XXComms;

    public class AlarmTabData : ObservableObject
    {

        /// <summary>
        /// Cached result of the most recent IsAlarmsDirty call; it is read and written only through
        /// AlarmTabDirty.
        /// </summary>
        private bool mDirty;
        private MessageId mUpdateNeeded;
        /// <summary>
        /// Every setter in this class assigns this property after each edit. The change check here
        /// means bound views get a notification only when the flag actually flips from false to
        /// true or back.
        /// </summary>
        public bool AlarmTabDirty
        {
            get
            {
                return this.mDirty;
            }
            set
            {
                if (this.mDirty != value)
                {
                    this.mDirty = value;
                    // RaisePropertyChangedEvent notifies the UI that a specific property has been changed
                    // This way the UI will update whatever value is changed.
                    RaisePropertyChangedEvent("AlarmTabDirty");
                }
            }
        }

        /// <summary>
        /// Plain stored value. Unlike the other properties, setting it raises no change
        /// notification and does not recompute the dirty flag.
        /// </summary>
        public MessageId UpdateNeeded
        {
            get { return mUpdateNeeded; }
            set { mUpdateNeeded = value; }
        }

        /// <summary>
        /// Compares each edited value with its baseline in a fixed order and returns true at the
        /// first mismatch, so later fields are not examined once one differs. Booleans and ushorts
        /// compare exactly. Floats go through IsFloatsEqual at two places: an edited 10.001 against
        /// a baseline of 10.0 scales to 1000 and 1000 and is not dirty, while 10.01 scales to 1001
        /// and is dirty.
        /// </summary>
        private bool IsAlarmsDirty()
        {
            // Fixed at false, so none of the Logging.Info calls below run. When switched to true,
            // the last numbered message logged shows how far the checks got before a mismatch
            // returned.
            bool diagnosing = false;
            if (mAlarmEnable != mAlarmEnable_current)
            {
                return true;
            }
            if (mAlarmRelayPolarityNO != mAlarmRelayPolarityNO_current)
            {
                return true;
            }
            // The baseline of this field starts at 65535 while the edited value starts at 0. Until
            // the first Update, this check therefore reports dirty unless PressureAllSettlingTime
            // was set to 65535.
            if (mPressureAllSettlingTime != mPressureAllSettlingTime_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 1");
            }
            if (mRezeroFault != mRezeroFault_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 2");
            }
            if (mInletPressureAlarmEnable != mInletPressureAlarmEnable_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 3");
            }
            // The float checks use the _cmp value rather than the displayed value. The two match
            // after the display setter runs, but they part ways when only the _cmp setter is
            // called.
            if (IsFloatsEqual(2, mHighPressureTipPoint_cmp, mHighPressureTipPoint_current) == false)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 4");
            }
            if (IsFloatsEqual(2, mLowPressureTipPoint_cmp, mLowPressureTipPoint_current) == false)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 5");
            }
            if (mSetpointNotFlowAlarmEnable != mSetpointNotFlowAlarmEnable_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 6");
            }
            if (IsFloatsEqual(2, mFlowDelta_cmp, mFlowDelta_current) == false)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 7");
            }
            if (mFlowSetpointSettlingTime != mFlowSetpointSettlingTime_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 8");
            }
            if (mFlowAlarmEnable != mFlowAlarmEnable_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 9");
            }
            if (IsFloatsEqual(2, mHighFlowTripPoint_cmp, mHighFlowTripPoint_current) == false)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 10");
            }
            if (IsFloatsEqual(2, mLowFlowTripPoint_cmp, mLowFlowTripPoint_current) == false)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 11");
            }
            if (mHighLowSettlingTime != mHighLowSettlingTime_current)
            {
                return true;
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty 12");
            }
            // Only bits 0 to 3 of the 8-bit pressure arrays are compared, the same range that
            // Update copies. A difference in bits 4 to 7 never marks the tab dirty.
            for (int i = 0; i <= 3; i++)
            {
                if (diagnosing)
                {
                    Logging.Info("IsAlarmsDirty " + (13 + i).ToString());
                }
                if (mPressureAlarmEnableBitArr_current.Get(i) != mPressureAlarmEnableBitArr.Get(i))
                {
                    return true;
                }
            }
            // Walks all 16 relay bits. This includes bit 1 and bits 10 to 15, which no property in
            // this class maps to a named alarm.
            for (int i = 0; i <= (mAlarmRelayEnableBitArr.Length - 1); i++)
            {
                if (diagnosing)
                {
                    Logging.Info("IsAlarmsDirty " + (17 + i).ToString());
                }
                if (mAlarmRelayEnableBitArr_current.Get(i) != mAlarmRelayEnableBitArr.Get(i))
                {
                    return true;
                }
            }
            if (diagnosing)
            {
                Logging.Info("IsAlarmsDirty false");
            }
            return false;
        }


        #region Model Values         
        /// <summary>
        /// Each setting follows the same pattern: edited value, baseline copied in by Update, and a
        /// Uid string rebuilt on every set.
        /// </summary>
        private bool mAlarmEnable;
        private bool mAlarmEnable_current;
        private string mAlarmEnableUid = "";

        /// <summary>
        /// The setter raises its notification and rebuilds the Uid even when the new value equals
        /// the old one. The Uid becomes "AlarmEnable_True" or "AlarmEnable_False".
        /// </summary>
        public bool AlarmEnable
        {
            get
            {
                return this.mAlarmEnable;
            }
            set
            {
                this.mAlarmEnable = value;
                RaisePropertyChangedEvent("AlarmEnable");
                // The Uid is assigned through its property rather than the field, so its own
                // change notification fires too.
                AlarmEnableUid = "AlarmEnable_" + mAlarmEnable.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        /// <summary>
        /// Setting this raises a notification every time; nothing here checks the value or keeps it
        /// in step with AlarmEnable except that setter.
        /// </summary>
        public string AlarmEnableUid
        {
            get
            {
                return mAlarmEnableUid;
            }
            set
            {
                mAlarmEnableUid = value;
                RaisePropertyChangedEvent("AlarmEnableUid");
            }
        }

        /// <summary>
        /// Only the NO side has a baseline. NC is always kept as the negation of NO, so comparing
        /// NO alone detects a change made through either property.
        /// </summary>
        private bool mAlarmRelayPolarityNO;
        private bool mAlarmRelayPolarityNO_current;
        private string mAlarmRelayPolarityNOUid = "";

        /// <summary>
        /// This setter and the NC setter write each other's backing field directly. If either went
        /// through the other's property setter instead, the two setters would call each other
        /// without end.
        /// </summary>
        public bool AlarmRelayPolarityNO
        {
            get
            {
                return this.mAlarmRelayPolarityNO;
            }
            set
            {
                this.mAlarmRelayPolarityNO = value;
                this.mAlarmRelayPolarityNC = !value;
                // Both notifications and both Uids are refreshed, because one assignment changes
                // both values.
                RaisePropertyChangedEvent("AlarmRelayPolarityNO");
                RaisePropertyChangedEvent("AlarmRelayPolarityNC");
                AlarmRelayPolarityNOUid = "AlarmRelayPolarityNO_" + mAlarmRelayPolarityNO.ToString();
                AlarmRelayPolarityNCUid = "AlarmRelayPolarityNC_" + mAlarmRelayPolarityNC.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        public string AlarmRelayPolarityNOUid
        {
            get
            {
                return mAlarmRelayPolarityNOUid;
            }
            set
            {
                mAlarmRelayPolarityNOUid = value;
                RaisePropertyChangedEvent("AlarmRelayPolarityNOUid");
            }
        }

        private bool mAlarmRelayPolarityNC;
        private string mAlarmRelayPolarityNCUid = "";

        /// <summary>
        /// Mirror of the AlarmRelayPolarityNO setter. Setting NC to true stores NO as false, and
        /// IsAlarmsDirty picks this up through the NO comparison.
        /// </summary>
        public bool AlarmRelayPolarityNC
        {
            get
            {
                return this.mAlarmRelayPolarityNC;
            }
            set
            {
                this.mAlarmRelayPolarityNC = value;
                this.mAlarmRelayPolarityNO = !value;
                RaisePropertyChangedEvent("AlarmRelayPolarityNO");
                RaisePropertyChangedEvent("AlarmRelayPolarityNC");
                AlarmRelayPolarityNOUid = "AlarmRelayPolarityNO_" + mAlarmRelayPolarityNO.ToString();
                AlarmRelayPolarityNCUid = "AlarmRelayPolarityNC_" + mAlarmRelayPolarityNC.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        public string AlarmRelayPolarityNCUid
        {
            get
            {
                return mAlarmRelayPolarityNCUid;
            }
            set
            {
                mAlarmRelayPolarityNCUid = value;
                RaisePropertyChangedEvent("AlarmRelayPolarityNCUid");
            }
        }

        /// <summary>
        /// The baseline is initialised to 65535 rather than 0, unlike the other baselines in this
        /// class.
        /// </summary>
        private ushort mPressureAllSettlingTime;
        private ushort mPressureAllSettlingTime_current = 65535;

        /// <summary>
        /// A numeric setting, so it has no Uid string. It still raises its notification and
        /// recomputes the dirty flag on every set.
        /// </summary>
        public ushort PressureAllSettlingTime
        {
            get
            {
                return this.mPressureAllSettlingTime;
            }
            set
            {
                this.mPressureAllSettlingTime = value;
                RaisePropertyChangedEvent("PressureAllSettlingTime");
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private bool mRezeroFault;
        private bool mRezeroFault_current;
        private string mRezeroFaultEnableUid = "";

        /// <summary>
        /// Backed by mRezeroFault and compared as such in IsAlarmsDirty. The Uid prefix follows the
        /// property name, "RezeroFaultEnable_".
        /// </summary>
        public bool RezeroFaultEnable
        {
            get
            {
                return this.mRezeroFault;
            }
            set
            {
                this.mRezeroFault = value;
                RaisePropertyChangedEvent("RezeroFaultEnable");
                RezeroFaultEnableUid = "RezeroFaultEnable_" + mRezeroFault.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        public string RezeroFaultEnableUid
        {
            get
            {
                return mRezeroFaultEnableUid;
            }
            set
            {
                mRezeroFaultEnableUid = value;
                RaisePropertyChangedEvent("RezeroFaultEnableUid");
            }
        }

        /// <summary>
        /// Eight bits each. Bits 0, 1 and 2 are bound to the zero, under and over pressure
        /// properties.
        /// </summary>
        private BitArray mPressureAlarmEnableBitArr = new BitArray(8);
        private BitArray mPressureAlarmEnableBitArr_current = new BitArray(8);

        /// <summary>
        /// Exposes the pressure enable bits as one mask. For example, with bits 0 and 2 set it
        /// reads as 5, and writing 5 sets the zero and over pressure flags and clears under
        /// pressure.
        /// </summary>
        public ushort PressureFaultsEnable
        {
            get
            {
                // The 8-bit array fills only the first byte of this buffer and the rest stay zero.
                // ToUInt16 reads the first two bytes, so the result is always at most 255. With
                // bits 0 and 2 set, the first byte is 5 and the second is 0, giving 5 on a
                // little-endian host.
                byte[] bytes = new byte[7];
                mPressureAlarmEnableBitArr.CopyTo(bytes, 0);
                return BitConverter.ToUInt16(bytes, 0);
            }
            set
            {
                // The ushort is widened to an int, which yields a 32-bit BitArray with bit 0 as
                // the least significant bit. Only bits 0 to 2 are read, so a value of 6 gives zero
                // false, under true and over true, and a higher bit such as 8 is ignored.
                BitArray PressureFaultsEnableBits = new BitArray(new int[] { value });
                // Each per-bit setter raises its own notifications and recomputes the dirty flag,
                // so this block recomputes it four times in total. No notification is raised for
                // PressureFaultsEnable itself.
                this.PressureAlarmEnable_ZeroPressure = PressureFaultsEnableBits.Get(0);
                this.PressureAlarmEnable_UnderPressure = PressureFaultsEnableBits.Get(1);
                this.PressureAlarmEnable_OverPressure = PressureFaultsEnableBits.Get(2);
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Reads and writes bit 0 of the shared pressure array, so the change shows in
        /// PressureFaultsEnable at once.
        /// </summary>
        public bool PressureAlarmEnable_ZeroPressure
        {
            get
            {
                return mPressureAlarmEnableBitArr.Get(0);
            }
            set
            {
                mPressureAlarmEnableBitArr.Set(0, value);
                RaisePropertyChangedEvent("PressureAlarmEnable_ZeroPressure");
                PressureAlarmEnable_ZeroPressureUid = "PressureAlarmEnable_ZeroPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mPressureAlarmEnable_ZeroPressureUid = "";

        public string PressureAlarmEnable_ZeroPressureUid
        {
            get
            {
                return mPressureAlarmEnable_ZeroPressureUid;
            }
            set
            {
                mPressureAlarmEnable_ZeroPressureUid = value;
                RaisePropertyChangedEvent("PressureAlarmEnable_ZeroPressureUid");
            }
        }

        /// <summary>
        /// Bit 1 of the shared pressure array. Its Uid and dirty handling work like the zero
        /// pressure flag.
        /// </summary>
        public bool PressureAlarmEnable_UnderPressure
        {
            get
            {
                return mPressureAlarmEnableBitArr.Get(1);
            }
            set
            {
                mPressureAlarmEnableBitArr.Set(1, value);
                RaisePropertyChangedEvent("PressureAlarmEnable_UnderPressure");
                PressureAlarmEnable_UnderPressureUid = "PressureAlarmEnable_UnderPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mPressureAlarmEnable_UnderPressureUid = "";

        public string PressureAlarmEnable_UnderPressureUid
        {
            get
            {
                return mPressureAlarmEnable_UnderPressureUid;
            }
            set
            {
                mPressureAlarmEnable_UnderPressureUid = value;
                RaisePropertyChangedEvent("PressureAlarmEnable_UnderPressureUid");
            }
        }

        /// <summary>
        /// Bit 2 of the shared pressure array, the highest bit that the PressureFaultsEnable setter
        /// reads.
        /// </summary>
        public bool PressureAlarmEnable_OverPressure
        {
            get
            {
                return mPressureAlarmEnableBitArr.Get(2);
            }
            set
            {
                mPressureAlarmEnableBitArr.Set(2, value);
                RaisePropertyChangedEvent("PressureAlarmEnable_OverPressure");
                PressureAlarmEnable_OverPressureUid = "PressureAlarmEnable_OverPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mPressureAlarmEnable_OverPressureUid = "";

        public string PressureAlarmEnable_OverPressureUid
        {
            get
            {
                return mPressureAlarmEnable_OverPressureUid;
            }
            set
            {
                mPressureAlarmEnable_OverPressureUid = value;
                RaisePropertyChangedEvent("PressureAlarmEnable_OverPressureUid");
            }
        }

        /// <summary>
        /// Inlet pressure enable, with the usual edited value, baseline and Uid.
        /// </summary>
        private bool mInletPressureAlarmEnable;
        private bool mInletPressureAlarmEnable_current;
        private string mInletPressureAlarmEnableUid = "";

        /// <summary>
        /// The setter rebuilds the Uid as "InletPressureAlarmEnable_True" or "_False" and then
        /// recomputes the dirty flag.
        /// </summary>
        public bool InletPressureAlarmEnable
        {
            get
            {
                return this.mInletPressureAlarmEnable;
            }
            set
            {
                this.mInletPressureAlarmEnable = value;
                RaisePropertyChangedEvent("InletPressureAlarmEnable");
                InletPressureAlarmEnableUid = "InletPressureAlarmEnable_" + mInletPressureAlarmEnable.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        public string InletPressureAlarmEnableUid
        {
            get
            {
                return mInletPressureAlarmEnableUid;
            }
            set
            {
                mInletPressureAlarmEnableUid = value;
                RaisePropertyChangedEvent("InletPressureAlarmEnableUid");
            }
        }


        /// <summary>
        /// Three values per threshold: the displayed value, the baseline, and the _cmp value that
        /// IsAlarmsDirty compares against the baseline.
        /// </summary>
        private float mHighPressureTipPoint;
        private float mHighPressureTipPoint_current;
        private float mHighPressureTipPoint_cmp;

        /// <summary>
        /// Setting the display value also overwrites _cmp, so the two stay in step.
        /// </summary>
        public float HighPressureTipPoint
        {
            get
            {
                return this.mHighPressureTipPoint;
            }
            set
            {
                this.mHighPressureTipPoint = value;
                this.mHighPressureTipPoint_cmp = value;
                RaisePropertyChangedEvent("HighPressureTipPoint");

                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Changes only the value the dirty check reads. The displayed HighPressureTipPoint and its
        /// notification are left untouched.
        /// </summary>
        public float HighPressureTipPoint_cmp
        {
            get { return this.mHighPressureTipPoint_cmp; }
            set
            {
                this.mHighPressureTipPoint_cmp = value;
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Same three-value layout as the high pressure threshold.
        /// </summary>
        private float mLowPressureTipPoint;
        private float mLowPressureTipPoint_current;
        private float mLowPressureTipPoint_cmp;

        /// <summary>
        /// Writes both the displayed and the _cmp value, like HighPressureTipPoint.
        /// </summary>
        public float LowPressureTipPoint
        {
            get
            {
                return this.mLowPressureTipPoint;
            }
            set
            {
                this.mLowPressureTipPoint = value;
                this.mLowPressureTipPoint_cmp = value;
                RaisePropertyChangedEvent("LowPressureTipPoint");

                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        /// <summary>
        /// Changes only the compared value. No change notification is raised for it.
        /// </summary>
        public float LowPressureTipPoint_cmp
        {
            get { return this.mLowPressureTipPoint_cmp; }
            set
            {
                this.mLowPressureTipPoint_cmp = value;
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Boolean enable with a baseline and a Uid string; the dirty check compares it exactly.
        /// </summary>
        private bool mSetpointNotFlowAlarmEnable;
        private bool mSetpointNotFlowAlarmEnable_current;
        private string mSetpointNotFlowAlarmEnableUid = "";

        public bool SetpointNotFlowAlarmEnable
        {
            get
            {
                return this.mSetpointNotFlowAlarmEnable;
            }
            set
            {
                this.mSetpointNotFlowAlarmEnable = value;
                RaisePropertyChangedEvent("SetpointNotFlowAlarmEnable");
                SetpointNotFlowAlarmEnableUid = "SetpointNotFlowAlarmEnable_" + mSetpointNotFlowAlarmEnable.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        public string SetpointNotFlowAlarmEnableUid
        {
            get
            {
                return mSetpointNotFlowAlarmEnableUid;
            }
            set
            {
                mSetpointNotFlowAlarmEnableUid = value;
                RaisePropertyChangedEvent("SetpointNotFlowAlarmEnableUid");
            }
        }



        /// <summary>
        /// Three-value float threshold. Update takes its baseline from mFlowDelta, the displayed
        /// value.
        /// </summary>
        private float mFlowDelta;
        private float mFlowDelta_current;
        private float mFlowDelta_cmp;

        /// <summary>
        /// Keeps _cmp equal to the displayed value, so the dirty check follows what the user edits
        /// here.
        /// </summary>
        public float FlowDelta
        {
            get
            {
                return this.mFlowDelta;
            }
            set
            {
                this.mFlowDelta = value;
                this.mFlowDelta_cmp = value;
                RaisePropertyChangedEvent("FlowDelta");

                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        /// <summary>
        /// Adjusts only the compared value, without a change notification.
        /// </summary>
        public float FlowDelta_cmp
        {
            get { return this.mFlowDelta_cmp; }
            set
            {
                this.mFlowDelta_cmp = value;
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Numeric setting without a Uid. Its baseline starts at 0, the same as the edited value.
        /// </summary>
        private ushort mFlowSetpointSettlingTime;
        private ushort mFlowSetpointSettlingTime_current;

        public ushort FlowSetpointSettlingTime
        {
            get
            {
                return this.mFlowSetpointSettlingTime;
            }
            set
            {
                this.mFlowSetpointSettlingTime = value;
                RaisePropertyChangedEvent("FlowSetpointSettlingTime");
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Boolean enable with a baseline and a Uid string.
        /// </summary>
        private bool mFlowAlarmEnable;
        private bool mFlowAlarmEnable_current;
        private string mFlowAlarmEnableUid = "";

        public bool FlowAlarmEnable
        {
            get
            {
                return this.mFlowAlarmEnable;
            }
            set
            {
                this.mFlowAlarmEnable = value;
                RaisePropertyChangedEvent("FlowAlarmEnable");
                FlowAlarmEnableUid = "FlowAlarmEnable_" + mFlowAlarmEnable.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        public string FlowAlarmEnableUid
        {
            get
            {
                return mFlowAlarmEnableUid;
            }
            set
            {
                mFlowAlarmEnableUid = value;
                RaisePropertyChangedEvent("FlowAlarmEnableUid");
            }
        }

        /// <summary>
        /// Three-value float threshold. Update copies the displayed value into the baseline.
        /// </summary>
        private float mHighFlowTripPoint;
        private float mHighFlowTripPoint_current;
        private float mHighFlowTripPoint_cmp;

        /// <summary>
        /// Setting this also overwrites HighFlowTripPoint_cmp, keeping the compared value in step
        /// with the display.
        /// </summary>
        public float HighFlowTripPoint
        {
            get
            {
                return this.mHighFlowTripPoint;
            }
            set
            {
                this.mHighFlowTripPoint = value;
                this.mHighFlowTripPoint_cmp = value;
                RaisePropertyChangedEvent("HighFlowTripPoint");
                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        /// <summary>
        /// Lets the compared value differ from the displayed one. It raises no notification of its
        /// own.
        /// </summary>
        public float HighFlowTripPoint_cmp
        {
            get { return this.mHighFlowTripPoint_cmp; }
            set
            {
                this.mHighFlowTripPoint_cmp = value;
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Three-value float threshold, handled the same way as the high flow trip point.
        /// </summary>
        private float mLowFlowTripPoint;
        private float mLowFlowTripPoint_current;
        private float mLowFlowTripPoint_cmp;

        /// <summary>
        /// Also writes _cmp, so IsAlarmsDirty sees the new value at once.
        /// </summary>
        public float LowFlowTripPoint
        {
            get
            {
                return this.mLowFlowTripPoint;
            }
            set
            {
                this.mLowFlowTripPoint = value;
                this.mLowFlowTripPoint_cmp = value;
                RaisePropertyChangedEvent("LowFlowTripPoint");

                AlarmTabDirty = IsAlarmsDirty();
            }
        }
        /// <summary>
        /// Only the compared value changes here.
        /// </summary>
        public float LowFlowTripPoint_cmp
        {
            get { return this.mLowFlowTripPoint_cmp; }
            set
            {
                this.mLowFlowTripPoint_cmp = value;
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Numeric setting without a Uid. Its baseline starts at 0.
        /// </summary>
        private ushort mHighLowSettlingTime;
        private ushort mHighLowSettlingTime_current;

        public ushort HighLowSettlingTime
        {
            get
            {
                return this.mHighLowSettlingTime;
            }
            set
            {
                this.mHighLowSettlingTime = value;
                RaisePropertyChangedEvent("HighLowSettlingTime");
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Sixteen bits each. Named properties map bit 0 and bits 2 to 9.
        /// </summary>
        private BitArray mAlarmRelayEnableBitArr = new BitArray(16);
        private BitArray mAlarmRelayEnableBitArr_current = new BitArray(16);

        /// <summary>
        /// Exposes the relay enable bits as one 16-bit mask. The getter returns every bit,
        /// including any that the setter below does not touch.
        /// </summary>
        public ushort AlarmRelayEnable
        {
            get
            {
                // For 16 bits this gives (16 - 1) / 8 + 1 = 2 bytes, exactly what ToUInt16 reads.
                byte[] bytes = new byte[(mAlarmRelayEnableBitArr.Length - 1) / 8 + 1];
                mAlarmRelayEnableBitArr.CopyTo(bytes, 0);
                return BitConverter.ToUInt16(bytes, 0);
            }
            set
            {
                // Example: 261 (0x0105) has bits 0, 2 and 8 set. That turns on ZeroingFault,
                // FlowSetpoint and FlowHigh and turns off the other six named flags. Bit 1 and
                // bits 10 to 15 of the value are not read, so those positions in the array keep
                // their previous state.
                BitArray AlarmRelayEnableBits = new BitArray(new int[] { value });
                // Each assignment raises that flag's notifications and recomputes dirty, and the
                // final line recomputes dirty once more. No notification is raised for
                // AlarmRelayEnable itself.
                this.AlarmRelayEnable_ZeroingFault = AlarmRelayEnableBits.Get(0);
                this.AlarmRelayEnable_FlowSetpoint = AlarmRelayEnableBits.Get(2);
                this.AlarmRelayEnable_P1OverPressure = AlarmRelayEnableBits.Get(3);
                this.AlarmRelayEnable_P1UnderPressure = AlarmRelayEnableBits.Get(4);
                this.AlarmRelayEnable_P1NoPressure = AlarmRelayEnableBits.Get(5);
                this.AlarmRelayEnable_P1HighPressure = AlarmRelayEnableBits.Get(6);
                this.AlarmRelayEnable_P1LowPressure = AlarmRelayEnableBits.Get(7);
                this.AlarmRelayEnable_FlowHigh = AlarmRelayEnableBits.Get(8);
                this.AlarmRelayEnable_FlowLow = AlarmRelayEnableBits.Get(9);
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        /// <summary>
        /// Bit 0 of the shared relay array.
        /// </summary>
        public bool AlarmRelayEnable_ZeroingFault
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(0);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(0, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_ZeroingFault");
                AlarmRelayEnable_ZeroingFaultUid = "AlarmRelayEnable_ZeroingFault_" + value.ToString();

                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_ZeroingFaultUid = "";

        public string AlarmRelayEnable_ZeroingFaultUid
        {
            get
            {
                return mAlarmRelayEnable_ZeroingFaultUid;
            }
            set
            {
                mAlarmRelayEnable_ZeroingFaultUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_ZeroingFaultUid");
            }
        }

        /// <summary>
        /// Bit 2; index 1 is skipped by the named relay properties.
        /// </summary>
        public bool AlarmRelayEnable_FlowSetpoint
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(2);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(2, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_FlowSetpoint");
                AlarmRelayEnable_FlowSetpointUid = "AlarmRelayEnable_FlowSetpoint_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_FlowSetpointUid = "";

        public string AlarmRelayEnable_FlowSetpointUid
        {
            get
            {
                return mAlarmRelayEnable_FlowSetpointUid;
            }
            set
            {
                mAlarmRelayEnable_FlowSetpointUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_FlowSetpointUid");
            }
        }

        /// <summary>
        /// Bit 3. Its Uid is rebuilt from the new value, for example
        /// "AlarmRelayEnable_P1OverPressure_True".
        /// </summary>
        public bool AlarmRelayEnable_P1OverPressure
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(3);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(3, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_P1OverPressure");
                AlarmRelayEnable_P1OverPressureUid = "AlarmRelayEnable_P1OverPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_P1OverPressureUid = "";

        public string AlarmRelayEnable_P1OverPressureUid
        {
            get
            {
                return mAlarmRelayEnable_P1OverPressureUid;
            }
            set
            {
                mAlarmRelayEnable_P1OverPressureUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_P1OverPressureUid");
            }
        }

        /// <summary>
        /// Bit 4 of the shared relay array.
        /// </summary>
        public bool AlarmRelayEnable_P1UnderPressure
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(4);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(4, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_P1UnderPressure");
                AlarmRelayEnable_P1UnderPressureUid = "AlarmRelayEnable_P1UnderPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_P1UnderPressureUid = "";

        public string AlarmRelayEnable_P1UnderPressureUid
        {
            get
            {
                return mAlarmRelayEnable_P1UnderPressureUid;
            }
            set
            {
                mAlarmRelayEnable_P1UnderPressureUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_P1UnderPressureUid");
            }
        }

        /// <summary>
        /// Bit 5 of the shared relay array.
        /// </summary>
        public bool AlarmRelayEnable_P1NoPressure
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(5);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(5, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_P1NoPressure");
                AlarmRelayEnable_P1NoPressureUid = "AlarmRelayEnable_P1NoPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_P1NoPressureUid = "";

        public string AlarmRelayEnable_P1NoPressureUid
        {
            get
            {
                return mAlarmRelayEnable_P1NoPressureUid;
            }
            set
            {
                mAlarmRelayEnable_P1NoPressureUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_P1NoPressureUid");
            }
        }

        /// <summary>
        /// Bit 6 of the shared relay array.
        /// </summary>
        public bool AlarmRelayEnable_P1HighPressure
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(6);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(6, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_P1HighPressure");
                AlarmRelayEnable_P1HighPressureUid = "AlarmRelayEnable_P1HighPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_P1HighPressureUid = "";

        public string AlarmRelayEnable_P1HighPressureUid
        {
            get
            {
                return mAlarmRelayEnable_P1HighPressureUid;
            }
            set
            {
                mAlarmRelayEnable_P1HighPressureUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_P1HighPressureUid");
            }
        }

        /// <summary>
        /// Bit 7, the last bit in the first byte of the relay mask.
        /// </summary>
        public bool AlarmRelayEnable_P1LowPressure
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(7);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(7, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_P1LowPressure");
                AlarmRelayEnable_P1LowPressureUid = "AlarmRelayEnable_P1LowPressure_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_P1LowPressureUid = "";

        public string AlarmRelayEnable_P1LowPressureUid
        {
            get
            {
                return mAlarmRelayEnable_P1LowPressureUid;
            }
            set
            {
                mAlarmRelayEnable_P1LowPressureUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_P1LowPressureUid");
            }
        }

        /// <summary>
        /// Bit 8, the first bit of the second byte, which the mask getter reports as 256.
        /// </summary>
        public bool AlarmRelayEnable_FlowHigh
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(8);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(8, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_FlowHigh");
                AlarmRelayEnable_FlowHighUid = "AlarmRelayEnable_FlowHigh_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_FlowHighUid = "";

        public string AlarmRelayEnable_FlowHighUid
        {
            get
            {
                return mAlarmRelayEnable_FlowHighUid;
            }
            set
            {
                mAlarmRelayEnable_FlowHighUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_FlowHighUid");
            }
        }

        /// <summary>
        /// Bit 9, the highest bit that the AlarmRelayEnable setter reads.
        /// </summary>
        public bool AlarmRelayEnable_FlowLow
        {
            get
            {
                return mAlarmRelayEnableBitArr.Get(9);
            }
            set
            {
                mAlarmRelayEnableBitArr.Set(9, value);
                RaisePropertyChangedEvent("AlarmRelayEnable_FlowLow");
                AlarmRelayEnable_FlowLowUid = "AlarmRelayEnable_FlowLow_" + value.ToString();
                AlarmTabDirty = IsAlarmsDirty();
            }
        }

        private string mAlarmRelayEnable_FlowLowUid = "";

        public string AlarmRelayEnable_FlowLowUid
        {
            get
            {
                return mAlarmRelayEnable_FlowLowUid;
            }
            set
            {
                mAlarmRelayEnable_FlowLowUid = value;
                RaisePropertyChangedEvent("AlarmRelayEnable_FlowLowUid");
            }
        }

        #endregion



        /// <summary>
        /// Makes the current edited state the new baseline by copying each edited value into its
        /// _current field. It then recomputes the dirty flag against those fresh baselines.
        /// </summary>
        public void Update()
        {
            mAlarmEnable_current = mAlarmEnable;
            mAlarmRelayPolarityNO_current = mAlarmRelayPolarityNO;
            mPressureAllSettlingTime_current = mPressureAllSettlingTime;
            mRezeroFault_current = mRezeroFault;
            mInletPressureAlarmEnable_current = mInletPressureAlarmEnable;

            // The high pressure baseline is copied from the _cmp value. The remaining float
            // baselines below are copied from their displayed fields.
            this.mHighPressureTipPoint_current = mHighPressureTipPoint_cmp;
            this.mLowPressureTipPoint_current = mLowPressureTipPoint;

            mSetpointNotFlowAlarmEnable_current = mSetpointNotFlowAlarmEnable;
            mFlowDelta_current = mFlowDelta;
            mFlowSetpointSettlingTime_current = mFlowSetpointSettlingTime;
            mFlowAlarmEnable_current = mFlowAlarmEnable;
            this.mHighFlowTripPoint_current = mHighFlowTripPoint;
            this.mLowFlowTripPoint_current = mLowFlowTripPoint;

            mHighLowSettlingTime_current = mHighLowSettlingTime;
            // Copies bits 0 to 3, the same range that IsAlarmsDirty compares.
            for (int i = 0; i <= 3; i++)
                mPressureAlarmEnableBitArr_current.Set(i, mPressureAlarmEnableBitArr.Get(i));
            // Copies all 16 relay bits, matching the relay loop in IsAlarmsDirty.
            for (int i = 0; i <= mAlarmRelayEnableBitArr.Length - 1; i++)
                mAlarmRelayEnableBitArr_current.Set(i, mAlarmRelayEnableBitArr.Get(i));
            // AlarmTabDirty raises its notification only if the result differs from the previous
            // flag.
            AlarmTabDirty = IsAlarmsDirty();
        }

        /// <summary>
        /// Treats two floats as equal when their values, scaled by 10^decimal_places and
        /// rounded to whole numbers, match. Example with 2 places: 1.234 and 1.2349 both scale to
        /// 123, so they are equal, while 1.23 and 1.24 scale to 123 and 124 and differ.
        /// </summary>
        private bool IsFloatsEqual(int decimal_places, float a, float b)
        {
            try
            {
                // Exact match short cut. Single.Equals treats NaN as equal to NaN, so two NaN
                // values return true here before any conversion could throw.
                if (a.Equals(b))
                {
                    return true;
                }

                // Math.Pow returns a double and is cast to float, so two places scales by 100. For
                // example, 0.125 becomes 12.5 and 0.12 becomes about 12.
                float m1 = a * (float)Math.Pow(10, decimal_places);
                float m2 = b * (float)Math.Pow(10, decimal_places);
                // Convert.ToInt32 rounds to the nearest even integer on a tie and throws
                // OverflowException once the scaled value passes the int range (about 21,474,836.47
                // at two places) or is NaN. The catch below turns any such throw into "not equal".
                int intm1 = Convert.ToInt32(m1);
                // Continuing the example, 12.5 rounds to 12 on the tie, and 0.12 also rounds to
                // 12. The two values therefore count as equal at two places.
                int intm2 = Convert.ToInt32(m2);
                // Both sides are whole numbers, so a difference below 0.9 can only mean a
                // difference of exactly zero.
                if (Math.Abs(intm1 - intm2) < 0.9F)
                    return true;
                return false;
            }
            catch (Exception) { }
            // Reached only when the try block throws. Any conversion failure is therefore reported
            // as "not equal", which IsAlarmsDirty treats as dirty.
            return false;
        }
    }
}
