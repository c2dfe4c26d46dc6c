/*
 * Bridges user-configured keyboard shortcuts to this class's public events. Two mechanisms are
 * used: the PTT, SIMConnect and ident keys use KeyHooks.PTTKeyHook objects that report both press
 * and release, which are paired through a per-key active flag, while the copilot speak, speech
 * output, XPDR mode, play chatter and minimize keys use simHotkey objects registered through
 * GlobalHotKey that report presses only. AppSettings is the shared state: Init and Set methods
 * read each key's code, modifiers and enabled flag from it, every handler rechecks the enabled
 * flag before raising, and the Deactivate methods clear it. Init must run first, since it prepares
 * GlobalHotKey and clears existing registrations before configuring the keys.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace P2ADataLinq
{
    public class HotKeyMgr
    {
        /// <summary>
        /// Guards Init so that its window setup, clearing and per-key setup run at most once per
        /// instance; nothing in this class resets it.
        /// </summary>
        private bool hotKeyRegistered;

        /// <summary>
        /// The PTT, SIMConnect and ident events carry JoystickButtonPressedEventArgs although they
        /// come from the keyboard; the handlers below always build them with null and 0.
        /// </summary>
        public delegate void PTTKeyPressedEventHandler(object sender, JoystickButtonPressedEventArgs e);

        public delegate void PTTKeyReleasedEventHandler(object sender, JoystickButtonPressedEventArgs e);
        /// <summary>
        /// Push-to-talk hook; SetPTTKey gives it a key and attaches the press and release handlers,
        /// and Close stops its KeyboardHook.
        /// </summary>
        private KeyHooks.PTTKeyHook pttHotKey = new KeyHooks.PTTKeyHook();
        /// <summary>
        /// Latch between press and release: set on the first press and cleared on release, so
        /// repeated press notifications before a release raise PTTKeyPressed once. Example: press,
        /// press, release gives one PTTKeyPressed and one PTTKeyReleased.
        /// </summary>
        private bool pttKeyActive;
        public event HotKeyMgr.PTTKeyPressedEventHandler PTTKeyPressed;
        public event HotKeyMgr.PTTKeyReleasedEventHandler PTTKeyReleased;

        public delegate void SIMConnectKeyPressedEventHandler(object sender, JoystickButtonPressedEventArgs e);

        public delegate void SIMConnectKeyReleasedEventHandler(object sender, JoystickButtonPressedEventArgs e);
        /// <summary>
        /// Configured only through InitSIMConnectKey or SetSIMConnectKey, and Init calls neither,
        /// so a caller must set this key up separately.
        /// </summary>
        private KeyHooks.PTTKeyHook simConnectHotKey = new KeyHooks.PTTKeyHook();
        private bool simConnectKeyActive;
        public event HotKeyMgr.SIMConnectKeyPressedEventHandler SIMConnectKeyPressed;
        public event HotKeyMgr.SIMConnectKeyReleasedEventHandler SIMConnectKeyReleased;

        public delegate void IdentKeyPressedEventHandler(object sender, JoystickButtonPressedEventArgs e);

        public delegate void IdentKeyReleasedEventHandler(object sender, JoystickButtonPressedEventArgs e);
        /// <summary>
        /// Ident hook, configured by SetIdentKey and stopped by Close like the PTT hook.
        /// </summary>
        private KeyHooks.PTTKeyHook identHotKey = new KeyHooks.PTTKeyHook();
        private bool identKeyActive;
        public event HotKeyMgr.IdentKeyPressedEventHandler IdentKeyPressed;
        public event HotKeyMgr.IdentKeyReleasedEventHandler IdentKeyReleased;

        public delegate void CopilotSpeakKeyPressedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// simHotkey keys have no release event and no latch; their state lives in the object's
        /// currentId and HotKeyActive and in the AppSettings enabled flag.
        /// </summary>
        private simHotkey copilotSpeakHotKey = new simHotkey();
        public event HotKeyMgr.CopilotSpeakKeyPressedEventHandler CopilotSpeakKeyPressed;

        public delegate void SpeechOutputKeyPressedEventHandler(object sender, EventArgs e);
        private simHotkey speechOutputHotKey = new simHotkey();
        public event HotKeyMgr.SpeechOutputKeyPressedEventHandler SpeechOutputKeyPressed;

        public delegate void XPDRModeKeyPressedEventHandler(object sender, EventArgs e);
        private simHotkey xPDRModeHotKey = new simHotkey();
        public event HotKeyMgr.XPDRModeKeyPressedEventHandler XPDRModeKeyPressed;
        
        public delegate void PlayChatterKeyPressedEventHandler(object sender, EventArgs e);
        private simHotkey playChatterHotKey = new simHotkey();
        public event HotKeyMgr.PlayChatterKeyPressedEventHandler PlayChatterHotKeyPressed;

        public delegate void MinimizeKeyPressedEventHandler(object sender, EventArgs e);
        private simHotkey minimizeHotKey = new simHotkey();
        public event HotKeyMgr.MinimizeKeyPressedEventHandler MinimizeHotKeyPressed;

        /// <summary>
        /// Registers nothing; no shortcut is active until Init or a Set method runs.
        /// </summary>
        public HotKeyMgr()
        {
        }

        public void Init()
        {
            if (hotKeyRegistered == false)
            {
                GlobalHotKey.InitializeWindowOnUIThread();
                // Blocks the calling thread for one second after the window is requested, so
                // ClearAllHotKeys only runs after that wait.
                Task.Delay(1000).GetAwaiter().GetResult();
                // Removes existing registrations so the per-key setup below starts from none; the
                // returned value is not used.
                var success = GlobalHotKey.ClearAllHotKeys();

                // Set before the per-key calls, so any later call to Init returns at once even if
                // one of those calls throws.
                hotKeyRegistered = true;

                // Each call below reads AppSettings itself and does nothing for a key that is
                // disabled or has no stored code.
                InitPTTKey();
                InitIdentKey();
                InitCopilotSpeakKey();
                InitPlayChatterKey();
                InitSpeechOutputKey();
                InitXPDRModeKey();
                InitMinimizeKey();
            }
        }

        /// <summary>
        /// Stops the keyboard hooks of the PTT and ident keys when they exist; simHotkey
        /// registrations are released only through the Deactivate methods.
        /// </summary>
        public void Close()
        {
            if (pttHotKey.KeyboardHook != null)
            {
                pttHotKey.KeyboardHook.Stop();
            }
            if (identHotKey.KeyboardHook != null)
            {
                identHotKey.KeyboardHook.Stop();
            }
        }

        #region PTT Key
        /// <summary>
        /// Recreates the hook if the field was set to null, then configures it from stored settings
        /// only when a key code is stored and PTTHotKeyEnabled is true; otherwise the hook keeps
        /// what it had.
        /// </summary>
        public void InitPTTKey()
        {
            if (pttHotKey == null)
            {
                pttHotKey = new KeyHooks.PTTKeyHook();
            }

            if (!string.IsNullOrEmpty(AppSettings.PTTKeyCode))
            {
                if (AppSettings.PTTHotKeyEnabled)
                {
                    SetPTTKey(AppSettings.PTTKeyCode, AppSettings.PTTKeyMods);
                }
            }
        }
        /// <summary>
        /// Also called with new values from outside; it does nothing when key is null or empty or
        /// PTTHotKeyEnabled is false, so the setting must be enabled before calling.
        /// </summary>
        internal void SetPTTKey(string key, string modifier)
        {
            if (pttHotKey == null)
            {
                pttHotKey = new KeyHooks.PTTKeyHook();
            }

            if (pttHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.PTTHotKeyEnabled)
                    {
                        pttHotKey.SetKey(key, modifier);
                        // Removing before adding leaves exactly one subscription per handler, so
                        // calling this again to change the key does not raise each event several
                        // times.
                        pttHotKey.PTTKeyPressed -= new KeyHooks.PTTKeyHook.KeyPressedEventHandler(PttHotKey_KeyPressed);
                        pttHotKey.PTTKeyPressed += new KeyHooks.PTTKeyHook.KeyPressedEventHandler(PttHotKey_KeyPressed);
                        pttHotKey.PTTKeyReleased -= new KeyHooks.PTTKeyHook.KeyReleasedEventHandler(PttHotKey_KeyReleased);
                        pttHotKey.PTTKeyReleased += new KeyHooks.PTTKeyHook.KeyReleasedEventHandler(PttHotKey_KeyReleased);
                    }
                }
            }
        }
        /// <summary>
        /// Only clears the stored settings: the hook keeps its key and handlers, but both handlers
        /// check PTTHotKeyEnabled and so stop raising events. The stored code becomes the name of
        /// Key.None rather than empty, so InitPTTKey still passes its empty check and is stopped
        /// only by the disabled flag.
        /// </summary>
        public void DeactivatePTTKey()
        {
            AppSettings.PTTHotKeyEnabled = false;
            AppSettings.PTTKeyCode = Key.None.ToString();
            AppSettings.PTTKeyMods = ModifierKeys.None.ToString();
        }
        private void PttHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.PTTHotKeyEnabled)
            {
                if (!pttKeyActive)
                {
                    pttKeyActive = true;
                    // The delegate is copied to a local before the check and call, so a subscriber
                    // leaving in between cannot cause a null call. The latch is set before the
                    // early return, so a later release still clears it.
                    HotKeyMgr.PTTKeyPressedEventHandler pTTKeyPressed = PTTKeyPressed;
                    if (pTTKeyPressed == null)
                    {
                        return;
                    }
                    pTTKeyPressed(this, new JoystickButtonPressedEventArgs(null, 0));
                }
            }
        }
        /// <summary>
        /// If the key is disabled between press and release, this handler skips and the latch stays
        /// set; after re-enabling, the first press then raises nothing and the following release
        /// raises PTTKeyReleased.
        /// </summary>
        private void PttHotKey_KeyReleased(object sender, EventArgs e)
        {
            if (AppSettings.PTTHotKeyEnabled)
            {
                if (pttKeyActive)
                {
                    pttKeyActive = false;
                    PTTKeyReleased?.Invoke(this, new JoystickButtonPressedEventArgs(null, 0));
                }
            }
        }
        #endregion

        #region SIMConnect Key
        /// <summary>
        /// Same pattern as InitPTTKey, reading the SIMConnect code, modifiers and enabled flag.
        /// </summary>
        public void InitSIMConnectKey()
        {
            if (simConnectHotKey == null)
            {
                simConnectHotKey = new KeyHooks.PTTKeyHook();
            }
            if (!string.IsNullOrEmpty(AppSettings.SIMConnectKeyCode))
            {
                if (AppSettings.SIMConnectHotKeyEnabled)
                {
                    SetSIMConnectKey(AppSettings.SIMConnectKeyCode, AppSettings.SIMConnectKeyMods);
                }
            }
        }
        /// <summary>
        /// No effect for an empty key or while SIMConnectHotKeyEnabled is false; otherwise sets the
        /// key and re-attaches both handlers once.
        /// </summary>
        internal void SetSIMConnectKey(string key, string modifier)
        {
            if (simConnectHotKey == null)
            {
                simConnectHotKey = new KeyHooks.PTTKeyHook();
            }
            if (simConnectHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.SIMConnectHotKeyEnabled)
                    {
                        simConnectHotKey.SetKey(key, modifier);
                        simConnectHotKey.PTTKeyPressed -= new KeyHooks.PTTKeyHook.KeyPressedEventHandler(SimConnectHotKey_KeyPressed);
                        simConnectHotKey.PTTKeyPressed += new KeyHooks.PTTKeyHook.KeyPressedEventHandler(SimConnectHotKey_KeyPressed);
                        simConnectHotKey.PTTKeyReleased -= new KeyHooks.PTTKeyHook.KeyReleasedEventHandler(SimConnectHotKey_KeyReleased);
                        simConnectHotKey.PTTKeyReleased += new KeyHooks.PTTKeyHook.KeyReleasedEventHandler(SimConnectHotKey_KeyReleased);
                    }
                }
            }
        }
        /// <summary>
        /// Clears only the settings; the hook stays configured, and the handlers stop raising
        /// because they check the enabled flag.
        /// </summary>
        public void DeactivateSIMConnectKey()
        {
            AppSettings.SIMConnectHotKeyEnabled = false;
            AppSettings.SIMConnectKeyCode = Key.None.ToString();
            AppSettings.SIMConnectKeyMods = ModifierKeys.None.ToString();
        }
        /// <summary>
        /// Same press latch as the PTT key: one SIMConnectKeyPressed per press until a release
        /// clears simConnectKeyActive.
        /// </summary>
        private void SimConnectHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.SIMConnectHotKeyEnabled)
            {
                if (!simConnectKeyActive)
                {
                    simConnectKeyActive = true;
                    SIMConnectKeyPressed?.Invoke(this, new JoystickButtonPressedEventArgs(null, 0));
                }
            }
        }
        /// <summary>
        /// Raises the release event only after a latched press while the key is enabled.
        /// </summary>
        private void SimConnectHotKey_KeyReleased(object sender, EventArgs e)
        {
            if (AppSettings.SIMConnectHotKeyEnabled)
            {
                if (simConnectKeyActive)
                {
                    simConnectKeyActive = false;
                    SIMConnectKeyReleased?.Invoke(this, new JoystickButtonPressedEventArgs(null, 0));
                }
            }
        }
        #endregion

        #region Ident Key
        /// <summary>
        /// Same pattern as InitPTTKey for the ident settings; Init calls it right after InitPTTKey.
        /// </summary>
        public void InitIdentKey()
        {
            if (identHotKey == null)
            {
                identHotKey = new KeyHooks.PTTKeyHook();
            }

            if (!string.IsNullOrEmpty(AppSettings.IdentKeyCode))
            {
                if (AppSettings.IdentHotKeyEnabled)
                {
                    SetIdentKey(AppSettings.IdentKeyCode, AppSettings.IdentKeyMods);
                }
            }
        }
        /// <summary>
        /// No effect for an empty key or while IdentHotKeyEnabled is false; otherwise sets the key
        /// and re-attaches both handlers once.
        /// </summary>
        internal void SetIdentKey(string key, string modifier)
        {
            if (identHotKey == null)
            {
                identHotKey = new KeyHooks.PTTKeyHook();
            }

            if (identHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.IdentHotKeyEnabled)
                    {
                        identHotKey.SetKey(key, modifier);
                        identHotKey.PTTKeyPressed -= new KeyHooks.PTTKeyHook.KeyPressedEventHandler(IdentHotKey_KeyPressed);
                        identHotKey.PTTKeyPressed += new KeyHooks.PTTKeyHook.KeyPressedEventHandler(IdentHotKey_KeyPressed);
                        identHotKey.PTTKeyReleased -= new KeyHooks.PTTKeyHook.KeyReleasedEventHandler(IdentHotKey_KeyReleased);
                        identHotKey.PTTKeyReleased += new KeyHooks.PTTKeyHook.KeyReleasedEventHandler(IdentHotKey_KeyReleased);
                    }
                }
            }
        }
        /// <summary>
        /// Clears only the settings; the hook keeps its handlers, which stop raising because they
        /// check IdentHotKeyEnabled.
        /// </summary>
        public void DeactivateIdentKey()
        {
            AppSettings.IdentHotKeyEnabled = false;
            AppSettings.IdentKeyCode = Key.None.ToString();
            AppSettings.IdentKeyMods = ModifierKeys.None.ToString();
        }
        /// <summary>
        /// Latched like the PTT key: repeated presses before a release raise IdentKeyPressed once.
        /// </summary>
        private void IdentHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.IdentHotKeyEnabled)
            {
                if (!identKeyActive)
                {
                    identKeyActive = true;
                    IdentKeyPressed?.Invoke(this, new JoystickButtonPressedEventArgs(null, 0));
                }
            }
        }
        /// <summary>
        /// A release without a latched press, or while disabled, raises nothing and leaves the
        /// latch unchanged.
        /// </summary>
        private void IdentHotKey_KeyReleased(object sender, EventArgs e)
        {
            if (AppSettings.IdentHotKeyEnabled)
            {
                if (identKeyActive)
                {
                    identKeyActive = false;
                    IdentKeyReleased?.Invoke(this, new JoystickButtonPressedEventArgs(null, 0));
                }
            }
        }
        #endregion

        #region Copilot Speak Key
        /// <summary>
        /// Takes the key values from the caller; the parameterless overload reads them from
        /// AppSettings. Nothing happens for an empty code or while the setting is disabled, and the
        /// handler is re-attached once.
        /// </summary>
        public void InitCopilotSpeakKey(string KeyCode, string KeyMod)
        {
            if (!string.IsNullOrEmpty(KeyCode))
            {
                if (AppSettings.CopilotSpeakHotKeyEnabled)
                {
                    copilotSpeakHotKey.SetHotKey(KeyCode, KeyMod);
                    copilotSpeakHotKey.KeyPressed -= CopilotSpeakHotKey_KeyPressed;
                    copilotSpeakHotKey.KeyPressed += CopilotSpeakHotKey_KeyPressed;
                }
            }
        }
        /// <summary>
        /// Unregisters through the hotkey object when its currentId is positive, otherwise by the
        /// modifiers and code stored in AppSettings. Settings are cleared and HotKeyActive reset
        /// only when unregistering returned true, so after a false result the key stays enabled in
        /// settings and the call can be repeated.
        /// </summary>
        public bool DeactivateCopilotSpeakKey()
        {
            bool bRet = false;
            if (copilotSpeakHotKey != null)
            {
                if (copilotSpeakHotKey.currentId > 0)
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(copilotSpeakHotKey);
                }
                else
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.CopilotSpeakKeyMods, AppSettings.CopilotSpeakKeyCode);
                }
            }
            else
            {
                bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.CopilotSpeakKeyMods, AppSettings.CopilotSpeakKeyCode);
            }
            if (bRet)
            {
                copilotSpeakHotKey.HotKeyActive = false;
                AppSettings.CopilotSpeakHotKeyEnabled = false;
                AppSettings.CopilotSpeakKeyCode = Key.None.ToString();
                AppSettings.CopilotSpeakKeyMods = ModifierKeys.None.ToString();
            }

            return bRet;
        }

        /// <summary>
        /// Passes the stored code and modifiers to the overload only when the key is enabled; the
        /// overload also rejects an empty code.
        /// </summary>
        public void InitCopilotSpeakKey()
        {
            if (copilotSpeakHotKey != null)
            {
                if (AppSettings.CopilotSpeakHotKeyEnabled)
                {
                    string keyCode = AppSettings.CopilotSpeakKeyCode.ToString();
                    string keyMods = AppSettings.CopilotSpeakKeyMods.ToString();
                    InitCopilotSpeakKey(keyCode, keyMods);
                }
            }
        }

        /// <summary>
        /// When HotKeysRequireFocus is false every enabled press is raised. When it is true, the
        /// press is raised only if the upper-cased active window title from
        /// Helper.GetActiveWindowName contains one of six looked-up strings or starts with a
        /// seventh; otherwise it is dropped.
        /// </summary>
        private void CopilotSpeakHotKey_KeyPressed(object sender, EventArgs ea)
        {
            if (AppSettings.CopilotSpeakHotKeyEnabled)
            {
                string strName = Helper.GetActiveWindowName();
                /* Ignore hotkey request if app doesn't have focus. */
                if ((AppSettings.HotKeysRequireFocus == false) ||
                    ((strName.ToUpper().Contains(KeyHooks.ObfuscatedStrings.Get(27447))) ||
                    (strName.ToUpper().StartsWith(KeyHooks.ObfuscatedStrings.Get(27466))) ||
                    (strName.ToUpper().Contains(KeyHooks.ObfuscatedStrings.Get(27475))) ||
                    (strName.ToUpper().Contains(KeyHooks.ObfuscatedStrings.Get(27492))) ||
                    (strName.ToUpper().Contains(KeyHooks.ObfuscatedStrings.Get(27511))) ||
                    (strName.ToUpper().Contains(KeyHooks.ObfuscatedStrings.Get(27530))) ||
                    (strName.ToUpper().Contains(KeyHooks.ObfuscatedStrings.Get(27547)))))
                {
                    if (CopilotSpeakKeyPressed != null)
                    {
                        CopilotSpeakKeyPressed?.Invoke(this, new EventArgs());
                    }
                }
            }
        }

        #endregion

        #region Speech Output Toggle Key

        /// <summary>
        /// Recreates the hotkey object if the field is null, then applies stored settings when a
        /// code is stored and the key is enabled.
        /// </summary>
        public void InitSpeechOutputKey()
        {
            if (speechOutputHotKey == null)
            {
                speechOutputHotKey = new simHotkey();
            }
            if (!string.IsNullOrEmpty(AppSettings.SpeechOutputKeyCode))
            {
                if (AppSettings.SpeechOutputHotKeyEnabled)
                {
                    SetSpeechOutputKey(AppSettings.SpeechOutputKeyCode, AppSettings.SpeechOutputKeyMods);
                }
            }
        }
        /// <summary>
        /// SetHotKey receives the new key and modifiers, then the press handler is re-attached so
        /// it is subscribed exactly once.
        /// </summary>
        internal void SetSpeechOutputKey(string key, string modifier)
        {
            if (speechOutputHotKey == null)
            {
                speechOutputHotKey = new simHotkey();
            }
            if (speechOutputHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.SpeechOutputHotKeyEnabled)
                    {
                        speechOutputHotKey.SetHotKey(key, modifier);
                        speechOutputHotKey.KeyPressed -= speechOutputHotKey_KeyPressed;
                        speechOutputHotKey.KeyPressed += speechOutputHotKey_KeyPressed;
                    }
                }
            }
        }
        /// <summary>
        /// Same unregister rule as DeactivateCopilotSpeakKey: the object's id when positive, else
        /// the stored modifiers and code; settings change only on success.
        /// </summary>
        public bool DeactivateSpeechOutputKey()
        {
            bool bRet = false;
            if (speechOutputHotKey != null)
            {
                if (speechOutputHotKey.currentId > 0)
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(speechOutputHotKey);
                }
                else
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.SpeechOutputKeyMods, AppSettings.SpeechOutputKeyCode);
                }
            }
            else
            {
                bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.SpeechOutputKeyMods, AppSettings.SpeechOutputKeyCode);
            }
            if (bRet)
            {
                speechOutputHotKey.HotKeyActive = false;
                AppSettings.SpeechOutputHotKeyEnabled = false;
                AppSettings.SpeechOutputKeyCode = Key.None.ToString();
                AppSettings.SpeechOutputKeyMods = ModifierKeys.None.ToString();
            }

            return bRet;
        }

        /// <summary>
        /// Registers again from stored settings only when GlobalHotKey returns a negative index for
        /// the object's current modifiers and key, then marks the object active and the setting
        /// enabled. It does not attach the press handler, so SetSpeechOutputKey must have run on
        /// this object for presses to reach SpeechOutputKeyPressed.
        /// </summary>
        internal void ActivateSpeechOutputKey()
        {
            if (GlobalHotKey.GetHotKeyIndex(speechOutputHotKey.keyModifiers, speechOutputHotKey.Hotkey) < 0)
            {
                speechOutputHotKey.SetHotKey(AppSettings.SpeechOutputKeyCode, AppSettings.SpeechOutputKeyMods);
            }

            speechOutputHotKey.HotKeyActive = true;
            AppSettings.SpeechOutputHotKeyEnabled = true;
        }

        /// <summary>
        /// Forwards the simHotkey's own EventArgs unchanged; a press while the setting is disabled
        /// is dropped.
        /// </summary>
        private void speechOutputHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.SpeechOutputHotKeyEnabled)
            {
                SpeechOutputKeyPressed?.Invoke(this, e);
            }
        }
        #endregion

        #region XPDR Mode Key

        /// <summary>
        /// Same flow as InitSpeechOutputKey for the XPDR mode settings.
        /// </summary>
        public void InitXPDRModeKey()
        {
            if (xPDRModeHotKey == null)
            {
                xPDRModeHotKey = new simHotkey();
            }
            if (!string.IsNullOrEmpty(AppSettings.XPDRModeKeyCode))
            {
                if (AppSettings.XPDRModeHotKeyEnabled)
                {
                    SetXPDRModeKey(AppSettings.XPDRModeKeyCode, AppSettings.XPDRModeKeyMods);
                }
            }
        }
        /// <summary>
        /// Ignored for an empty key or while XPDRModeHotKeyEnabled is false; otherwise sets the key
        /// and re-attaches the press handler once.
        /// </summary>
        internal void SetXPDRModeKey(string key, string modifier)
        {
            if (xPDRModeHotKey == null)
            {
                xPDRModeHotKey = new simHotkey();
            }
            if (xPDRModeHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.XPDRModeHotKeyEnabled)
                    {
                        xPDRModeHotKey.SetHotKey(key, modifier);
                        xPDRModeHotKey.KeyPressed -= xPDRModeHotKey_KeyPressed;
                        xPDRModeHotKey.KeyPressed += xPDRModeHotKey_KeyPressed;
                    }
                }
            }
        }
        /// <summary>
        /// Clears XPDR mode settings only when unregistering, by id or by stored values, returns
        /// true.
        /// </summary>
        public bool DeactivateXPDRModeKey()
        {
            bool bRet = false;
            if (xPDRModeHotKey != null)
            {
                if (xPDRModeHotKey.currentId > 0)
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(xPDRModeHotKey);
                }
                else
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.XPDRModeKeyMods, AppSettings.XPDRModeKeyCode);
                }
            }
            else
            {
                bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.XPDRModeKeyMods, AppSettings.XPDRModeKeyCode);
            }
            if (bRet)
            {
                xPDRModeHotKey.HotKeyActive = false;
                AppSettings.XPDRModeHotKeyEnabled = false;
                AppSettings.XPDRModeKeyCode = Key.None.ToString();
                AppSettings.XPDRModeKeyMods = ModifierKeys.None.ToString();
            }

            return bRet;
        }

        /// <summary>
        /// Re-registers from stored settings only when the current key is not found by index; the
        /// press handler must already be attached by SetXPDRModeKey.
        /// </summary>
        internal void ActivateXPDRModeKey()
        {
            if (GlobalHotKey.GetHotKeyIndex(xPDRModeHotKey.keyModifiers, xPDRModeHotKey.Hotkey) < 0)
            {
                xPDRModeHotKey.SetHotKey(AppSettings.XPDRModeKeyCode, AppSettings.XPDRModeKeyMods);
            }

            xPDRModeHotKey.HotKeyActive = true;
            AppSettings.XPDRModeHotKeyEnabled = true;
        }

        /// <summary>
        /// Raised only while the XPDR mode setting is enabled, passing the original EventArgs
        /// through.
        /// </summary>
        private void xPDRModeHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.XPDRModeHotKeyEnabled)
            {
                XPDRModeKeyPressed?.Invoke(this, e);
            }
        }
        #endregion

        #region PlayChatter Key

        /// <summary>
        /// Same flow as the other simHotkey keys for the play chatter settings.
        /// </summary>
        public void InitPlayChatterKey()
        {
            if (playChatterHotKey == null)
            {
                playChatterHotKey = new simHotkey();
            }
            if (!string.IsNullOrEmpty(AppSettings.PlayChatterKeyCode))
            {
                if (AppSettings.PlayChatterHotKeyEnabled)
                {
                    SetPlayChatterKey(AppSettings.PlayChatterKeyCode, AppSettings.PlayChatterKeyMods);
                }
            }
        }
        /// <summary>
        /// Ignored for an empty key or while PlayChatterHotKeyEnabled is false; otherwise sets the
        /// key and re-attaches the handler once.
        /// </summary>
        internal void SetPlayChatterKey(string key, string modifier)
        {
            if (playChatterHotKey == null)
            {
                playChatterHotKey = new simHotkey();
            }
            if (playChatterHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.PlayChatterHotKeyEnabled)
                    {
                        playChatterHotKey.SetHotKey(key, modifier);
                        playChatterHotKey.KeyPressed -= PlayChatterHotKey_KeyPressed;
                        playChatterHotKey.KeyPressed += PlayChatterHotKey_KeyPressed;
                    }
                }
            }
        }
        /// <summary>
        /// Settings are cleared only when unregistering succeeds; a false result leaves the key
        /// enabled in settings.
        /// </summary>
        public bool DeactivatePlayChatterKey()
        {
            bool bRet = false;
            if (playChatterHotKey != null)
            {
                if (playChatterHotKey.currentId > 0)
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(playChatterHotKey);
                }
                else
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.PlayChatterKeyMods, AppSettings.PlayChatterKeyCode);
                }
            }
            else
            {
                bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.PlayChatterKeyMods, AppSettings.PlayChatterKeyCode);
            }
            if (bRet)
            {
                playChatterHotKey.HotKeyActive = false;
                AppSettings.PlayChatterHotKeyEnabled = false;
                AppSettings.PlayChatterKeyCode = Key.None.ToString();
                AppSettings.PlayChatterKeyMods = ModifierKeys.None.ToString();
            }

            return bRet;
        }

        /// <summary>
        /// Re-registers from stored settings only when GlobalHotKey returns a negative index, then
        /// marks the key active and enabled.
        /// </summary>
        internal void ActivatePlayChatterKey()
        {
            if (GlobalHotKey.GetHotKeyIndex(playChatterHotKey.keyModifiers, playChatterHotKey.Hotkey) < 0)
            {
                playChatterHotKey.SetHotKey(AppSettings.PlayChatterKeyCode, AppSettings.PlayChatterKeyMods);
            }

            playChatterHotKey.HotKeyActive = true;
            AppSettings.PlayChatterHotKeyEnabled = true;
        }

        /// <summary>
        /// Raises PlayChatterHotKeyPressed with the original EventArgs only while the setting is
        /// enabled.
        /// </summary>
        private void PlayChatterHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.PlayChatterHotKeyEnabled)
            {
                PlayChatterHotKeyPressed?.Invoke(this, e);
            }
        }
        #endregion

        #region Minimize Window Key

        /// <summary>
        /// Same flow for the minimize key; Init calls it last.
        /// </summary>
        public void InitMinimizeKey()
        {
            if (minimizeHotKey == null)
            {
                minimizeHotKey = new simHotkey();
            }
            if (!string.IsNullOrEmpty(AppSettings.MinimizeKeyCode))
            {
                if (AppSettings.MinimizeHotKeyEnabled)
                {
                    SetMinimizeKey(AppSettings.MinimizeKeyCode, AppSettings.MinimizeKeyMods);
                }
            }
        }
        /// <summary>
        /// Ignored for an empty key or while MinimizeHotKeyEnabled is false; otherwise sets the key
        /// and re-attaches the handler once.
        /// </summary>
        internal void SetMinimizeKey(string key, string modifier)
        {
            if (minimizeHotKey == null)
            {
                minimizeHotKey = new simHotkey();
            }
            if (minimizeHotKey != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (AppSettings.MinimizeHotKeyEnabled)
                    {
                        minimizeHotKey.SetHotKey(key, modifier);
                        minimizeHotKey.KeyPressed -= MinimizeHotKey_KeyPressed;
                        minimizeHotKey.KeyPressed += MinimizeHotKey_KeyPressed;
                    }
                }
            }
        }
        /// <summary>
        /// Unregisters by the object's id when positive, else by the stored modifiers and code, and
        /// clears the settings only on success.
        /// </summary>
        public bool DeactivateMinimizeKey()
        {
            bool bRet = false;
            if (minimizeHotKey != null)
            {
                if (minimizeHotKey.currentId > 0)
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(minimizeHotKey);
                }
                else
                {
                    bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.MinimizeKeyMods, AppSettings.MinimizeKeyCode);
                }
            }
            else
            {
                bRet = GlobalHotKey.UnRegisterHotKey(AppSettings.MinimizeKeyMods, AppSettings.MinimizeKeyCode);
            }
            if (bRet)
            {
                minimizeHotKey.HotKeyActive = false;
                AppSettings.MinimizeHotKeyEnabled = false;
                AppSettings.MinimizeKeyCode = Key.None.ToString();
                AppSettings.MinimizeKeyMods = ModifierKeys.None.ToString();
            }

            return bRet;
        }

        /// <summary>
        /// Re-registers from stored settings only when the current key is not found by index; the
        /// handler attached by SetMinimizeKey is reused.
        /// </summary>
        internal void ActivateMinimizeKey()
        {
            if (GlobalHotKey.GetHotKeyIndex(minimizeHotKey.keyModifiers, minimizeHotKey.Hotkey) < 0)
            {
                minimizeHotKey.SetHotKey(AppSettings.MinimizeKeyCode, AppSettings.MinimizeKeyMods);
            }

            minimizeHotKey.HotKeyActive = true;
            AppSettings.MinimizeHotKeyEnabled = true;
        }

        /// <summary>
        /// Raises MinimizeHotKeyPressed with the original EventArgs only while the setting is
        /// enabled.
        /// </summary>
        private void MinimizeHotKey_KeyPressed(object sender, EventArgs e)
        {
            if (AppSettings.MinimizeHotKeyEnabled)
            {
                MinimizeHotKeyPressed?.Invoke(this, e);
            }
        }
        #endregion
    }
}
