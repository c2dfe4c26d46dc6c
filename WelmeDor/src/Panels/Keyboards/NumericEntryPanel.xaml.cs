/*
 * Lets the user type a number on the physical keyboard or on the on-screen keypad's digit buttons,
 * and keeps the parsed result in the public value field. Each digit button appends the last
 * character of its name to the text box. Return and the accept button both parse the text and then
 * raise a Click on the back button. The text box is cleared and focused whenever it becomes
 * visible, so each entry starts empty. valueStr reads value back through formatStr.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for NumericEntryPanel.xaml
    /// </summary>
    public partial class NumericEntryPanel : UserControl
    {
        public double value;
        public string callerId;
        public string formatStr { get; set; } = "";

        public NumericEntryPanel()
        {
            InitializeComponent();
            this.txtValue.KeyDown += OnValueKeyDown;
            this.Keypad.Btn0.Click += onKeypadBtnPressed;
            this.Keypad.Btn1.Click += onKeypadBtnPressed;
            this.Keypad.Btn2.Click += onKeypadBtnPressed;
            this.Keypad.Btn3.Click += onKeypadBtnPressed;
            this.Keypad.Btn4.Click += onKeypadBtnPressed;
            this.Keypad.Btn5.Click += onKeypadBtnPressed;
            this.Keypad.Btn6.Click += onKeypadBtnPressed;
            this.Keypad.Btn7.Click += onKeypadBtnPressed;
            this.Keypad.Btn8.Click += onKeypadBtnPressed;
            this.Keypad.Btn9.Click += onKeypadBtnPressed;
        }

        public string valueStr
        {
            // An empty formatStr behaves like the general "G" format, so 2.5 reads back as "2.5".
            get { return value.ToString(formatStr); }
        }

        public void Clear()
        {
            this.txtValue.Clear();
            this.txtValue.Focus();
        }

        private void OnValueKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                this.btnAccept.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void onKeypadBtnPressed(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // A button named Btn7 yields '7', so this relies on each digit button's name ending in
            // its digit.
            char c = btn.Name.Last();
            this.txtValue.Text += c.ToString();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.txtValue.Clear();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // When the text doesn't parse, TryParse sets value to 0, so an empty box gives 0.
            double.TryParse(this.txtValue.Text, out this.value);
            // Raising Click on btnBack runs whatever handlers that button has, after value is
            // already stored.
            this.btnBack.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void btnBackspace_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtValue.Text.Length > 0)
            {
                this.txtValue.Text = this.txtValue.Text.Substring(0, this.txtValue.Text.Length - 1);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {

        }

        private void txtValue_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.txtValue.IsVisible)
            {
                this.txtValue.Clear();
                this.Focus();
                this.txtValue.Focus();
            }
        }
    }
}
