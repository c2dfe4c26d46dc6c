using System;
using System.Runtime.InteropServices;

namespace WelmeDor.Utilities
{
    /// <summary>
    /// The types a low-level (WH_KEYBOARD_LL) keyboard hook reports, as GlobalKeyboardHookEventArgs
    /// carries them: the message of the key event and the hook's KBDLLHOOKSTRUCT.
    /// </summary>
    class GlobalKeyboardHook
    {
        public enum KeyboardState
        {
            KeyDown = 0x0100,
            KeyUp = 0x0101,
            SysKeyDown = 0x0104,
            SysKeyUp = 0x0105
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LowLevelKeyboardInputEvent
        {
            public int VirtualCode;
            public int HardwareScanCode;
            public int Flags;
            public int TimeStamp;
            public IntPtr AdditionalInformation;
        }
    }
}
