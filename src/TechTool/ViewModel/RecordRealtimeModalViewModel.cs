/*
 * View model for the real-time recording dialog: output folder, sample period, duration and an
 * indefinite option. Each property setter raises its change event and copies the value back to the
 * Presenter, so edits take effect there at once. The constructor loads every value from the same
 * Presenter. Through IDataErrorInfo, the indexer checks Period and Duration, sets one flag per
 * field, and lets IsValid report the two flags combined.
 */
using System.Windows.Input;
using System.Windows;
using TechTool.Helpers;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace TechTool.ViewModel
{
    public class RecordRealtimeModalViewModel : ObservableObject, IDataErrorInfo
    {

        Presenter _vm;

        public string OutputFilename {get; set;}
        private string _outputDirectory;
        public string OutputDirectory
        {
            get { return _outputDirectory; }
            set
            {
                _outputDirectory = value;
                RaisePropertyChangedEvent("OutputDirectory");
            }
        }
        private bool _isIndefinite;
        public bool IsIndefinite
        {
            get {return _isIndefinite;}
            set {
                _isIndefinite = value;
                // Recording indefinitely switches the duration input off. Period and Duration are
                // raised too, so bound fields refresh and are checked again.
                DurationEnabled = !value;
                RaisePropertyChangedEvent("IsIndefinite");
                if (_vm != null)
                {
                    _vm.RecordRealtimeIndefinitely = IsIndefinite;
                }
                RaisePropertyChangedEvent("Duration");
                RaisePropertyChangedEvent("Period");
            }
        }
		private int _duration;
        public int Duration {
            get {return _duration;}
            set {
                _duration = value;
                RaisePropertyChangedEvent("Duration");
				// Period is raised as well because its check compares it with Duration.
				RaisePropertyChangedEvent ("Period");
                if (_vm != null)
                {
                    _vm.RealtimeRecordDuration = Duration;
                }
            }
        }
		private int _period;
        public int Period {
            get {return _period;}
            set {
                _period = value;
                RaisePropertyChangedEvent("Period");
                if (_vm != null)
                {
                    _vm.RealtimeRecordPeriod = Period;
                }
            }
        }
		private bool _periodValid = true;
		private bool _durationValid = true;
		/// <summary>
		/// These allow 1 to 5 digits for the period (up to 99999) and 1 to 6 for the duration (up
		/// to 999999).
		/// </summary>
		Regex PeriodRegex = new Regex(@"^\d{1,5}$");
		Regex DurationRegex = new Regex(@"^\d{1,6}$");

		private bool _durationEnabled;
        public bool DurationEnabled {
            get {return _durationEnabled;}
            set {
                _durationEnabled = value;
                RaisePropertyChangedEvent("DurationEnabled");
                if (_vm != null)
                {
                    _vm.RealtimeDurationEnabled = DurationEnabled;
                }

            }
        }

        
        public ICommand BrowseButtonClick { get; set; }

        public RecordRealtimeModalViewModel(string fn, Presenter vm)
        {
            // _vm is set first so each setter called below copies its loaded value back to the
            // Presenter.
            _vm = vm;

            OutputFilename = fn;
            OutputDirectory = vm.RealtimeSaveToPath;


            // This setter also sets DurationEnabled to the opposite value, but that is overwritten
            // at the end of the constructor by the Presenter's stored DurationEnabled.
            IsIndefinite = vm.RecordRealtimeIndefinitely;
			Duration = vm.RealtimeRecordDuration;
            Period = vm.RealtimeRecordPeriod;
            DurationEnabled = vm.RealtimeDurationEnabled;

            BrowseButtonClick = new RelayCommand(param => OnBrowse());
        }

        private void OnBrowse()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The dialog opens at the current folder. On cancel, OutputDirectory stays as it
                // was.
                dialog.SelectedPath = OutputDirectory;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    OutputDirectory = dialog.SelectedPath;
                }
            }
        }
		private bool _isValid = true;
		public bool IsValid
		{
			get
			{
				// Computed from the two per-field flags; the setter only decides whether to raise
				// the change event, by comparing them with the value last announced.
				return _periodValid && _durationValid;
			}
			set
			{
				// Example: if Period turns invalid while both were valid, the computed false
				// differs from the stored true, so it is stored and raised once. A second invalid
				// check finds them equal and raises nothing.
				if (_isValid != IsValid)
				{
					_isValid = IsValid;
					RaisePropertyChangedEvent("IsValid");
				}
			}
		}

		/// <summary>
		/// No object-level error is reported; messages come only from the indexer.
		/// </summary>
		public string Error
		{
			get { return null; }
		}

		/// <summary>
		/// Returns an empty string when the field is valid or the name is neither Period nor
		/// Duration.
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				string validationResult = string.Empty;

				switch (propertyName)
				{
					case "Period":
						
						// Example: Period 0 fails here. Period 120 with Duration 60, when not
						// indefinite, passes the digit check and fails at the duration comparison.
						if (Period < 1)
						{
							_periodValid = false;
							IsValid = false;
							validationResult = "Sample rate must be greater than: " + 1 + " seconds";
						}
						else
						{
							// Because Period is an int, this fails only past five digits, for
							// example 100000.
							if (PeriodRegex.Match(Period.ToString()).Success == false)
							{
								_periodValid = false;
								IsValid = false;
								validationResult = "Sample rate must be an integer value (<= 99 999 seconds)";
							}
							else
							{
								if (!IsIndefinite)
								{
									if (Period > Duration)
									{
										_periodValid = false;
										IsValid = false;
										validationResult = "Sample rate must be less than the duration of recording.";
									}
									else
									{
										_periodValid = true;
										IsValid = true;
									}
								}
								else
								{
									_periodValid = true;
									IsValid = true;
								}
							}
						}
						break;

					case "Duration":
						// This reads the Presenter's flag, which the IsIndefinite setter keeps in
						// step. It needs _vm to be non-null.
						if (!_vm.RecordRealtimeIndefinitely)
						{
							if (Duration < 1)
							{
								_durationValid = false;
								IsValid = false;
								validationResult = "Duration must be at least: " + 1 + " seconds";
							}
							else
							{
								if (DurationRegex.Match(Duration.ToString()).Success == false)
								{
									_durationValid = false;
									IsValid = false;
									validationResult = "Duration must be an integer value (<= 999 999 seconds)";
								}
								else
								{
									_durationValid = true;
									IsValid = true;
								}
							}
						}
						else
						{
							_durationValid = true;
							IsValid = true;
						}
						break;
					default:
						break;
				}
				
				// return the error message if the content is invalid
				return validationResult;
			}
		}

	}
}
