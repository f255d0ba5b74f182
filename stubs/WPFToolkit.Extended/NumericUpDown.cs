/*
 * Stand-in for the numeric up/down controls of the WPF Toolkit Extended (assembly WPFToolkit.Extended,
 * namespace Microsoft.Windows.Controls), which NuGet does not serve here. It holds only what the label
 * designer uses: a text box the user can type a number into, with buttons and the arrow keys to step it
 * by Increment, a nullable Value kept between Minimum and Maximum, and the ValueChanged event.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
    public class NumericUpDown<T> : UserControl where T : struct, IComparable<T>, IConvertible
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T?), typeof(NumericUpDown<T>));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T?), typeof(NumericUpDown<T>));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T), typeof(NumericUpDown<T>),
            new PropertyMetadata((T)Convert.ChangeType(1, typeof(T))));

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public T? Value { get { return (T?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public T? Minimum { get { return (T?)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public T? Maximum { get { return (T?)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public T Increment { get { return (T)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }

        public NumericUpDown()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(textBox, 2);
            grid.Children.Add(textBox);
            grid.Children.Add(CreateButton("\u25B2", 0, 1));
            grid.Children.Add(CreateButton("\u25BC", 1, -1));
            Content = grid;
            Focusable = true;

            textBox.LostKeyboardFocus += (sender, e) => CommitText();
            textBox.PreviewKeyDown += textBox_PreviewKeyDown;
            GotKeyboardFocus += (sender, e) => { if (e.NewFocus == this) textBox.Focus(); };
        }

        private RepeatButton CreateButton(string caption, int row, int direction)
        {
            RepeatButton button = new RepeatButton { Content = caption, FontSize = 6, Padding = new Thickness(0), Focusable = false };
            Grid.SetColumn(button, 1);
            Grid.SetRow(button, row);
            button.Click += (sender, e) => Step(direction);
            return button;
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up) { Step(1); e.Handled = true; }
            else if (e.Key == Key.Down) { Step(-1); e.Handled = true; }
            else if (e.Key == Key.Enter) { CommitText(); }
        }

        private void Step(int direction)
        {
            CommitText();
            double start = Value.HasValue ? Value.Value.ToDouble(CultureInfo.CurrentCulture) : 0;
            double next = Math.Round(start + direction * Increment.ToDouble(CultureInfo.CurrentCulture), 10);
            Value = (T)Convert.ChangeType(next, typeof(T), CultureInfo.CurrentCulture);
        }

        private void CommitText()
        {
            if (textBox.Text.Trim().Length == 0)
            {
                Value = null;
                return;
            }
            try
            {
                Value = (T)Convert.ChangeType(textBox.Text.Trim(), typeof(T), CultureInfo.CurrentCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
            }
            ShowValue();
        }

        private void ShowValue()
        {
            textBox.Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : "";
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            NumericUpDown<T> control = (NumericUpDown<T>)d;
            T? value = (T?)baseValue;
            if (value.HasValue && control.Minimum.HasValue && value.Value.CompareTo(control.Minimum.Value) < 0)
                return control.Minimum;
            if (value.HasValue && control.Maximum.HasValue && value.Value.CompareTo(control.Maximum.Value) > 0)
                return control.Maximum;
            return value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown<T> control = (NumericUpDown<T>)d;
            control.ShowValue();
            if (control.ValueChanged != null)
                control.ValueChanged(control, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }
    }

    public class IntegerUpDown : NumericUpDown<int>
    {
    }

    public class DoubleUpDown : NumericUpDown<double>
    {
    }
}
