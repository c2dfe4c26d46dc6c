// Stand-in for TAlex.WPF.Controls (not served by any registry here): a small working NumericUpDown,
// a text box with up and down buttons, holding a decimal Value (two-way bindable) that the buttons
// change by Increment. Typed text is taken on Enter or when the box loses focus.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TAlex.WPF.Controls
{
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).ShowValue()));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(decimal), typeof(NumericUpDown),
            new PropertyMetadata(1m));

        private readonly TextBox text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public NumericUpDown()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 7 };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7 };
            up.Click += (s, e) => Value += Increment;
            down.Click += (s, e) => Value -= Increment;
            text.LostFocus += (s, e) => TakeText();
            text.KeyDown += (s, e) => { if (e.Key == Key.Enter) TakeText(); };
            var buttons = new UniformGrid { Rows = 2, Children = { up, down } };
            DockPanel.SetDock(buttons, Dock.Right);
            Content = new DockPanel { Children = { buttons, text } };
            ShowValue();
        }

        public decimal Value
        {
            get => (decimal)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public decimal Increment
        {
            get => (decimal)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        private void ShowValue() => text.Text = Value.ToString(CultureInfo.CurrentCulture);

        // Text that is not a number is put back to the current Value.
        private void TakeText()
        {
            if (decimal.TryParse(text.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal v)) Value = v;
            ShowValue();
        }
    }
}
