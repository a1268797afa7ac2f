/*
 * A numeric text box for float values that adds its own up and down buttons next to the text and
 * keeps typed, stepped and bound values inside MinValue and MaxValue. Keystrokes are checked in
 * PreviewTextInput before they reach the text. Arrow keys, the buttons and the mouse wheel step
 * the parsed text through Add, and leaving the control commits the text to Value through FixValue.
 * Programmatic changes go through UpdateText, which writes the formatted text and sets Value; the
 * Value change callback then formats Text again using DecimalPoints. The ArrowCreater converter
 * turns a button's size, border and direction flag into the three points of an arrow shape.
 */
using System;
using TechTool;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Data;

namespace CustomControls2
{

    /// <summary>
    /// Interaction logic for FloatUpDownTextBox.xaml
    /// </summary>
    public partial class FloatUpDownTextBox : TextBox
    {
        /// <summary>
        /// Changing either bound checks the current text again right away through FixValue, so a
        /// number outside the new range is pulled to the bound. Example: the text is 80 and
        /// MaxValue is set to 50, so the text and Value both become 50.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",
                typeof(float), typeof(FloatUpDownTextBox), new UIPropertyMetadata(float.MaxValue,
                (d, e) => (d as FloatUpDownTextBox).MaxValueChangedCallback((float)e.OldValue, (float)e.NewValue)));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue",
                typeof(float), typeof(FloatUpDownTextBox), new UIPropertyMetadata(0.0f,
                (d, e) => (d as FloatUpDownTextBox).MinValueChangedCallback((float)e.OldValue, (float)e.NewValue)));

        /// <summary>
        /// Sets how many digits are shown after the decimal separator; 0 keeps the float's default
        /// formatting. Changing it does not reformat the text until Value next changes.
        /// </summary>
        public static readonly DependencyProperty DecimalPointsProperty = DependencyProperty.Register("DecimalPoints",
                typeof(int), typeof(FloatUpDownTextBox), new UIPropertyMetadata(0));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                typeof(float), typeof(FloatUpDownTextBox), new UIPropertyMetadata(0.0f, ValueChangedCallback));

        /// <summary>
        /// The seven button appearance properties share one callback, which passes the changed
        /// property's name to the ButtonsProperties object that both buttons use as DataContext.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground",
                typeof(Brush), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground",
                typeof(Brush), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        public static readonly DependencyProperty ButtonPressedBackgroundProperty = DependencyProperty.Register("ButtonPressedBackground",
                typeof(Brush), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        public static readonly DependencyProperty ButtonMouseOverBackgroundProperty = DependencyProperty.Register("ButtonMouseOverBackground",
                typeof(Brush), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        public static readonly DependencyProperty ButtonBorderBrushProperty = DependencyProperty.Register("ButtonBorderBrush",
                typeof(Brush), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        public static readonly DependencyProperty ButtonBorderThicknessProperty = DependencyProperty.Register("ButtonBorderThickness",
                typeof(Thickness?), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        public static readonly DependencyProperty ButtonCornerRadiusProperty = DependencyProperty.Register("ButtonCornerRadiusThickness",
               typeof(CornerRadius?), typeof(FloatUpDownTextBox), new UIPropertyMetadata(null, ButtonPropertyChangedCallback));

        /// <summary>
        /// Holds the two buttons as extra visual children of this control. They are not part of the
        /// template, so the layout and visual-child overrides below have to expose and place them.
        /// </summary>
        private System.Windows.Media.VisualCollection controls;
        private Button upButton;
        private Button downButton;
        private ButtonsProperties ButtonsViewModel;

        /// <summary>
        /// Updated on each arrange pass. While it is false, the buttons are neither counted as
        /// visual children nor arranged.
        /// </summary>
        private bool showButtons = true;

        public FloatUpDownTextBox()
        {
            InitializeComponent();

            // One shared instance is the DataContext of both buttons and receives the name of any
            // changed button property.
            var viewModel = new ButtonsProperties(this);
            ButtonsViewModel = viewModel;

            upButton = new Button()
            {
                Cursor = Cursors.Arrow,
                DataContext = viewModel,
                Tag = true
            };
            upButton.Click += upButton_Click;

            downButton = new Button()
            {
                Cursor = Cursors.Arrow,
                DataContext = viewModel,
                Tag = false
            };
            downButton.Click += downButton_Click;

            // Giving the collection this control as its parent makes the buttons its visual
            // children. They can only be reached for rendering through the VisualChildrenCount and
            // GetVisualChild overrides.
            controls = new VisualCollection(this);
            controls.Add(upButton);
            controls.Add(downButton);

            PreviewTextInput += control_PreviewTextInput;
            PreviewKeyDown += control_PreviewKeyDown;
            LostFocus += control_LostFocus;
            MouseWheel += Control_MouseWheel;

            Value = 0.0f;
        }

        public Button UpButton { get { return upButton; } }

        public Button DownButton { get { return downButton; } }

        /// <summary>
        /// The buttons are shown only when the control is more than 1.5 times as wide as it is
        /// tall. Example: at 100 by 20, each button is 15 wide and 10 tall, both sit at x = 85 (the
        /// up one at y = 0, the down one at y = 10), and the text area gets 85 by 20. At 30 by 20
        /// the width is not above 30, so the buttons are hidden and the text gets the whole size.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double size = arrangeSize.Height;
            double width = arrangeSize.Width;

            showButtons = width > 1.5 * size;
            if (showButtons)
            {
                double buttonsWidth = 3 * size / 4;
                Size buttonSize = new Size(buttonsWidth, size / 2);
                Size textSize = new Size(width - buttonsWidth, size);
                double buttonsX = width - buttonsWidth;
                Rect upButtonRect = new Rect(new Point(buttonsX, 0), buttonSize);
                Rect downButtonRect = new Rect(new Point(buttonsX, size / 2), buttonSize);

                // The base text box is arranged into the narrower size so its text does not run
                // under the buttons, while the full size is still returned to the parent.
                base.ArrangeOverride(textSize);
                upButton.Arrange(upButtonRect);
                downButton.Arrange(downButtonRect);

                return arrangeSize;
            }
            else
            {
                return base.ArrangeOverride(arrangeSize);
            }
        }

        /// <summary>
        /// Indexes below the base count belong to the text box template; higher indexes map onto
        /// the button collection, up button first.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < base.VisualChildrenCount)
            {
                return base.GetVisualChild(index);
            }
            else
            {
                return controls[index - base.VisualChildrenCount];
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (showButtons)
                {
                    return controls.Count + base.VisualChildrenCount;
                }
                else
                {
                    return base.VisualChildrenCount;
                }
            }
        }


        /// <summary>
        /// Holding Left Shift makes a click step by 10 instead of 1; only the left Shift key is
        /// checked.
        /// </summary>
        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            int value = 1;
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                value = 10;
            }
            Add(value);
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            int value = -1;
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                value = -10;
            }
            Add(value);
        }

        /// <summary>
        /// Rejects any keystroke whose resulting text would not be a number in range. Only digits
        /// and the current culture's decimal separator pass the first test. A minus sign is let
        /// through only when MinValue is negative and either the text would be empty once the
        /// selection is removed, or the caret is at the start and the remaining text does not
        /// already begin with a minus.
        /// </summary>
        private void control_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (("0123456789" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).IndexOf(e.Text) < 0)
            {
                if (e.Text == "-" && MinValue < 0.0f)
                {
                    var builder = new StringBuilder(this.Text);
                    builder.Remove(this.CaretIndex, this.SelectionLength);
                    if (builder.Length == 0 ||
                        (this.CaretIndex == 0 && builder[0] != '-'))
                    {
                        e.Handled = false;
                        return;
                    }
                }
                e.Handled = true;
                return;
            }

            // A digit typed at position 0, in front of an existing minus and with nothing
            // selected, would put the sign after the digit, so it is refused.
            if (this.Text.Length > 0 && this.CaretIndex == 0 && this.Text[0] == '-' && this.SelectionLength == 0)
            {
                e.Handled = true;
                return;
            }

            // The text is rebuilt as it would look once this input replaces the selection, then
            // parsed with the current culture. Example: with MaxValue 100 and text 50, typing 0 at
            // the end gives 500, so FixValueKeyPress writes 100 and the keystroke is dropped.
            StringBuilder sb = new StringBuilder(this.Text);
            sb.Remove(this.CaretIndex, this.SelectionLength);
            sb.Insert(this.CaretIndex, e.Text);
            float value;
            if (!float.TryParse(sb.ToString(), out value))
            {
                e.Handled = true;
                return;
            }
            if (FixValueKeyPress(value))
            {
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Up and Down arrows step by 1, or by 10 when Shift is the only modifier held. Space is
        /// swallowed so it cannot enter the text.
        /// </summary>
        private void control_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                HandleModifiers(-1);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                HandleModifiers(1);
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Commits the typed text to Value only when focus leaves, after clamping it to the bounds.
        /// Text that does not parse leaves Value unchanged.
        /// </summary>
        private void control_LostFocus(object sender, RoutedEventArgs e)
        {
            FixValue();
        }

        private void Control_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One notch is a step of 1, like the buttons; the delta's sign gives the direction.
            Add(Math.Sign(e.Delta));
        }

        private void HandleModifiers(float value)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                value *= 10;
            }
            Add(value);
        }

        /// <summary>
        /// Steps from the parsed text rather than from Value, so a typed but uncommitted number is
        /// the starting point. A result out of range is replaced by the bound inside FixValue.
        /// Example: with MaxValue 100 and text 99, Shift+Up gives 109, so the text becomes 100.
        /// Blank text counts as zero, so the step itself becomes the value, clamped the same way.
        /// Text that is not blank but cannot be parsed ignores the step.
        /// </summary>
        private void Add(float value)
        {
            float result;
            if (float.TryParse(this.Text, out result))
            {
                result += value;
                if (FixValue(result))
                {
                    UpdateText(result);
                }
            }
            else if (string.IsNullOrWhiteSpace(this.Text) && value != 0 && FixValue(value))
            {
                UpdateText(value);
            }
        }


        private void FixValue()
        {
            float result;
            if (float.TryParse(this.Text, out result))
            {
                if (FixValue(result))
                {
                    Value = result;
                }
            }
        }

        /// <summary>
        /// Returns true when the value is within the bounds. Otherwise it writes the bound that was
        /// crossed to the text and to Value and returns false, so a caller must not apply the
        /// original value after a false result.
        /// </summary>
        private bool FixValue(float value)
        {
            if (value > MaxValue)
            {
                UpdateText(MaxValue);
                return false;
            }
            else if (value < MinValue)
            {
                UpdateText(MinValue);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike FixValue, this enforces a bound while typing only when MaxValue is positive or
        /// MinValue is negative. Example: with MinValue 5, typing 1 on the way to 15 is accepted,
        /// and a value still out of range is clamped when focus leaves.
        /// </summary>
        private bool FixValueKeyPress(float value)
        {
            //Don't refresh until the value is equal or greater than the max value.
            if (value > MaxValue && MaxValue > 0)
            {
                UpdateText(MaxValue);
                return false;
            }
            else if (value < MinValue && MinValue < 0)
            {
                UpdateText(MinValue);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moving the caret to the end means further typing appends to the number. When Value
        /// actually changes, its change callback writes the same formatted text again.
        /// </summary>
        private void UpdateText(float value)
        {
            this.Text = ValueToFormattedString(value);
            this.CaretIndex = this.Text.Length;
            Value = value;
        }

        public float MaxValue
        {
            get { return (float)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public float MinValue
        {
            get { return (float)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int DecimalPoints
        {
            get { return (int)GetValue(DecimalPointsProperty); }
            set { SetValue(DecimalPointsProperty, value); }
        }

        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set
            {
                TechTool.Logging.Info(string.Format("DEVTEST Value={0}", value));
                SetValue(ValueProperty, value);
            }
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TechTool.Logging.Info(string.Format("DEVTEST ValueChangedCallback() {0} {1}", (float)e.OldValue, (float)e.NewValue));
            (d as FloatUpDownTextBox).ValueChangedCallback((float)e.OldValue, (float)e.NewValue);
        }

        /// <summary>
        /// A DecimalPoints of 2 builds the format {0:0.00}, so 3.14159 becomes 3.14 and 5 becomes
        /// 5.00. Formatting uses the current culture, which matches the decimal separator accepted
        /// while typing.
        /// </summary>
        private string ValueToFormattedString(float value)
        {
            string format = "{0}";
            if (this.DecimalPoints != 0)
            {
                format = "{0:0.";
                for (int count = 0; count < this.DecimalPoints; count++)
                {
                    format += "0";
                }
                format += "}";
            }

            return string.Format(format, value);
        }

        /// <summary>
        /// Each change to Value, including one from a binding, replaces Text with the formatted
        /// number and discards any typed text that was not yet committed.
        /// </summary>
        private void ValueChangedCallback(float oldValue, float newValue)
        {
            //DependencyPropertyChangedEventArgs does not work with containers bound with an Entity,
            //because of that we format the new value before updating it

            //Format the newValue with a decimal point in string representation
            Text = ValueToFormattedString(newValue);
            TechTool.Logging.Info(string.Format("DEVTEST ValueChangedCallback() Text={0} ", Text));
        }

        private void MaxValueChangedCallback(float oldValue, float newValue)
        {
            FixValue();
        }

        private void MinValueChangedCallback(float oldValue, float newValue)
        {
            FixValue();
        }

        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        public Brush ButtonForeground
        {
            get { return (Brush)GetValue(ButtonForegroundProperty); }
            set { SetValue(ButtonForegroundProperty, value); }
        }

        public Brush ButtonPressedBackground
        {
            get { return (Brush)GetValue(ButtonPressedBackgroundProperty); }
            set { SetValue(ButtonPressedBackgroundProperty, value); }
        }

        public Brush ButtonMouseOverBackground
        {
            get { return (Brush)GetValue(ButtonMouseOverBackgroundProperty); }
            set { SetValue(ButtonMouseOverBackgroundProperty, value); }
        }

        public Brush ButtonBorderBrush
        {
            get { return (Brush)GetValue(ButtonBorderBrushProperty); }
            set { SetValue(ButtonBorderBrushProperty, value); }
        }

        public Thickness? ButtonBorderThickness
        {
            get { return (Thickness?)GetValue(ButtonBorderThicknessProperty); }
            set { SetValue(ButtonBorderThicknessProperty, value); }
        }

        public CornerRadius? ButtonCornerRadius
        {
            get { return (CornerRadius?)GetValue(ButtonCornerRadiusProperty); }
            set { SetValue(ButtonCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Sends the dependency property's name to the shared button data context.
        /// </summary>
        private static void ButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FloatUpDownTextBox).ButtonsViewModel.NotifyPropertyChanged(e.Property.ToString());
        }

    }

    /// <summary>
    /// Builds the points of a triangular arrow for a button from four bound values, in this order:
    /// width, height, border thickness and an up flag.
    /// </summary>
    class ArrowCreater : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            double width = (double)values[0];
            double height = (double)values[1];

            //Return null if the actual size is not specified
            if (height == 0 || width == 0)
            {
                return null;
            }

            Thickness border = (Thickness)values[2];
            bool up = (bool)values[3]; //Create the up arrow

            // The border is subtracted so the arrow fits the inner area. Example: 20 by 10 with a
            // border of 1 on each side gives 18 by 8.
            double actualHeight = height - border.Top - border.Bottom;
            double actualWidth = width - border.Left - border.Right;

            return CreateArrow(actualWidth, actualHeight, up);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The margin on every side is 20 percent of the height. Continuing with 18 by 8, the
        /// margin is 1.6, so an up arrow has the points (1.6, 6.4), (9, 1.6) and (16.4, 6.4); a
        /// down arrow swaps the two y values.
        /// </summary>
        private PointCollection CreateArrow(double width, double height, bool isUp)
        {
            double space = height * 0.2;
            double upY, downY;
            if (isUp)
            {
                upY = space;
                downY = height - space;
            }
            else
            {
                downY = space;
                upY = height - space;
            }

            return new PointCollection(new Point[] {
                            new Point(space, downY),//Left
                            new Point(width / 2, upY), //Up
                            new Point(width - space, downY),//Right
                            });
        }
    }
}
