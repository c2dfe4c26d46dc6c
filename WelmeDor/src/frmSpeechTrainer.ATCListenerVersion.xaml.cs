/*
 * Speech trainer window code: construction logs any InitializeComponent failure instead of
 * throwing, and closing detaches the view model's handlers from the recognition engine.
 */
using WelmeDor.ViewModel;
using System;

namespace WelmeDor
{
    public partial class frmSpeechTrainer
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public frmSpeechTrainer()
        {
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
            // The view model comes from the window's resources under the key speechTrainerVM.
            SpeechTrainerVM speechTrainerVM = (SpeechTrainerVM)this.FindResource("speechTrainerVM");

            if (speechTrainerVM != null)
            {
                // Removing the three handlers stops the engine from calling into the view model
                // after the window closes; any exception here is ignored, so the close goes on.
                try
                {
                    speechTrainerVM.atcListener.RecoEng.SpeechRecognized -= speechTrainerVM.OnSpeechRecognized;
                    speechTrainerVM.atcListener.RecoEng.SpeechRecognitionRejected -= speechTrainerVM.OnSpeechRejected;
                    speechTrainerVM.atcListener.RecoEng.RecognizeCompleted -= speechTrainerVM.OnRecognitionCompleted;
                }
                catch { }
            }
        }
    }
}
