using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace P2ADataLinq
{
    /// <summary>Keys watched for both press and release (push-to-talk style).</summary>
    public static class KeyHooks
    {
        /// <summary>Hidden-string lookup; its strings are not in this repository (no data, no decoding).</summary>
        public static class ObfuscatedStrings
        {
            public static string Get(int id) => string.Empty;
        }

        /// <summary>
        /// A Windows low-level keyboard hook (WH_KEYBOARD_LL) that reports every key going down or
        /// up. It needs a message loop on the thread that starts it; away from Windows it does not
        /// start.
        /// </summary>
        public class KeyboardHook
        {
            private const int WH_KEYBOARD_LL = 13, WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;
            private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
            private readonly HookProc proc;
            private IntPtr hook = IntPtr.Zero;

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
            [DllImport("user32.dll")]
            private static extern bool UnhookWindowsHookEx(IntPtr hhk);
            [DllImport("user32.dll")]
            private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
            [DllImport("kernel32.dll")]
            private static extern IntPtr GetModuleHandle(string lpModuleName);

            /// <summary>Virtual-key code and true for down, false for up.</summary>
            public event Action<int, bool> KeyEvent;

            public KeyboardHook() => proc = Callback;

            public bool IsHooked => hook != IntPtr.Zero;

            public void Start()
            {
                if (IsHooked || Environment.OSVersion.Platform != PlatformID.Win32NT) return;
                using (ProcessModule module = Process.GetCurrentProcess().MainModule)
                    hook = SetWindowsHookEx(WH_KEYBOARD_LL, proc, GetModuleHandle(module.ModuleName), 0);
            }

            public void Stop()
            {
                if (IsHooked) UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
            }

            private IntPtr Callback(int nCode, IntPtr wParam, IntPtr lParam)
            {
                int msg = wParam.ToInt32();
                if (nCode >= 0 && (msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN || msg == WM_KEYUP || msg == WM_SYSKEYUP))
                    KeyEvent?.Invoke(Marshal.ReadInt32(lParam), msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN);
                return CallNextHookEx(hook, nCode, wParam, lParam);
            }
        }

        /// <summary>
        /// Raises PTTKeyPressed when its key goes down with its modifiers held (again on key
        /// repeat) and PTTKeyReleased when the key comes up.
        /// </summary>
        public class PTTKeyHook
        {
            [DllImport("user32.dll")]
            private static extern short GetAsyncKeyState(int vKey);

            public delegate void KeyPressedEventHandler(object sender, EventArgs e);
            public delegate void KeyReleasedEventHandler(object sender, EventArgs e);
            public event KeyPressedEventHandler PTTKeyPressed;
            public event KeyReleasedEventHandler PTTKeyReleased;

            private int virtualKey;

            public KeyboardHook KeyboardHook { get; private set; }
            public Key Key { get; private set; }
            public ModifierKeys Modifiers { get; private set; }

            /// <summary>Watches this key (saved key and modifier strings) from now on.</summary>
            public void SetKey(string key, string modifier)
            {
                Key = simHotkey.ParseKey(key);
                Modifiers = simHotkey.ParseModifiers(modifier);
                if (KeyboardHook == null)
                {
                    KeyboardHook = new KeyboardHook();
                    KeyboardHook.KeyEvent += OnKeyEvent;
                }
                KeyboardHook.Start();
                if (KeyboardHook.IsHooked) virtualKey = KeyInterop.VirtualKeyFromKey(Key);
            }

            private void OnKeyEvent(int vk, bool down)
            {
                if (vk != virtualKey || Key == Key.None) return;
                if (!down) PTTKeyReleased?.Invoke(this, EventArgs.Empty);
                else if (HeldModifiers() == Modifiers) PTTKeyPressed?.Invoke(this, EventArgs.Empty);
            }

            private static ModifierKeys HeldModifiers()
            {
                ModifierKeys held = ModifierKeys.None;
                if (GetAsyncKeyState(0x12) < 0) held |= ModifierKeys.Alt;
                if (GetAsyncKeyState(0x11) < 0) held |= ModifierKeys.Control;
                if (GetAsyncKeyState(0x10) < 0) held |= ModifierKeys.Shift;
                if (GetAsyncKeyState(0x5B) < 0 || GetAsyncKeyState(0x5C) < 0) held |= ModifierKeys.Windows;
                return held;
            }
        }
    }
}
