using System.Windows;
using System.Windows.Controls;
using TechTool.ViewModel;

namespace TechTool.RealTimeRecordWindow
{
    /// <summary>
    /// The record dialog, shown in the main window's overlay through ChildWindowManager. Start
    /// hands the chosen folder and file to the Presenter and starts the recording.
    /// </summary>
    public partial class ChildWindowView : UserControl
    {
        private Presenter mPresenter;

        public ChildWindowView()
        {
            InitializeComponent();
        }

        public void Show(string fileName, Presenter vm)
        {
            mPresenter = vm;
            DataContext = new RecordRealtimeModalViewModel(fileName, vm);
            ChildWindowManager.Instance.ShowChildWindow(this);
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            RecordRealtimeModalViewModel model = (RecordRealtimeModalViewModel)DataContext;
            mPresenter.RealtimeSaveToPath = model.OutputDirectory;
            mPresenter.CSVRecordingFilename = mPresenter.RealtimeSaveToPath + model.OutputFilename;
            mPresenter.SetRecordRealtimeText(true);
            ChildWindowManager.Instance.CloseChildWindow();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.Instance.CloseChildWindow();
        }
    }
}
