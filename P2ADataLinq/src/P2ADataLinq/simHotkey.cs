using System;
using System.Linq;
using System.Windows.Input;

namespace P2ADataLinq
{
    /// <summary>
    /// One system-wide hotkey (press only), registered through GlobalHotKey. Keys and modifiers
    /// come as the settings store them: WPF key names ("F5") and modifier names ("Ctrl+Shift").
    /// </summary>
    public class simHotkey
    {
        public Key Hotkey { get; private set; }
        public ModifierKeys keyModifiers { get; private set; }
        public int currentId { get; internal set; }
        public bool HotKeyActive { get; set; }
        public event EventHandler KeyPressed;

        /// <summary>Registers this key combination (in place of any earlier one); false if it cannot be.</summary>
        public bool SetHotKey(string key, string modifier)
        {
            Hotkey = ParseKey(key);
            keyModifiers = ParseModifiers(modifier);
            HotKeyActive = Hotkey != Key.None && GlobalHotKey.RegisterHotKey(this);
            return HotKeyActive;
        }

        internal void OnKeyPressed() => KeyPressed?.Invoke(this, EventArgs.Empty);

        internal static Key ParseKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return Key.None;
            try
            {
                return (Key)new KeyConverter().ConvertFromInvariantString(key);
            }
            catch (Exception)
            {
                // KeyConverter is not there on every runtime: the plain key names still parse.
                return Enum.TryParse(key.Trim(), true, out Key k) && !char.IsDigit(key.Trim()[0]) ? k : Key.None;
            }
        }

        internal static ModifierKeys ParseModifiers(string modifiers)
        {
            ModifierKeys result = ModifierKeys.None;
            foreach (string part in (modifiers ?? "").Split(new[] { '+', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()))
            {
                string name = part.Equals("Ctrl", StringComparison.OrdinalIgnoreCase) ? "Control"
                    : part.Equals("Win", StringComparison.OrdinalIgnoreCase) ? "Windows" : part;
                if (Enum.TryParse(name, true, out ModifierKeys m)) result |= m;
            }
            return result;
        }
    }
}
