/*
 * Lets the user pick which of four simulators supplies taxiway and gate imports, and a folder for
 * each, keeping both in AppSettings. The constructor fills four folder text boxes from saved
 * settings. The radio buttons and the ImportSourceName setter keep the chosen source in sync, and
 * ImportFolderName then reads the text box that matches that source. Each browse button runs
 * GetImportFoder, copies the result into its setting and saves.
 */
using P2ADataLinq;
using WelmeDor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using WF=System.Windows.Forms;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for TaxiwayGateImportPanel.xaml
    /// </summary>
    public partial class TaxiwayGateImportPanel : Page
    {
        public DataMntVM dataMntVM;
        
        public TaxiwayGateImportPanel(DataMntVM dataMntVM)
        {
            this.dataMntVM = dataMntVM;
            // Must run before the folder text boxes are filled, because named XAML controls are
            // only created here.
            InitializeComponent();

            txtFSXTaxiImportFolder.Text = AppSettings.FSXTaxiImportFolder;
            txtMSFSTaxiImportFolder.Text = AppSettings.MSFSTaxiImportFolder;
            txtP3DTaxiImportFolder.Text = AppSettings.P3DTaxiImportFolder;
            txtXPlaneTaxiImportFolder.Text = AppSettings.XPlaneTaxiImportFolder;
        }

        private string _ImportSourceName;
        public string ImportSourceName
        {
            get { return _ImportSourceName; }
            // Unrecognised names, including null, are still stored but leave every radio button as
            // it was.
            set
            {
                _ImportSourceName = value;
                switch (_ImportSourceName)
                {
                    case "FSX":
                        rbFSXImport.IsChecked = true;
                        break;
                    case "MSFS":
                        rbMSFSImport.IsChecked = true;
                        break;
                    case "P3D":
                        rbP3DImport.IsChecked = true;
                        break;
                    case "X-Plane":
                        rbXPlaneImport.IsChecked = true;
                        break;
                }
            }
        }

        private void ImportSourceRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Writes the backing field rather than the property, so the setter's switch does not
            // run again. The button's Content must be a string such as "FSX" for the cast to
            // succeed and for ImportFolderName to match.
            _ImportSourceName = (string)((RadioButton)sender).Content;
            // Persists the new source as soon as each button is checked.
            AppSettings.TaxiwayGateImportSource = ImportSourceName;
            AppSettings.SaveFolderSettings(false);
        }

        /// <summary>
        /// For example, a source of "P3D" yields the P3D text box contents; any unmatched source
        /// yields an empty string.
        /// </summary>
        public string ImportFolderName
        {
            get
            {
                switch (ImportSourceName)
                {
                    case "FSX":
                        return txtFSXTaxiImportFolder.Text;
                    case "MSFS":
                        return txtMSFSTaxiImportFolder.Text;
                    case "P3D":
                        return txtP3DTaxiImportFolder.Text;
                    case "X-Plane":
                        return txtXPlaneTaxiImportFolder.Text;
                    default:
                        return "";
                }
            }
        }

        private void btnFSXTaxiImport_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled dialog returns the old text, yet the setting is still rewritten and
            // saved.
            txtFSXTaxiImportFolder.Text = GetImportFoder(txtFSXTaxiImportFolder.Text);
            AppSettings.FSXTaxiImportFolder = txtFSXTaxiImportFolder.Text;
            AppSettings.SaveFolderSettings(true);
        }

        private void btnMSFSTaxiImport_Click(object sender, RoutedEventArgs e)
        {
            txtMSFSTaxiImportFolder.Text = GetImportFoder(txtMSFSTaxiImportFolder.Text);
            AppSettings.MSFSTaxiImportFolder = txtMSFSTaxiImportFolder.Text;
            AppSettings.SaveFolderSettings(true);
        }

        private void btnP3DTaxiImport_Click(object sender, RoutedEventArgs e)
        {
            txtP3DTaxiImportFolder.Text = GetImportFoder(txtP3DTaxiImportFolder.Text);
            AppSettings.P3DTaxiImportFolder = txtP3DTaxiImportFolder.Text;
            AppSettings.SaveFolderSettings(true);
        }

        private void btnXPlaneTaxiImport_Click(object sender, RoutedEventArgs e)
        {
            txtXPlaneTaxiImportFolder.Text = GetImportFoder(txtXPlaneTaxiImportFolder.Text);
            AppSettings.XPlaneTaxiImportFolder = txtXPlaneTaxiImportFolder.Text;
            AppSettings.SaveFolderSettings(true);
        }


        /// <summary>
        /// Starts the dialog at CurrentFolder when it is non-empty. An OK result returns the picked
        /// path; anything else returns CurrentFolder unchanged.
        /// </summary>
        private string GetImportFoder(string CurrentFolder = "")
        {
            var folderBrowserDialog = new WF.FolderBrowserDialog();
            if (!string.IsNullOrEmpty(CurrentFolder))
            {
                folderBrowserDialog.SelectedPath = CurrentFolder;
            }
            folderBrowserDialog.ShowNewFolderButton = true;
            if (folderBrowserDialog.ShowDialog() == WF.DialogResult.OK)
                return folderBrowserDialog.SelectedPath;
            return CurrentFolder;
        }
    }
}
