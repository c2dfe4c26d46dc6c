/*
 * Hosts the speech practice window; on closing it clears the recognizer's practice flag and stops,
 * disposes and drops the recognizer held by the view model in the window resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WelmeDor.ViewModel;
using P2ADataLinq.Speech;
using NLog;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for frmSpeechTrainer.xaml
    /// </summary>
    public partial class frmSpeechTrainer : Window
    {
        static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        public frmSpeechTrainer()
        {
            // A failure while loading the XAML is logged and swallowed, so the window object is
            // still created.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.Error("Error In frmSpeechTrainer.InitializeComponent:" + ex.ToString());
            }
        }

        private void speechTrainer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            P2ASpeechRecognizer.Practicing = false;
            SpeechTrainerVM speechTrainerVM = (SpeechTrainerVM)this.FindResource("speechTrainerVM");
            if (speechTrainerVM != null)
            {
                // Errors from Stop or Dispose, including a recognizer that is already null, are
                // ignored so the window can still close.
                try
                {
                    speechTrainerVM.speechRecognizer.Stop();
                    speechTrainerVM.speechRecognizer.Dispose();
                    speechTrainerVM.speechRecognizer = null;
                }
                catch
                {

                }
            }
            
        }
    }
}
