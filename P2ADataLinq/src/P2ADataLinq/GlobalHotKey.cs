using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace P2ADataLinq
{
    /// <summary>
    /// The system-wide hotkeys (Windows RegisterHotKey) of the simHotkey objects. A hidden
    /// message window on the UI thread receives WM_HOTKEY and raises the matching simHotkey's
    /// KeyPressed. Away from Windows nothing is registered with the system: the hotkeys are only
    /// kept in the list, so they never fire.
    /// </summary>
    public static class GlobalHotKey
    {
        private const int WM_HOTKEY = 0x0312;
        private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private static readonly List<simHotkey> hotKeys = new List<simHotkey>();
        private static object window; // the HwndSource, kept alive here
        private static IntPtr windowHandle;
        private static int lastId;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>Creates the hidden hotkey window on the program's UI thread (once).</summary>
        public static void InitializeWindowOnUIThread()
        {
            if (OnWindows && window == null) CreateWindow();
        }

        // Kept apart so that the WPF types are only loaded on Windows.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateWindow()
        {
            Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            dispatcher.Invoke(() =>
            {
                var source = new HwndSource(new HwndSourceParameters("P2AHotKeys") { WindowStyle = 0, ParentWindow = new IntPtr(-3) });
                source.AddHook(new HwndSourceHook(WndProc));
                windowHandle = source.Handle;
                window = source;
            });
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                simHotkey hotKey;
                lock (hotKeys) hotKey = hotKeys.FirstOrDefault(h => h.currentId == wParam.ToInt32());
                if (hotKey != null && hotKey.HotKeyActive) hotKey.OnKeyPressed();
                handled = hotKey != null;
            }
            return IntPtr.Zero;
        }

        /// <summary>Registers the hotkey under a new id; false when the system refuses it.</summary>
        internal static bool RegisterHotKey(simHotkey hotKey)
        {
            UnRegisterHotKey(hotKey);
            hotKey.currentId = ++lastId;
            if (OnWindows && window != null
                && !RegisterHotKey(windowHandle, hotKey.currentId, (uint)hotKey.keyModifiers, (uint)KeyInterop.VirtualKeyFromKey(hotKey.Hotkey)))
            {
                hotKey.currentId = 0;
                return false;
            }
            lock (hotKeys) hotKeys.Add(hotKey);
            return true;
        }

        public static bool UnRegisterHotKey(simHotkey hotKey)
        {
            bool removed;
            lock (hotKeys) removed = hotKeys.Remove(hotKey);
            if (removed && OnWindows && window != null) UnregisterHotKey(windowHandle, hotKey.currentId);
            hotKey.currentId = 0;
            return removed;
        }

        /// <summary>Unregisters the hotkey registered for these saved modifier and key strings.</summary>
        public static bool UnRegisterHotKey(string keyModifiers, string keyCode)
        {
            int index = GetHotKeyIndex(simHotkey.ParseModifiers(keyModifiers), simHotkey.ParseKey(keyCode));
            simHotkey hotKey;
            lock (hotKeys) hotKey = index < 0 ? null : hotKeys[index];
            return hotKey != null && UnRegisterHotKey(hotKey);
        }

        /// <summary>The position of the registered hotkey for this key combination, or -1.</summary>
        public static int GetHotKeyIndex(ModifierKeys keyModifiers, Key hotkey)
        {
            lock (hotKeys) return hotKeys.FindIndex(h => h.keyModifiers == keyModifiers && h.Hotkey == hotkey);
        }

        public static bool ClearAllHotKeys()
        {
            simHotkey[] all;
            lock (hotKeys) all = hotKeys.ToArray();
            return all.All(UnRegisterHotKey);
        }
    }
}
