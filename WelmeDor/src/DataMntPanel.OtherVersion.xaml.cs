/*
 * Window code for data maintenance: it builds a DataMntVM as its DataContext, sets up the map,
 * lets the user pick a source SQLLocalDB file and a target SQLite file, and downloads and unpacks
 * data packages into the Data folder under Helper.ExecutablePath. The window and view model hold
 * references to each other, so the view model can reach this window through
 * dataMntVM.dataMntPanel. The update button runs NavigraphUpdateStart on a worker thread. That
 * method fetches a package description from the view model, downloads the first file's signed URL
 * and replaces the old database files. It then extracts the archive and asks the view model to set
 * default paths and start the conversion, sending every control change through the application
 * dispatcher.
 */
using DbAccess;

using Newtonsoft.Json;

using P2ADataLinq;
using P2ADataLinq.Navigraph;

using WelmeDor.ViewModel;

using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Shapes;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for DataMntPanel.xaml
    /// </summary>
    public partial class DataMntPanel : Window
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public DataMntVM dataMntVM;

        /// <summary>
        /// Counts package-description fetches within one update run; btnNavigraphUpdate_Click
        /// resets it to 0 and NavigraphUpdateStart reads it to allow a single retry.
        /// </summary>
        int dataPkgDownloadAttempts;

        /// <summary>
        /// The view model is created, given its back-reference and set as DataContext before
        /// InitializeComponent, so XAML bindings resolve against it as controls are built; Init is
        /// called only once the controls exist.
        /// </summary>
        public DataMntPanel( )
        {
            dataMntVM = new DataMntVM();
            DataContext = dataMntVM;

            dataMntVM.dataMntPanel = this;

            //
            // Initialize UI.
            //

            InitializeComponent();

            //
            // Initialize view model dat.
            //

            dataMntVM.Init();

            //
            // Set up map zoom and center on current airport.
            //

            map.MaxZoom = 20;

            // With a current airport the map centers on its position at zoom 9; otherwise it shows
            // a fixed wide view at zoom 2.
            if (dataMntVM.airport != null)
            {
                map.Position = dataMntVM.airport.Position.GMapPos;
                map.Zoom = 9;
            }
            else
            {
                map.Position = new GMap.NET.PointLatLng(38.396, 73.775);
                map.Zoom = 2;
            }

            //
            // Configure map display type and zoom centering mode.
            //

            map.CanDragMap = true;
            map.DragButton = MouseButton.Left;
            map.MouseWheelZoomEnabled = true;

            // The AppSettings flag decides whether wheel zoom moves toward the mouse position or
            // keeps the current view center.
            if (AppSettings.ZoomCentersMapOnMouse)
                map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            else
                map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.ViewCenter;

            //
            // Enable dragging to pan map.
            //

            map.DragButton = MouseButton.Left;
        }

        /// <summary>
        /// Lets the user pick the source SQLLocalDB .mdf file. The filter and starting folder are
        /// applied only when a path is already set, and CheckFileExists makes the dialog refuse a
        /// name that does not exist. A confirmed choice goes into the view model and is persisted
        /// through AppSettings.SaveDataMntSettings.
        /// </summary>
        private void btnSourceSQLServerDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            if (!string.IsNullOrEmpty(dataMntVM.SQLLocalDBFilePath))
            {
                openFileDialog.Filter = "SQLLocalDB|*.mdf";
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(dataMntVM.SQLLocalDBFilePath);
            }

            openFileDialog.CheckFileExists = true;
            if (openFileDialog.ShowDialog() == true)
            {
                dataMntVM.SQLLocalDBFilePath = openFileDialog.FileName;
                AppSettings.SaveDataMntSettings();
            }
        }

        /// <summary>
        /// Only the view model property is reset; this handler does not call
        /// AppSettings.SaveDataMntSettings.
        /// </summary>
        private void btnClearSourceSQLServerDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            dataMntVM.SQLLocalDBFilePath = "";
        }

        /// <summary>
        /// Works like the source picker, but CheckFileExists is false, so the user can name a
        /// SQLite file that does not exist yet as the conversion target.
        /// </summary>
        private void btnTargetSQLiteDBFilePath_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            if (!string.IsNullOrEmpty(dataMntVM.SQLiteDBFilePath))
            {
                openFileDialog.Filter = "SQLite|*.db";
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(dataMntVM.SQLiteDBFilePath);
            }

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
        /// Puts an editable cell into edit mode as soon as it is selected, so a single click starts
        /// editing rather than the DataGrid's usual second click or key press.
        /// </summary>
        public void Cell_Selected(object sender, RoutedEventArgs e)
        {
            // Comparing with GetType matches DataGridCell itself only, not a subclass, so
            // selection events bubbling from other elements are ignored.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGridCell cell = e.OriginalSource as DataGridCell;

                if (!cell.IsReadOnly)
                {
                    DataGrid dg = (DataGrid)sender;
                    dg.BeginEdit(e);
                    cell.IsEditing = true;
                    string header = cell.Column.Header as string;
                }
            }
        }

        /// <summary>
        /// Steps zoom up by one and undoes the step if it passes MaxZoom; at MaxZoom 20 the value
        /// goes from 20 to 21 and back to 20.
        /// </summary>
        private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            map.Zoom += 1;
            if (map.Zoom > map.MaxZoom)
                map.Zoom -= 1;
        }

        /// <summary>
        /// Mirrors the zoom-in handler against MinZoom: the step is undone when the value drops
        /// below the lower limit.
        /// </summary>
        private void btnZoomMinus_Click(object sender, RoutedEventArgs e)
        {
            map.Zoom -= 1;
            if (map.Zoom < map.MinZoom)
                map.Zoom += 1;
        }

        private void btnDownloadNavigraphDFDData_Click(object sender, RoutedEventArgs e)
        {
            NavigraphDataPkg dataPkg = dataMntVM.GetCurrentDFDPkg();

            // A null package, a missing file list or an empty list all mean there is no download
            // URL; the user is told to retry and sign in.
            if (dataPkg == null || dataPkg.files == null || dataPkg.files.Count == 0)
            {
                Log.Error("Data Conversion error.  Navigraph DataPkg not retrieved.  User told to try again.");
                MessageBox.Show(this, "Navigraph Package download failed.  Try again and look for a Navigraph signin window to appear in your default browser.", "Navigraph Download Error", MessageBoxButton.OK);
                return;
            }

            // Only the first file listed in the package is downloaded.
            string fileDownloadUrl = dataPkg.files[0].signed_url;

            string dataPath = Helper.ExecutablePath + "\\Data";
            string zipFilePath = Helper.ExecutablePath + "\\Data\\NavigraphDFD.zip";

                //
                // Download Navigraph database data and extract in Data subfolder.
                //

            using (var client = new HttpClient())
            {
                try
                {
                    byte[] fileBytes = client.GetByteArrayAsync(fileDownloadUrl).Result;

                    // The previous archive is removed before the new bytes are written;
                    // File.Delete does nothing when the file is absent.
                    File.Delete(zipFilePath);
                    File.WriteAllBytes(zipFilePath, fileBytes);
                    if (File.Exists(zipFilePath))
                    {
                        Log.Info("V2 P2ADynamicData File downloaded successfully.");
                        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                string entryPath = System.IO.Path.Combine(dataPath, entry.FullName);
                                // Entries with an empty Name are directory entries and only create
                                // their folder. For file entries the parent folder is created
                                // first, because ExtractToFile does not create folders, and
                                // passing true overwrites any existing file.
                                if (string.IsNullOrEmpty(entry.Name))
                                {
                                    Directory.CreateDirectory(entryPath);
                                    continue;
                                }
                                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(entryPath));
                                entry.ExtractToFile(entryPath, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in download, write or extraction is logged and shown to the
                    // user; this handler does not retry.
                    Log.Error("An error occurred: " + ex.Message);
                    MessageBox.Show(this, "Navigraph DFD data download failed: " + ex.Message, "Navigraph Download Error", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Resets the retry counter for this click and shows a status text. Awaiting Task.Delay
        /// hands control back to the dispatcher for 50 ms, which gives it a chance to render the
        /// label. NavigraphUpdateStart then runs on a thread-pool thread, so the window stays
        /// responsive during download and conversion.
        /// </summary>
        private async void btnNavigraphUpdate_Click(object sender, RoutedEventArgs e)
        {
            dataPkgDownloadAttempts = 0;
            lblDBConversionProgress.Text = "Attempting to Download latest Navigraph data package.  Please be patient and respond to any Navigraph prompts for user authentication or access permisions.";
            await Task.Delay(50);

            await Task.Run(() =>
            {
                NavigraphUpdateStart();
            });  
        }
       
        /// <summary>
        /// Runs off the UI thread, so every control change is marshalled through Dispatcher.Invoke.
        /// The controls that could start another update or conversion, or change the file paths,
        /// are disabled first, and the progress bar switches to indeterminate.
        /// </summary>
        private void NavigraphUpdateStart( )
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
            
            NavigraphDataPkg dataPkg = dataMntVM.GetCurrentDataPkg();

            dataPkgDownloadAttempts++;

            // On a failed fetch the controls are re-enabled before any retry or report.
            if (dataPkg == null || dataPkg.files == null || dataPkg.files.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    btnNavigraphUpdate.IsEnabled = true;
                    btnStartDBConversion.IsEnabled = true;
                    btnSetDefaultDBFilePaths.IsEnabled = true;
                    gbSourceDBFile.IsEnabled = true;
                    gbTargetDBFile.IsEnabled = true;
                    pbDBConversionProgress.IsIndeterminate = false;
                }));

                // After the first fetch the counter is 1, so the method calls itself once and
                // disables the controls again; after the second failed fetch the counter is 2 and
                // control falls through, so one click gives at most two fetches.
                if (dataPkgDownloadAttempts < 2)
                {
                    NavigraphUpdateStart();
                    return;
                }

                // A failure is reported only when dataConvesionCancelled is false; when it is set,
                // the method returns without a message.
                if (dataPkgDownloadAttempts >= 2 && !dataMntVM.dataConvesionCancelled)
                {                 
                    Log.Error("Navigraph Update error.  Navigraph DataPkg not retrieved.  User told to try again.");
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(this, "Navigraph Package download failed.  If you have a valid Navigraph subscription, try again and look for a Navigraph signin window to appear in your default browser.", "Navigraph Update Error", MessageBoxButton.OK);
                    }));
               
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        pbDBConversionProgress.IsIndeterminate = false;
                        pbDBConversionProgress.Value = 0;
                        lblDBConversionProgress.Text = "Navigraph Download Failed.";
                    }));               
                    return;
                }

                return;
            }

            string fileDownloadUrl = dataPkg.files[0].signed_url;

            string dataPath = Helper.ExecutablePath + "\\Data";
            // The archive and the old database and log files are all kept in the Data folder next
            // to the executable.
            string zipFilePath = Helper.ExecutablePath + "\\Data\\P2ADynamicData.zip";
            string gdbLogFilePath = Helper.ExecutablePath + "\\Data\\P2ADynamicData_log.ldf";
            //
            // Download Navigraph database data and extract in Data subfolder.
            //
            
            using (var client = new HttpClient())
            {
                try
                {
                    // Blocking on Result holds this worker thread until the bytes arrive; a failed
                    // request throws and is handled by the outer catch.
                    byte[] fileBytes = client.GetByteArrayAsync(fileDownloadUrl).Result;

                    // An empty response body counts as a failed download.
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

                    Log.Info("V2 P2ADynamicData File downloaded successfully.");

                    File.Delete(zipFilePath);
                    File.WriteAllBytes(zipFilePath, fileBytes);
                    if (File.Exists(zipFilePath))
                    {
                        // File.Delete throws while another process holds a file open. Each failure
                        // escalates: close the database through CloseLocalDB and retry, then
                        // KillSQLProcesses and retry, and after a third failure tell the user,
                        // re-enable the controls and stop.
                        try
                        {
                            File.Delete(gdbLogFilePath);
                            File.Delete(dataPath + "\\P2ADynamicData.mdf");
                        }
                        catch
                        {
                            dataMntVM.CloseLocalDB(dataPath + "\\P2ADynamicData.mdf");
                            try
                            {
                                File.Delete(gdbLogFilePath);
                                File.Delete(dataPath + "\\P2ADynamicData.mdf");
                            }
                            catch
                            {
                                dataMntVM.KillSQLProcesses();
                                try
                                {
                                    File.Delete(gdbLogFilePath);
                                    File.Delete(dataPath + "\\P2ADynamicData.mdf");
                                }
                                catch
                                {
                                    MessageBox.Show("Unable to access V2 .mdf file, likely due to the conversion being cancelled by user.  Restart P2A and try again.");
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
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

                        // ExtractToDirectory without an overwrite flag throws if any target file
                        // already exists, so these files and the database files deleted above must
                        // be gone before extraction.
                        File.Delete(dataPath + "\\cycle.json");
                        File.Delete(dataPath + "\\cycle_info.txt");
                        ZipFile.ExtractToDirectory(zipFilePath, dataPath);

                        // The default paths are set before StartDBConversion so the conversion
                        // starts from them; the conversion runs on this worker thread.
                        dataMntVM.SetDefaultDBFilePaths();

                        dataMntVM.StartDBConversion();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from download through conversion start is logged and shown,
                    // and the progress display and all controls are reset so the user can try
                    // again.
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
