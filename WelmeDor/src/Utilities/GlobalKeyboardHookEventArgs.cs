/*
 * Event data for GlobalKeyboardHook: one low-level keyboard event and its key state, both
 * read-only after construction. It also inherits the Handled flag, which a handler can set.
 */
using System.ComponentModel;

namespace WelmeDor.Utilities
{
    class GlobalKeyboardHookEventArgs : HandledEventArgs
    {
        public GlobalKeyboardHook.KeyboardState KeyboardState { get; private set; }
        public GlobalKeyboardHook.LowLevelKeyboardInputEvent KeyboardData { get; private set; }
        public GlobalKeyboardHookEventArgs(GlobalKeyboardHook.LowLevelKeyboardInputEvent keyboardData, GlobalKeyboardHook.KeyboardState keyboardState) { KeyboardData = keyboardData; KeyboardState = keyboardState; }
    }
}
