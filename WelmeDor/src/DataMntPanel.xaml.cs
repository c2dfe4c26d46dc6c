/*
 * Hosts the data-maintenance window: it lets the user pick the source and target database file
 * paths, shows a map, and downloads data packages that it unpacks into the Data folder beside the
 * executable. The constructor links the window and its view model both ways, so the view model can
 * call back into the window and bindings resolve against the view model. For a full update, the
 * button click moves work to a thread pool task running NavigraphUpdateStart. That task locks the
 * controls, fetches the package description (retrying once), downloads the zip, and clears the old
 * database files. It then extracts the zip, sets default paths and starts the view model's
 * conversion; every UI change goes through the dispatcher.
 */
using MoonPdfLib;
using P2ADataLinq.Helpers;
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WelmeDor.Map;
using P2ADataLinq;
using Path = System.IO.Path;
using System.Net.Http;
using WelmeDor.ViewModel;
using System.Windows.Input;
using Microsoft.Win32;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using NLog;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for DataMntPanel.xaml
    /// </summary>
    public partial class DataMntPanel : Window
    {
        /// <summary>
        /// View model shared with the XAML bindings; it also holds a back-reference to this window,
        /// set in the constructor.
        /// </summary>
        public DataMntVM dataMntVM;
        /// <summary>
        /// Counts package-description fetches within one update: each click resets it to 0, and
        /// NavigraphUpdateStart calls itself again only while it is below 2, so one click makes at
        /// most two fetches.
        /// </summary>
        int dataPkgDownloadAttempts = 0;
        static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public DataMntPanel()
        {
            
            // DataContext and back-reference are set before InitializeComponent so bindings
            // created while the XAML loads find the view model; Init runs only after the controls,
            // the map included, exist.
            dataMntVM = new DataMntVM();
            this.DataContext = dataMntVM;

            dataMntVM.dataMntPanel = this;

            InitializeComponent();
            dataMntVM.Init();

            //Map Stuff
            this.map.MaxZoom = 20;
            // With a known airport the map opens on it at zoom 9; otherwise it opens on a fixed
            // point at zoom 2, a near whole-world view.
            if (dataMntVM.airport != null)
            {
                this.map.Position = dataMntVM.airport.Position.GMapPos;
                this.map.Zoom = 9;
            }
            else
            {
                this.map.Position = new GMap.NET.PointLatLng(38.396, 73.775);
                this.map.Zoom = 2;
            }

            this.map.CanDragMap = true;
            this.map.DragButton = System.Windows.Input.MouseButton.Left;
            this.map.MouseWheelZoomEnabled = true;

            // The setting decides whether wheel zoom follows the mouse cursor or keeps the current
            // view center.
            if (AppSettings.ZoomCentersMapOnMouse)
            {
                this.map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            }
            else
            {
                this.map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.ViewCenter;
            }
            this.map.DragButton = System.Windows.Input.MouseButton.Left;
        }

        private void btnSourceSQLServerDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Filter and starting folder are applied only when a path is already set, so a first
            // pick shows all files from the dialog's default folder.
            if (!String.IsNullOrEmpty(dataMntVM.SQLLocalDBFilePath))
            {
                openFileDialog.Filter = "SQLLocalDB|*.mdf";
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(dataMntVM.SQLLocalDBFilePath);
            }
            openFileDialog.CheckFileExists = true;
            if (openFileDialog.ShowDialog() == true)
            {
                dataMntVM.SQLLocalDBFilePath = openFileDialog.FileName;
                // The chosen path is saved at once; the clear buttons below only empty the view
                // model property and do not save.
                AppSettings.SaveDataMntSettings();
            }
        }

        private void btnClearSourceSQLServerDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            dataMntVM.SQLLocalDBFilePath = "";
        }

        private void btnTargetSQLiteDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (!String.IsNullOrEmpty(dataMntVM.SQLiteDBFilePath))
            {
                openFileDialog.Filter = "SQLite|*.db";
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(dataMntVM.SQLiteDBFilePath);
            }
            // Unlike the source picker, this accepts a name that does not exist yet, so a new
            // SQLite file can be named.
            openFileDialog.CheckFileExists = false;
            if (openFileDialog.ShowDialog() == true)
            {
                dataMntVM.SQLiteDBFilePath = openFileDialog.FileName;
                AppSettings.SaveDataMntSettings();
            }
        }

        private void btnClearTargetSQLiteDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            dataMntVM.SQLiteDBFilePath = "";
        }

        /// <summary>
        /// Puts a cell into edit mode on a single selection, but only when the event came from the
        /// cell itself and the cell is not read-only.
        /// </summary>
        public void Cell_Selected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                // Starts the Edit on the row;
                DataGrid grd = (DataGrid)sender;
                DataGridCell dgc = e.OriginalSource as DataGridCell;
                if (dgc.IsReadOnly)
                    return;
                grd.BeginEdit(e);
                dgc.IsEditing = true;
            }
        }

        private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            // Step up, then undo if past MaxZoom: at 20 with MaxZoom 20, Zoom goes to 21 and back
            // to 20.
            this.map.Zoom += 1;
            if (this.map.Zoom > this.map.MaxZoom)
                this.map.Zoom -= 1;
        }

        private void btnZoomMinus_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the zoom-in step, undone if it drops below MinZoom.
            this.map.Zoom -= 1;
            if (this.map.Zoom < this.map.MinZoom)
                this.map.Zoom += 1;
        }

        /// <summary>
        /// Runs wholly on the UI thread: the .Result below blocks the window until the download
        /// finishes. Only the first file's signed URL in the package is used.
        /// </summary>
        private void btnDownloadNavigraphDFDData_Click(object sender, RoutedEventArgs e)
        {
            P2ADataLinq.Navigraph.NavigraphDataPkg dfdPkg = dataMntVM.GetCurrentDFDPkg();
            if (dfdPkg == null || dfdPkg.files == null || dfdPkg.files.Count == 0)
            {
                Log.Error("Data Conversion error.  Navigraph DataPkg not retrieved.  User told to try again.");
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this, "Navigraph Package download failed.  Try again and look for a Navigraph signin window to appear in your default browser.", "Navigraph Download Error", MessageBoxButton.OK);
                }));
                return;
            }
            string url = dfdPkg.files[0].signed_url;

            string ddPath = Helper.ExecutablePath + "\\Data";
            string ddZipPath = Helper.ExecutablePath + "\\Data\\NavigraphDFD.zip";

            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    byte[] fileBytes = httpClient.GetByteArrayAsync(url).Result;
                    // File.Delete does nothing when the file is missing, so a first download works
                    // too; the old zip is replaced, then its contents overwrite existing files.
                    File.Delete(ddZipPath);
                    File.WriteAllBytes(ddZipPath, fileBytes);
                    if (File.Exists(ddZipPath))
                    {
                        Log.Info("V2 P2ADynamicData File downloaded successfully.");
                        ExtractZipOverwrite(ddZipPath, ddPath);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("An error occurred: " + ex.Message);
                    MessageBox.Show(this, "Navigraph DFD data download failed: " + ex.Message, "Navigraph Download Error", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Extracts every entry, overwriting existing files, and refuses any entry whose resolved
        /// path leaves destDir.
        /// </summary>
        private static void ExtractZipOverwrite(string zipPath, string destDir)
        {
            // The trailing backslash keeps the prefix test from matching a sibling folder: root
            // "C:\App\Data\" does not match "C:\App\Data2\x", and an entry "..\x.txt" resolves to
            // "C:\App\x.txt" and throws.
            string root = Path.GetFullPath(destDir).TrimEnd('\\') + "\\";
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string destPath = Path.GetFullPath(Path.Combine(destDir, entry.FullName));
                    if (!destPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Zip entry is outside the destination directory: " + entry.FullName);
                    // An empty Name means a directory entry (FullName ending in a slash); it is
                    // created and skipped. Entries already written before a throw stay on disk.
                    if (String.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(destPath);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(destPath));
                    entry.ExtractToFile(destPath, true);
                }
            }
        }

        private async void btnNavigraphUpdate_Click(object sender, RoutedEventArgs e)
        {
            dataPkgDownloadAttempts = 0;
            lblDBConversionProgress.Text = "Attempting to Download latest Navigraph data package.  Please be patient and respond to any Navigraph prompts for user authentication or access permisions.";
            // The short delay lets the label render before the long work starts; running
            // NavigraphUpdateStart on the thread pool keeps the window responsive.
            await Task.Delay(50); //Give label a moment to update before starting task.
            await Task.Run(() => NavigraphUpdateStart());

        }

        /// <summary>
        /// Runs on a worker thread, so every control access is marshalled through the dispatcher.
        /// </summary>
        private void NavigraphUpdateStart()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                btnNavigraphUpdate.IsEnabled = false;
                btnStartDBConversion.IsEnabled = false;
                btnSetDefaultDBFilePaths.IsEnabled = false;
                gbSourceDBFile.IsEnabled = false;
                gbTargetDBFile.IsEnabled = false;
                pbDBConversionProgress.IsIndeterminate = true;
            }));
            P2ADataLinq.Navigraph.NavigraphDataPkg dataPkg = dataMntVM.GetCurrentDataPkg();
            dataPkgDownloadAttempts += 1;
            // On an empty result only the update button is re-enabled; the first failure retries
            // by recursion, which disables it again. After the second failure the message is shown
            // only if the view model's cancel flag is unset; either way the method returns.
            if (dataPkg == null || dataPkg.files == null || dataPkg.files.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    btnNavigraphUpdate.IsEnabled = true;
                }));
                if (dataPkgDownloadAttempts < 2)
                {
                    NavigraphUpdateStart();
                    return;
                }
                if (dataPkgDownloadAttempts >= 2 && !dataMntVM.dataConvesionCancelled)
                {
                    Log.Error("Navigraph Update error.  Navigraph DataPkg not retrieved.  User told to try again.");
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(this, "Navigraph Package download failed.  If you have a valid Navigraph subscription, try again and look for a Navigraph signin window to appear in your default browser.", "Navigraph Update Error", MessageBoxButton.OK);
                        pbDBConversionProgress.IsIndeterminate = false;
                        pbDBConversionProgress.Value = 0;
                        lblDBConversionProgress.Text = "Navigraph Download Failed.";
                    }));
                    return;
                }
                return;
            }
            // Only the first file in the package is downloaded.
            string url = dataPkg.files[0].signed_url;

            string ddPath = Helper.ExecutablePath + "\\Data";
            string ddZipPath = Helper.ExecutablePath + "\\Data\\P2ADynamicData.zip";
            string ddDetailLogPath = Helper.ExecutablePath + "\\Data\\P2ADynamicData_log.ldf";

            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    byte[] fileBytes = httpClient.GetByteArrayAsync(url).Result;
                    // An empty download ends the update before any existing files are touched.
                    if (fileBytes == null || fileBytes.Length == 0)
                    {
                        Log.Error("Navigraph Update error.  Unable to download Navigraph Data zip file.  User told to try again.");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, "Navigraph data download failed.  If you have a valid Navigraph subscription, wait a while and try again.", "Navigraph Download Error", MessageBoxButton.OK);
                            btnNavigraphUpdate.IsEnabled = true;
                        }));
                        return;
                    }
                    Log.Info( "V2 P2ADynamicData File downloaded successfully.");
                    File.Delete(ddZipPath);
                    File.WriteAllBytes(ddZipPath, fileBytes);
                    if (File.Exists(ddZipPath))
                    {
                        // Old database and log files must go because ZipFile.ExtractToDirectory
                        // throws if a destination file already exists. Deletion escalates: plain
                        // delete, then close the LocalDB attachment and retry, then kill SQL
                        // processes and retry; if all three fail, the controls are restored and
                        // extraction is skipped.
                        try
                        {
                            File.Delete(ddDetailLogPath);
                            File.Delete(ddPath + "\\P2ADynamicData.mdf");
                        }
                        catch
                        {
                            dataMntVM.CloseLocalDB(ddPath + "\\P2ADynamicData.mdf");
                            try
                            {
                                File.Delete(ddDetailLogPath);
                                File.Delete(ddPath + "\\P2ADynamicData.mdf");
                            }
                            catch
                            {
                                dataMntVM.KillSQLProcesses();
                                try
                                {
                                    File.Delete(ddDetailLogPath);
                                    File.Delete(ddPath + "\\P2ADynamicData.mdf");
                                }
                                catch
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageBox.Show("Unable to access V2 .mdf file, likely due to the conversion being cancelled by user.  Restart P2A and try again.");
                                        btnNavigraphUpdate.IsEnabled = true;
                                        btnStartDBConversion.IsEnabled = true;
                                        btnSetDefaultDBFilePaths.IsEnabled = true;
                                        gbSourceDBFile.IsEnabled = true;
                                        gbTargetDBFile.IsEnabled = true;
                                    }));
                                    return;
                                }
                            }
                        }
                        // These files come from the zip too, so they are removed for the same
                        // reason; any other file already present makes the extraction throw into
                        // the outer catch.
                        File.Delete(ddPath + "\\cycle.json");
                        File.Delete(ddPath + "\\cycle_info.txt");

                        ZipFile.ExtractToDirectory(ddZipPath, ddPath);
                        // Both calls run on this worker thread; on this success path the method
                        // itself re-enables no controls.
                        dataMntVM.SetDefaultDBFilePaths();
                        dataMntVM.StartDBConversion();
                    }
                }
                catch (Exception ex)
                {
                    // Catches any failure in the steps above, including the AggregateException
                    // that .Result raises for a failed request, then restores progress, label and
                    // every locked control.
                    Log.Error("An error occurred during Navigraph Update: " + ex.Message);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(this, "Navigraph Update failed: " + ex.Message, "Navigraph Update Error", MessageBoxButton.OK);
                        pbDBConversionProgress.IsIndeterminate = false;
                        pbDBConversionProgress.Value = 0;
                        lblDBConversionProgress.Text = "Navigraph Update Failed.";
                        btnNavigraphUpdate.IsEnabled = true;
                        btnStartDBConversion.IsEnabled = true;
                        btnSetDefaultDBFilePaths.IsEnabled = true;
                        gbSourceDBFile.IsEnabled = true;
                        gbTargetDBFile.IsEnabled = true;
                    }));
                }
            }
        }
    }
}
