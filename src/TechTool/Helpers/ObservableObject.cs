using System.ComponentModel;

namespace TechTool.Helpers
{
    /// <summary>
    /// Base of the bindable classes: RaisePropertyChangedEvent tells the bindings that a property
    /// has changed.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
