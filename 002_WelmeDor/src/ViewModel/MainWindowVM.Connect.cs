using System;
using System.Windows;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// The names ConnectToSIM (MainWindowVM.2) uses: the session state it sets and the set-up it
    /// runs once the simulator answers.
    /// </summary>
    public partial class MainWindowVM : VMBase
    {
        /// <summary>A session of ATC without a simulator; connecting to one ends it.</summary>
        private static class FiresideATC
        {
            internal static bool IsStarted { get; set; }
        }

        /// <summary>Type code of the aircraft profile the simulator is flown with.</summary>
        internal string SubClass { get; private set; }

        /// <summary>When the one-second timer was last (re)started.</summary>
        private DateTime lastSecond;

        /// <summary>Set while a connect waits to finish; a failed connect clears it.</summary>
        private bool connectPending;

        /// <summary>
        /// Set-up for a simulator session, in the order DisconnectFromSIM undoes it: the
        /// handlers of the aircraft, speech exchanges and flight state, the hot keys and joystick
        /// buttons, the aircraft on the map, AI traffic and flight-state tracking. Each handler
        /// is removed before it is added, so a repeated connect attaches it once.
        /// </summary>
        private void initializeData()
        {
            NotifyPropertyChangedBase.GlobalPropertyChanged -= onP2ASIMPropertyChanged;
            NotifyPropertyChangedBase.GlobalPropertyChanged += onP2ASIMPropertyChanged;
            SpeechExchangeMgr.SpeechExchangeEvent -= onSpeechExchangeEventFired;
            SpeechExchangeMgr.SpeechExchangeEvent += onSpeechExchangeEventFired;
            DataMgr.FltStateMgr.StateChanged -= onFltStateChanged;
            DataMgr.FltStateMgr.StateChanged += onFltStateChanged;
            DataMgr.userAcft.P2A_PropertyChanged -= onUserAcftPropertyChanged;
            DataMgr.userAcft.P2A_PropertyChanged += onUserAcftPropertyChanged;

            SIMMgr.JoyStickMgr.Init();
            SIMMgr.HotKeyMgr.Init();
            SIMMgr.HotKeyMgr.PTTKeyPressed -= onPTTBtnPressed;
            SIMMgr.HotKeyMgr.PTTKeyPressed += onPTTBtnPressed;
            SIMMgr.HotKeyMgr.PTTKeyReleased -= onPTTBtnReleased;
            SIMMgr.HotKeyMgr.PTTKeyReleased += onPTTBtnReleased;
            SIMMgr.JoyStickMgr.PTTButtonPressed -= onPTTBtnPressed;
            SIMMgr.JoyStickMgr.PTTButtonPressed += onPTTBtnPressed;
            SIMMgr.JoyStickMgr.PTTButtonReleased -= onPTTBtnReleased;
            SIMMgr.JoyStickMgr.PTTButtonReleased += onPTTBtnReleased;
            SIMMgr.HotKeyMgr.IdentKeyPressed -= onIdentBtnPressed;
            SIMMgr.HotKeyMgr.IdentKeyPressed += onIdentBtnPressed;
            SIMMgr.JoyStickMgr.IdentButtonPressed -= onIdentBtnPressed;
            SIMMgr.JoyStickMgr.IdentButtonPressed += onIdentBtnPressed;

            Application.Current.Dispatcher.Invoke(AddUserAcftMarker);
            DataMgr.AITrafficMgr.Open();
            DataMgr.FltStateMgr.Start();
        }

        /// <summary>Reads the aircraft's position and state from the simulator now.</summary>
        private void updateUserAcftPosition()
        {
            DataMgr.userAcft.Update();
        }
    }
}
