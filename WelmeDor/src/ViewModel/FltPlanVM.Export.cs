/*
 * Writes the current GPS flight plan to every export target checked in the export panel, shows a
 * short-lived success note, and exposes SimBrief-related settings as bindable properties. The
 * click handler refuses to export unless the plan has both a departure and a destination airport.
 * It fills in a default base file name when none is typed, then walks the panel's map of target
 * keys to folder paths. Each key selects a file extension and a writer method on
 * DataMgr.GPSFltPlan, and the path is either built directly with any old file deleted (overwrite
 * on) or taken from Helper.GetNewFileName (overwrite off). HideExportSucceeded clears the success
 * note three seconds later. The properties read and write AppSettings or a backing field and raise
 * change notifications so bound controls refresh.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.Win32;
using DotNetKit.Windows.Controls;
using P2ADataLinq;
using P2ADataLinq.Data;
using WelmeDor.Panels.FltPlanPanels;
using System.Data.SqlTypes;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {
        /// <summary>
        /// Handles the export panel's export button. It reads the user's choices from
        /// fltPlanExportPanel, writes results to disk through DataMgr.GPSFltPlan, and reports back
        /// on the same panel. When the plan or either airport is missing, it shows a single error
        /// box and writes nothing.
        /// </summary>
        private void onExportPanelExportBtnClicked(object sender, RoutedEventArgs e)
        {
            // This runs before the plan check, so the folder names are saved even when the export
            // is then refused.
            fltPlanExportPanel.SaveFolderNames();

            // The && chain short-circuits from left to right. GPSFltPlan is tested for null before
            // its airport properties are read, so a missing plan goes to the else branch instead
            // of throwing.
            if (DataMgr.GPSFltPlan != null 
                && DataMgr.GPSFltPlan.DepartureAirport != null 
                && DataMgr.GPSFltPlan.DestinationAirport != null)
            {
                // An empty base name would produce paths with no name before the extension, so a
                // default is filled in first.
                if (string.IsNullOrEmpty(fltPlanExportPanel.txtBaseFileName.Text))
                {
                    // The two ICAO codes are joined with nothing between them, so departure ABCD
                    // and destination WXYZ give ABCDWXYZ. The value is written back into the text
                    // box, so every later read of txtBaseFileName.Text in the loop sees it and the
                    // user sees the name that was used.
                    fltPlanExportPanel.txtBaseFileName.Text = DataMgr.GPSFltPlan.DepartureAirportICAO + DataMgr.GPSFltPlan.DestinationAirportICAO;
                }

                //get a list of all the checked items to export to
                Dictionary <string,string> checkedExports = fltPlanExportPanel.CheckedExports;

                //put in GPS flight plan format and save to respective place
                foreach (string key in checkedExports.Keys)
                {
                    // Each entry maps a target key to the folder chosen for it. Every branch
                    // checks that folder with Directory.Exists before it does any file work.
                    string exportPath = checkedExports[key];
                    // This is reset for each target, and every branch that writes a file assigns
                    // it before use.
                    string filePath = "";

                    // Each writer below is called with the plan's Name equal to the base file
                    // name. The value is the same on every pass of the loop.
                    DataMgr.GPSFltPlan.Name = fltPlanExportPanel.txtBaseFileName.Text;

                    // The key selects the extension and the writer. Most branches share one
                    // pattern. With overwrite checked, the path is folder + "\\" + base +
                    // extension and any file already there is deleted first. With overwrite
                    // unchecked, Helper.GetNewFileName builds the path from the folder, base name
                    // and extension. A folder that does not exist shows a message naming the key,
                    // and the loop moves on to the next target.
                    switch (key)
                    {
                        // FS9pln uses its own writer, while FSXpln and P3Dpln share
                        // ExportToP3DFile. These three keys and MSFSpln all use .pln, so if two of
                        // them point at one folder with overwrite on, the one processed later
                        // replaces the earlier file.
                        case "FS9pln":

                            if (Directory.Exists(exportPath))
                            {
                                // IsChecked is a bool?, and .Value throws
                                // InvalidOperationException when it is null. The checkbox must
                                // therefore never be left in its indeterminate state.
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    // For example, folder C:\Plans with base ABCDWXYZ gives
                                    // C:\Plans\ABCDWXYZ.pln.
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".pln";
                                }
                                else
                                {
                                    // When overwrite is off, the path comes from GetNewFileName
                                    // with the same three parts and is used exactly as returned.
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".pln");
                                }

                                // The overwrite test is repeated here, so a path returned by
                                // GetNewFileName is never deleted. With overwrite on, the writer
                                // is always handed a path where no file remains.
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                               DataMgr.GPSFltPlan.ExportToFS9File(filePath);
                            }
                            else
                            {
                                // The key is included in the text so the user can tell which of
                                // several checked targets has a bad folder. The remaining targets
                                // are still processed after the box is closed.
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // FSXpln differs from P3Dpln only in the folder it reads from the map.
                        // Both produce a .pln file through the same writer.
                        case "FSXpln":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".pln";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".pln");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToP3DFile(filePath);//also works for FSX
                                
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // Name is assigned again just before the writer runs. It already holds
                        // this same value from the top of the loop.
                        case "P3Dpln":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".pln";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".pln");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.Name = fltPlanExportPanel.txtBaseFileName.Text;
                                DataMgr.GPSFltPlan.ExportToP3DFile(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // MSFSpln keeps the .pln extension but calls its own writer,
                        // ExportToMSFSFile.
                        case "MSFSpln":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".pln";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".pln");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.Name = fltPlanExportPanel.txtBaseFileName.Text;
                                DataMgr.GPSFltPlan.ExportToMSFSFile(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // XP10fms and XP11fms both use .fms but call different writers:
                        // ExportToXPlaneFMSFile here and ExportToXPlane11FMSFile below.
                        case "XP10fms":

                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".fms";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".fms");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.Name = fltPlanExportPanel.txtBaseFileName.Text;
                                DataMgr.GPSFltPlan.ExportToXPlaneFMSFile(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // Path handling is the same as for XP10fms. Only the writer differs.
                        case "XP11fms":

                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".fms";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".fms");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToXPlane11FMSFile(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // Aerosoft_flp and FFflp both use .flp with separate writers. With
                        // overwrite on, they replace each other's file only when given the same
                        // folder.
                        case "Aerosoft_flp":

                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".flp";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".flp");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToAerosoftAirbus_FLP(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // The path logic matches Aerosoft_flp. Only ExportToFlightFactor_FLP
                        // differs.
                        case "FFflp":

                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".flp";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".flp");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToFlightFactor_FLP(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // FFA320Nav and FFA320NDP ignore the base file name and always target a
                        // file named corte.in, so GetNewFileName is not used. With overwrite off,
                        // an existing corte.in is not deleted and the writer is still called on
                        // that path, so what happens to its old content depends on the writer.
                        case "FFA320Nav":
                            if (Directory.Exists(exportPath))
                            {
                                // For example, folder D:\A320 gives D:\A320\corte.in, whatever the
                                // base name is.
                                filePath = exportPath + "\\" + "corte.in";

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToFFA320NAV_CoRte_File(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // This uses the same fixed corte.in path as FFA320Nav but a different
                        // writer. If both targets point at one folder with overwrite on, whichever
                        // is processed later leaves its file.
                        case "FFA320NDP":

                            if (Directory.Exists(exportPath))
                            {
                                filePath = exportPath + "\\" + "corte.in";

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToFFA320_CoRte_File(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // Flt1fpl writes .fpl, the same extension xFMCfpl uses below.
                        case "Flt1fpl":


                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".fpl";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".fpl");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToFlt1File(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // GTNgfp writes .gfp and is the only target whose writer takes a second
                        // argument.
                        case "GTNgfp":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".gfp";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".gfp");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                // The lat/lon checkbox value is passed straight to the writer.
                                // Like the overwrite box it is read with .Value, so it must not be
                                // null.
                                DataMgr.GPSFltPlan.ExportToGTN_GFP(filePath, fltPlanExportPanel.chkGTNExportLatLon.IsChecked.Value);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // The .Route extension keeps its capital R and is used unchanged in both
                        // path branches.
                        case "iFly747route":

                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".Route";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".Route");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToiFly_ROUTE(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // PMDGrte writes a .rte file through ExportToPMDG_Rte_File, using the
                        // shared path pattern.
                        case "PMDGrte":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".rte";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".rte");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToPMDG_Rte_File(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;

                        // Stacked case labels give both keys one body, which writes a .txt file
                        // through ExportToTextString.
                        case "TextLine":
                        case "TextLinetxt":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".txt";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".txt");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToTextString(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // TFDixml writes .xml through ExporttoTFDiFile. Note the lower-case "to"
                        // in that method name.
                        case "TFDixml":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".xml";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".xml");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExporttoTFDiFile(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // 737ufmc writes a .ufmc file through ExportToUFMCFormat.
                        case "737ufmc":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".ufmc";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".ufmc");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToUFMCFormat(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // This shares .fpl with Flt1fpl, so the two collide only when they use the
                        // same folder with overwrite on.
                        case "xFMCfpl":
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".fpl";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".fpl");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToXFMCString(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                        // Any key without its own case falls back to the same .txt output as
                        // TextLine. A target key added to the panel without a matching case here
                        // is therefore still exported as text rather than skipped.
                        default:
                            if (Directory.Exists(exportPath))
                            {
                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value)
                                {
                                    filePath = exportPath + "\\" + fltPlanExportPanel.txtBaseFileName.Text + ".txt";
                                }
                                else
                                {
                                    filePath = Helper.GetNewFileName(exportPath, fltPlanExportPanel.txtBaseFileName.Text, ".txt");
                                }

                                if (fltPlanExportPanel.chkOverwriteExistingFile.IsChecked.Value && File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                DataMgr.GPSFltPlan.ExportToTextString(filePath);
                            }
                            else
                            {
                                MessageBox.Show("You must specify a valid directory path for this export: " + key, "Invalid Export Path", MessageBoxButton.OK);
                            }

                            break;
                    }
                }
                // This is reached once every checked target has been handled, whichever branch
                // each one took. When no target is checked, the loop does nothing and this message
                // is still shown.
                fltPlanExportPanel.lblExportMessages.Foreground = System.Windows.Media.Brushes.Aqua;
                fltPlanExportPanel.lblExportMessages.Content = "Export flight plans succeeded.";
                fltPlanExportPanel.lblExportMessages.Visibility = Visibility.Visible;

                // The call is not awaited. The method returns at its first await, so this handler
                // finishes at once and the label is cleared later.
                HideExportSucceeded();
            }
            else
            {
                MessageBox.Show("Unable to export flight plan. \n\n You must have at least a Departure and Destination Airport.", "Flight Plan Export Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Being async void lets the click handler start it without waiting. Because it starts on
        /// the UI thread, the code after the delay resumes on the captured WPF dispatcher context,
        /// which allows it to touch the label directly. Exceptions thrown here are not returned to
        /// the caller.
        /// </summary>
        private async void HideExportSucceeded()
        {
            // The delay is 3000 ms, so the success message stays on screen for three seconds.
            await Task.Delay(3000);

            // The content is emptied, and Collapsed removes the label from layout as well as
            // hiding it.
            fltPlanExportPanel.lblExportMessages.Content = "";
            fltPlanExportPanel.lblExportMessages.Visibility = Visibility.Collapsed;
        }


        //new bindings
        public string SimBriefPilotId
        {
            // This is backed by the _SimBriefPilotId field rather than AppSettings, and nothing is
            // saved when it changes.
            get => _SimBriefPilotId;
            set
            {
                // The comparison is ordinal, so a change in letter case alone counts as a change
                // and raises a notification. Two nulls compare equal, so setting null twice
                // notifies only once.
                if (string.Equals(_SimBriefPilotId, value, StringComparison.Ordinal))
                    return;
                _SimBriefPilotId = value;
                RaisePropertyChanged(nameof(SimBriefPilotId));
            }
        }

        /// <summary>
        /// The value lives directly in AppSettings with no local field. The getter reads the
        /// setting each time, so the binding shows the current setting.
        /// </summary>
        public bool ImportSimBriefProfile
        {
            get => AppSettings.ImportSimBriefProfile;
            set
            {
                // Comparing through the getter skips both the save and the notification when
                // nothing changed. A binding that writes back the same value therefore causes no
                // save call.
                if (ImportSimBriefProfile == value)
                    return;
                AppSettings.ImportSimBriefProfile = value;
                // The setting is saved on every real change, before listeners are notified.
                AppSettings.SaveFltPlanSettings();
                RaisePropertyChanged(nameof(ImportSimBriefProfile));
            }
        }

        /// <summary>
        /// This follows the same check, save, notify order as ImportSimBriefProfile.
        /// </summary>
        public bool ImportSimBriefCallsign
        {
            get => AppSettings.ImportSimBriefCallsign;
            set
            {
                if (ImportSimBriefCallsign == value)
                    return;
                AppSettings.ImportSimBriefCallsign = value;
                AppSettings.SaveFltPlanSettings();
                RaisePropertyChanged(nameof(ImportSimBriefCallsign));
            }
        }

        /// <summary>
        /// This uses the same pattern as ImportSimBriefProfile: no-op on an equal value, then save,
        /// then notify.
        /// </summary>
        public bool ImportSimBriefProcedures
        {
            get => AppSettings.ImportSimBriefProcedures;
            set
            {
                if (ImportSimBriefProcedures == value)
                    return;
                AppSettings.ImportSimBriefProcedures = value;
                AppSettings.SaveFltPlanSettings();
                RaisePropertyChanged(nameof(ImportSimBriefProcedures));
            }
        }

        /// <summary>
        /// The setter changes only the in-memory AppSettings value; no save call follows here.
        /// </summary>
        public bool HidePilotId
        {
            get => AppSettings.HidePilotId;
            set
            {
                if (HidePilotId == value)
                    return;

                AppSettings.HidePilotId = value;
                // SimBriefPilotIDVisibility has no setter and is computed from this same setting,
                // so its notification must be raised here. Without it, bound controls would keep
                // showing the old visibility.
                RaisePropertyChanged(nameof(SimBriefPilotIDVisibility));
                RaisePropertyChanged(nameof(HidePilotId));
            }
        }

        public Visibility SimBriefPilotIDVisibility
        {
            // HidePilotId true gives Collapsed, and false gives Visible.
            get => AppSettings.HidePilotId == false ? Visibility.Visible : Visibility.Collapsed;
        }

    }
}
