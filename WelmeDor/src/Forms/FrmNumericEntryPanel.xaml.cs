using System;
using System.Windows;

namespace WelmeDor.Forms
{
    /// <summary>
    /// A dialog around NumericEntryPanel: Accept closes it with true and the entered value, Back
    /// with false.
    /// </summary>
    public partial class FrmNumericEntryPanel : Window
    {
        private bool accepted;

        public FrmNumericEntryPanel()
        {
            InitializeComponent();
            numEntryPanel.btnAccept.Click += (s, e) => accepted = true;
            // The panel's Accept parses the value and then clicks Back itself, before the handler
            // above runs, so the dialog closes only once the click is over.
            numEntryPanel.btnBack.Click += (s, e) => Dispatcher.BeginInvoke(new Action(() => DialogResult = accepted));
        }

        public double value => numEntryPanel.value;
    }
}
