/*
 * Dialog that captures a keyboard shortcut. Each key press in the window replaces the stored
 * modifier and key, and KeyString holds the text the XAML shows. Callers can also seed or read the
 * pair as strings through KeyModifiers and KeyCode, which parse and format with the WPF
 * converters, then read DialogResult after Set or Cancel close the window.
 */
using System.Linq;
using System.Windows.Input;
using System.Windows;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for HotkeyEdit.xaml
    /// </summary>
    public partial class HotKeyEdit : Window
    {
        /// <summary>
        /// Shown text of the captured shortcut; it reads "Not Set" until a key press or the
        /// KeyModifiers or KeyCode setters rewrite it.
        /// </summary>
        public static DependencyProperty KeyStringProperty = DependencyProperty.Register("KeyString", typeof(string), typeof(Window), new FrameworkPropertyMetadata("Not Set"));
        /// <summary>
        /// Converters turn ModifierKeys and Key values to and from text for the string properties
        /// below.
        /// </summary>
        System.Windows.Input.ModifierKeysConverter modifierKeysConverter = new System.Windows.Input.ModifierKeysConverter();
        System.Windows.Input.KeyConverter keyConverter = new System.Windows.Input.KeyConverter();

        public HotKeyEdit()
        {
            InitializeComponent();
            Topmost = true;
        }

        private void btnClearKeyCode_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the shown text; KeyMod and Key keep their values, so KeyModifiers and
            // KeyCode still report the previous shortcut.
            KeyString = string.Empty;
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        internal ModifierKeys KeyMod { get; set; }
        internal Key Key { get; set; }

        public string KeyString
        {
            get { return (string)GetValue(KeyStringProperty); }
            set { SetValue(KeyStringProperty, value); }
        }

        public string KeyModifiers
        {
            get
            {
                return (string)modifierKeysConverter.ConvertTo(KeyMod, typeof(System.String));
            }
            set
            {
                // Empty, "None", "Not Set" and "0" are all mapped to no modifier instead of being
                // parsed, so the placeholder text can be passed back in.
                if (string.IsNullOrEmpty(value) || value == "None" || value == "Not Set" || value == "0")
                    KeyMod = ModifierKeys.None;
                else
                    KeyMod = (ModifierKeys)modifierKeysConverter.ConvertFrom(value);
                // Rebuilds the shown text from both values: Control with A gives "Control A", and
                // no modifier gives " A".
                var km = (KeyMod == ModifierKeys.None) ? string.Empty : KeyMod.ToString();
                KeyString = km + " " + Key.ToString();
            }
        }

        public string KeyCode
        {
            get
            {
                return (string)keyConverter.ConvertTo(Key, typeof(System.String));
            }
            set
            {
                if (string.IsNullOrEmpty(value) || value == "None" || value == "Not Set" || value == "0")
                    Key = Key.None;
                else
                    Key = (System.Windows.Input.Key)keyConverter.ConvertFrom(value);
                var km = (KeyMod == ModifierKeys.None) ? string.Empty : KeyMod.ToString();
                KeyString = km + " " + Key.ToString();
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey.
            Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
            // if the key pressed is a modifier, just ignore it
            if (new[] {
                Key.LeftShift, Key.RightShift, Key.LeftAlt,Key.RightAlt,
                Key.LeftCtrl,Key.RightCtrl,  Key.RWin,Key.LWin }.Contains(key))
            {
                // was just a modifier -- ignore
                KeyMod = ModifierKeys.None;
                // A lone modifier press clears the whole shortcut, so a shortcut is stored only
                // once a non-modifier key arrives with the modifiers held.
                Key = Key.None;
                KeyString = string.Empty;
                return;
            }
            // Modifiers are read from the keyboard state at the moment of the press; holding Ctrl
            // and Shift and then pressing F5 stores Control, Shift with F5.
            KeyMod = e.KeyboardDevice.Modifiers;
            Key = key;
            var km = (KeyMod == ModifierKeys.None) ? string.Empty : KeyMod.ToString();
            KeyString = km + " " + Key.ToString();
        }

    }
}
