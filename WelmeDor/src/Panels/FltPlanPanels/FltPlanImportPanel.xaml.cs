/*
 * Lets the user load a flight plan either from pasted text in one of several online formats or
 * from a simulator or P2A file. The text path hands the line to the shared GPS flight plan held by
 * DataMgr and saves the chosen source in AppSettings. The constructor reads that setting back to
 * preselect the matching radio button. The file path parses into a separate FltPlan, installs it
 * as the shared plan, then rebuilds the route and notifies both view models. Results and errors
 * are shown in lblImportMessages.
 */
using Microsoft.Win32;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelmeDor.Panels.FltPlanPanels
{
	/// <summary>
	/// Interaction logic for FltPlanImportPanel.xaml
	/// </summary>
	///
	public partial class FltPlanImportPanel : UserControl
	{
		/// <summary>
		/// Main window view model, used here only to recenter the route overlay and to report plan
		/// changes after a file import.
		/// </summary>
		private WelmeDor.ViewModel.MainWindowVM mainWindowVM;
		private WelmeDor.ViewModel.FltPlanVM fltPlanVM;

		public FltPlanImportPanel(WelmeDor.ViewModel.MainWindowVM mainWinVM, WelmeDor.ViewModel.FltPlanVM FPVM)
		{
			this.mainWindowVM = mainWinVM;
			this.fltPlanVM = FPVM;
			InitializeComponent();
			this.DataContext = fltPlanVM;

			// An unknown or empty saved value matches no case, so no text-source button is
			// preselected.
			switch (AppSettings.ImportTextSource)
			{
				case "FltAware":
					rbFltAware.IsChecked = true;
					break;

				case "Navigraph":
					rbNavigraph.IsChecked = true;
					break;

				case "PFPX":
					rbPFPX.IsChecked = true;
					break;

				case "RealworldFPDB":
					rbRealWorldFPDB.IsChecked = true;
					break;

				case "SimBrief":
					rbSimBrief.IsChecked = true;
					break;

				case "FltPlnDB":
					rbFltPlnDB.IsChecked = true;
					break;

				default:
					break;
			}
		}

		private void btnImportFilePath_Click(object sender, RoutedEventArgs e)
		{
			var openFileDialog = new OpenFileDialog();
			// OpenFileDialog selects the first filter entry by default, so each branch puts the
			// format of the checked file-type button first; the other types stay reachable from
			// the dropdown.
			if (rbFMS.IsChecked.Value)
			{
				openFileDialog.Filter = "X-Plane Files (*.fms)|*.fms|FSX-P3D Files(*.pln)|*.pln|MSFS Files (*.pln)|*.pln|P2A v2 Files(*.vbf)|*.vbf";
			}
			else if (rbMSFS.IsChecked.Value)
			{
				openFileDialog.Filter = "MSFS Files (*.pln)|*.pln|FSX-P3D Files(*.pln)|*.pln|X-Plane Files (*.fms)|*.fms|P2A v2 Files(*.vbf)|*.vbf";
			}
			else if (rbPLN.IsChecked.Value)
			{
				openFileDialog.Filter = "FSX-P3D Files(*.pln)|*.pln|MSFS Files (*.pln)|*.pln|X-Plane Files (*.fms)|*.fms|P2A v2 Files(*.vbf)|*.vbf";
			}
			else
			{
				openFileDialog.Filter = "P2A v2 Files(*.vbf)|*.vbf|MSFS Files (*.pln)|*.pln|FSX-P3D Files(*.pln)|*.pln|X-Plane Files (*.fms)|*.fms";
			}

			openFileDialog.CheckFileExists = true;
			if (openFileDialog.ShowDialog() == true)
			{
				txtImportFilePath.Text = openFileDialog.FileName;
			}
		}

		private void btnImportTextLine_Click(object sender, RoutedEventArgs e)
		{
			string TextLine = txtImportTextLine.Text;
			if (string.IsNullOrEmpty(TextLine))
			{
				lblImportMessages.Foreground = Brushes.Red;
				lblImportMessages.Text = "Text line is empty.  Copy and paste a valid flight plan text line \nto the large text box above.";
				return;
			}
			// If no source button is checked, nothing is imported and an empty string is saved as
			// the source.
			var source = "";
			if (rbFltAware.IsChecked.Value)
			{
				source = "FltAware";
				DataMgr.GPSFltPlan.ImportFlightAwareFltPlan(TextLine);
			}
			if (rbNavigraph.IsChecked.Value)
			{
				source = "Navigraph";
				DataMgr.GPSFltPlan.ImportNavigraphFltPlan(TextLine);
			}
			if (rbPFPX.IsChecked.Value)
			{
				source = "PFPX";
				DataMgr.GPSFltPlan.ImportPFPXFltPlan(TextLine);
			}
			if (rbRealWorldFPDB.IsChecked.Value)
			{
				source = "RealworldFPDB";
				DataMgr.GPSFltPlan.ImportRealWorldFltPlan(TextLine);
			}
			if (rbSimBrief.IsChecked.Value)
			{
				source = "SimBrief";
				DataMgr.GPSFltPlan.ImportSimBriefFltPlan(TextLine);
			}
			if (rbFltPlnDB.IsChecked.Value)
			{
				source = "FltPlnDB";
				DataMgr.GPSFltPlan.ImportFPDBFltPlan(TextLine);
			}
			AppSettings.ImportTextSource = source;
			// Import messages are shown whether or not the import succeeds, so an empty message
			// list clears the label.
			var fullMessageText = String.Join("\n", DataMgr.GPSFltPlan.ImportErrorMsgs);
			lblImportMessages.Foreground = Brushes.Red;
			lblImportMessages.Text = fullMessageText;
			// A plan counts as imported only when both the departure and destination airports were
			// resolved.
			if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null)
			{
				fltPlanVM.RefreshActiveProcedures();
				fltPlanVM.RaiseNewFltPlanEvents(true, false, false);
				mainWindowVM.overlayFltPlanRoute.ZoomAndCenterOnMarkers();
			}
			else
			{
				MessageBox.Show("Unable to import flight plan.", "Flight Plan Import Error", MessageBoxButton.OK);
			}
		}

		private void btnImportFile_Click(object sender, RoutedEventArgs e)
		{
			string filePath = txtImportFilePath.Text;
			if (System.IO.File.Exists(filePath))
			{
				try
				{
					// Upper-casing makes the test case-insensitive, so "route.pln" and "ROUTE.PLN"
					// both match.
					string fileExtension = System.IO.Path.GetExtension(filePath).ToUpper();
					var tempFltPlan = new FltPlan();
					if (fileExtension == ".PLN")
					{
						// Both simulators use .pln, so the MSFS reader runs only when its button
						// is checked; any other checked button, including X-Plane, uses the
						// FSX/P3D reader.
						if (rbMSFS.IsChecked.Value)
						{
							tempFltPlan.ImportFromMSFSFile(filePath);
						}
						else
						{
							tempFltPlan.ImportFromFS_P3D(filePath);
						}
					}
					else if (fileExtension == ".FMS")
					{
						tempFltPlan.ImportFromXPlaneFMSFile(filePath);
					}
					else
					{
						// Every extension other than .PLN or .FMS goes to the P2A v2 reader, not
						// just .vbf.
						tempFltPlan.ImportFromP2AvbfFile(filePath);
					}
					// The file is parsed into a fresh object first, so a reader that throws leaves
					// the current shared plan in place. The handler is attached after the swap so
					// the view model hears changes from the new plan.
					DataMgr.SetGPSFltPlan(tempFltPlan);
					DataMgr.GPSFltPlan.P2A_PropertyChanged += fltPlanVM.onFltPlan_PropertyChanged;
					tempFltPlan.BuildFullAndDisplayRoutes();
					// Reaches the route builder through the main window's flight plan panel rather
					// than through the fltPlanVM field.
					WelmeDor.ViewModel.MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
					fltPlanVM.IsValidated = false;
					fltPlanVM.FileBtnIsChecked = false;
					fltPlanVM.RaiseNewFltPlanEvents(false, false, false);
					mainWindowVM.FlightPlanChanged(true, true, false);
					mainWindowVM.overlayFltPlanRoute.ZoomAndCenterOnMarkers();
					lblImportMessages.Foreground = Brushes.Aqua;
					lblImportMessages.Text = "Flight plan imported successfully.";
				}
				catch (Exception ex)
				{
					lblImportMessages.Foreground = Brushes.Red;
					// ToString includes the exception type and stack trace, not just its message.
					lblImportMessages.Text = "Error importing plan.  " + ex.ToString();
				}
			}
			else
			{
				lblImportMessages.Foreground = Brushes.Red;
				lblImportMessages.Text = "Unable to find specified file.";
			}
		}
	}
}
