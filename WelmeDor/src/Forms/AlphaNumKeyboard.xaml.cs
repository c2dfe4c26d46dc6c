/*
 * An on-screen keyboard dialog for entering text. The text box is filled from on-screen buttons or
 * the physical keyboard, and an optional MaxTextLength caps the length in both paths. Accept
 * copies the text into Value and closes with DialogResult true. Back closes with false and leaves
 * Value unchanged. Pressing Return in the box goes through the same Accept handler.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace WelmeDor.Forms
{
    /// <summary>
    /// Interaction logic for alphanumkeyboard.xaml
    /// </summary>
    public partial class AlphaNumKeyboard : Window
    {//=====================

        /// <summary>
        /// Backing field for Value. It is only written by btnAccept_Click, so it stays null until
        /// the user accepts.
        /// </summary>
        private string _Value;
        public AlphaNumKeyboard()
        {//------------------
            InitializeComponent();
            // Wiring KeyDown here lets Return inside the box act as the Accept button.
            txtValue.KeyDown += onTxtValue_KeyDown;
            txtValue.Focus();
            // Refocusing on visibility changes means typing goes straight into the box whenever it
            // is shown again, not just on first construction.
            txtValue.IsVisibleChanged += onTxtValueVisibleChanged;
            
        }

        public GeoPoint Position { get; set; }
        /// <summary>
        /// A value of zero or below means no length limit in the button and key handlers.
        /// </summary>
        public int MaxTextLength { get; set; }
        internal Wpt selectedWpt { get; set; }

        private void onTxtValueVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {//---------------------------------------------------------------------------------------
            if (txtValue.Visibility == Visibility.Visible)
            {
                txtValue.Focus();
            }
        }

        private void onTxtValue_KeyDown(object sender, KeyEventArgs e)
        {//------------------------------------------------------------
            if (e.Key == Key.Return)
            {
                // Raising Click rather than calling the handler sends Return through the same
                // accept logic and event routing as a real button press.
                btnAccept.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {//--------------------------------------------------------
            txtValue.Clear();
        }

        private void btnBackspace_Click(object sender, RoutedEventArgs e)
        {//---------------------------------------------------------------
            if (txtValue.Text.Length > 0)
            {
                // The length guard above keeps Substring from getting a negative length when the
                // box is empty.
                txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
            }
        }

        public string Value => _Value;

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {//------------------------------------------------------------
            _Value = txtValue.Text;
            // The box is cleared after its text has already been copied into _Value, so the result
            // survives.
            txtValue.Text = "";
            // DialogResult is set before Close so a ShowDialog caller sees true.
            this.DialogResult = true;
            this.Close();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {//---------------------------------------------------------
            txtValue.Text = "";
            this.DialogResult = false;
            this.Close();
        }

        private void onNumberBtnPressed(object sender, RoutedEventArgs e)
        {//--------------------------------------------------------------
            Button btn = (Button)sender;
            // Digit buttons contribute the last character of their name, for example a button
            // named "btn7" appends '7'.
            char lastChar = btn.Name.Last();
            if (MaxTextLength <= 0 || txtValue.Text.Length < MaxTextLength) txtValue.Text += lastChar;
        }

        private void onLetterBtnPressed(object sender, RoutedEventArgs e)
        {//------------------------------------------------------------
            Button btn = (Button)sender;
            // Letter buttons append their whole name, so each such button's name must be exactly
            // the text it types.
            if (MaxTextLength <= 0 || txtValue.Text.Length < MaxTextLength) txtValue.Text += btn.Name;
        }

        private void txtValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {//-----------------------------------------------------------------
            if (MaxTextLength > 0)
            {
                // With MaxTextLength 5 and five characters present, 5 > 4, so further keys are
                // swallowed. Return is let through so the user can still accept.
                if (txtValue.Text.Length > (MaxTextLength - 1) && e.Key != Key.Return)
                {
                    e.Handled = true;
                }
            }
        }
    }//=================== end of class ===============
}//================== end of namespace =================
