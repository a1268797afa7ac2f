using System.Windows;
using System.Windows.Media;
using TechTool.Helpers;

namespace CustomControls2
{
    /// <summary>
    /// DataContext of the up and down buttons of a FloatUpDownTextBox. Each property shows the
    /// owner's button value under its registered name, which is the name NotifyPropertyChanged
    /// receives; an unset value falls back to a plain look.
    /// </summary>
    public class ButtonsProperties : ObservableObject
    {
        private readonly FloatUpDownTextBox mOwner;

        public ButtonsProperties(FloatUpDownTextBox owner)
        {
            mOwner = owner;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            RaisePropertyChangedEvent(propertyName);
        }

        public Brush ButtonBackground
        {
            get { return mOwner.ButtonBackground ?? Brushes.Gainsboro; }
        }

        public Brush ButtonForeground
        {
            get { return mOwner.ButtonForeground ?? Brushes.Black; }
        }

        public Brush ButtonPressedBackground
        {
            get { return mOwner.ButtonPressedBackground ?? Brushes.DarkGray; }
        }

        public Brush ButtonMouseOverBackground
        {
            get { return mOwner.ButtonMouseOverBackground ?? Brushes.LightGray; }
        }

        public Brush ButtonBorderBrush
        {
            get { return mOwner.ButtonBorderBrush ?? Brushes.Gray; }
        }

        public Thickness ButtonBorderThickness
        {
            get { return mOwner.ButtonBorderThickness ?? new Thickness(1); }
        }

        public CornerRadius ButtonCornerRadiusThickness
        {
            get { return mOwner.ButtonCornerRadius ?? new CornerRadius(0); }
        }
    }
}
