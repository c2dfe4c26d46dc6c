/*
 * Keeps the export settings for each flight plan format, a folder text box and a checkbox per
 * format plus two option checkboxes, and tracks which formats are chosen in CheckedExports.
 * LoadFolderNames fills the controls from AppDataMgr using each control's name as its key, and
 * SaveFolderNames writes the same keys back and then persists them. The checkbox handlers and the
 * folder button keep CheckedExports in step with the controls, keyed by the checkbox name with
 * "chk" removed. They find a row's text box and checkbox by scanning the visual children of the
 * sender's parent, so each row expects its controls to share one parent container.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P2ADataLinq;
using NLog;

namespace WelmeDor.Panels.FltPlanPanels
{
	/// <summary>
	/// Represents a user control interface for exporting flight plan parameters per a user selection.
	/// </summary>
	public partial class FltPlanExportPanel : UserControl
	{
		/// <summary>
		/// A dictionary collection of the selected flight plan file export type and the file path selected.
		/// </summary>
		public Dictionary<string, string> CheckedExports = new Dictionary<string, string>();

        // Default Constructor
		public FltPlanExportPanel()
		{
			// Builds the controls declared in the XAML, which LoadFolderNames and SaveFolderNames
			// then read and write by field name, so it has to run before either of them.
			InitializeComponent();
		}

		/// <summary>
		/// Loads the previously selected export file paths previously selected.
		/// </summary>
		public void LoadFolderNames()
		{
            // Every key equals the name of the control it fills, and a missing key falls back to
            // empty text or unchecked; the cast expects the stored value to be a string or null.
            this.txt737ufmc.Text = (string)AppDataMgr.GetValue("txt737ufmc", "");
            this.chk737ufmc.IsChecked = AppDataMgr.GetBooleanValue("chk737ufmc", false);
            this.txtAerosoft_flp.Text = (string)AppDataMgr.GetValue("txtAerosoft_flp", "");
            this.chkAerosoft_flp.IsChecked = AppDataMgr.GetBooleanValue("chkAerosoft_flp", false);
            this.txtFFA320Nav.Text = (string)AppDataMgr.GetValue("txtFFA320Nav", "");
            this.chkFFA320Nav.IsChecked = AppDataMgr.GetBooleanValue("chkFFA320Nav", false);
            this.txtFFA320NDP.Text = (string)AppDataMgr.GetValue("txtFFA320NDP", "");
            this.chkFFA320NDP.IsChecked = AppDataMgr.GetBooleanValue("chkFFA320NDP", false);
            this.txtFFflp.Text = (string)AppDataMgr.GetValue("txtFFflp", "");
            this.chkFFflp.IsChecked = AppDataMgr.GetBooleanValue("chkFFflp", false);
            this.txtFlt1fpl.Text = (string)AppDataMgr.GetValue("txtFlt1fpl", "");
            this.chkFlt1fpl.IsChecked = AppDataMgr.GetBooleanValue("chkFlt1fpl", false);
            this.txtFS9pln.Text = (string)AppDataMgr.GetValue("txtFS9pln", "");
            this.chkFS9pln.IsChecked = AppDataMgr.GetBooleanValue("chkFS9pln", false);
            this.txtFSXpln.Text = (string)AppDataMgr.GetValue("txtFSXpln", "");
            this.chkFSXpln.IsChecked = AppDataMgr.GetBooleanValue("chkFSXpln", false);
            this.txtGTNgfp.Text = (string)AppDataMgr.GetValue("txtGTNgfp", "");
            this.chkGTNgfp.IsChecked = AppDataMgr.GetBooleanValue("chkGTNgfp", false);
            // This checkbox and chkOverwriteExistingFile are options with no paired text box, so
            // only their checked state is loaded and saved.
            this.chkGTNExportLatLon.IsChecked = AppDataMgr.GetBooleanValue("chkGTNExportLatLon", false);
            this.txtiFly747route.Text = (string)AppDataMgr.GetValue("txtiFly747route", "");
            this.chkiFly747route.IsChecked = AppDataMgr.GetBooleanValue("chkiFly747route", false);
            this.chkOverwriteExistingFile.IsChecked = AppDataMgr.GetBooleanValue("chkOverwriteExistingFile", false);
            this.txtP3Dpln.Text = (string)AppDataMgr.GetValue("txtP3Dpln", "");
            this.chkP3Dpln.IsChecked = AppDataMgr.GetBooleanValue("chkP3Dpln", false);
            this.txtMSFSpln.Text = (string)AppDataMgr.GetValue("txtMSFSpln", "");
            this.chkMSFSpln.IsChecked = AppDataMgr.GetBooleanValue("chkMSFSpln", false);
            this.txtPMDGrte.Text = (string)AppDataMgr.GetValue("txtPMDGrte", "");
            this.chkPMDGrte.IsChecked = AppDataMgr.GetBooleanValue("chkPMDGrte", false);
            this.txtTextLinetxt.Text = (string)AppDataMgr.GetValue("txtTextLinetxt", "");
            this.chkTextLinetxt.IsChecked = AppDataMgr.GetBooleanValue("chkTextLinetxt", false);
            this.txtTFDixml.Text = (string)AppDataMgr.GetValue("txtTFDixml", "");
            this.chkTFDixml.IsChecked = AppDataMgr.GetBooleanValue("chkTFDixml", false);
            this.txtxFMCfpl.Text = (string)AppDataMgr.GetValue("txtxFMCfpl", "");
            this.chkxFMCfpl.IsChecked = AppDataMgr.GetBooleanValue("chkxFMCfpl", false);
            this.txtXP10fms.Text = (string)AppDataMgr.GetValue("txtXP10fms", "");
            this.chkXP10fms.IsChecked = AppDataMgr.GetBooleanValue("chkXP10fms", false);
            this.txtXP11fms.Text = (string)AppDataMgr.GetValue("txtXP11fms", "");
            this.chkXP11fms.IsChecked = AppDataMgr.GetBooleanValue("chkXP11fms", false);
        }

		/// <summary>
		/// Save the previously selected export path text.
		/// </summary>
		public void SaveFolderNames()
		{
            // Each key here must match the one used in LoadFolderNames, or the value will not come
            // back on the next load. IsChecked.Value throws if a checkbox is in the null state, so
            // every checkbox must hold true or false at this point.
            AppDataMgr.SetValue("txt737ufmc", this.txt737ufmc.Text, false);
            AppDataMgr.SetBooleanValue("chk737ufmc", this.chk737ufmc.IsChecked.Value, false);
            AppDataMgr.SetValue("txtAerosoft_flp", this.txtAerosoft_flp.Text, false);
            AppDataMgr.SetBooleanValue("chkAerosoft_flp", this.chkAerosoft_flp.IsChecked.Value, false);
            AppDataMgr.SetValue("txtFFA320Nav", this.txtFFA320Nav.Text, false);
            AppDataMgr.SetBooleanValue("chkFFA320Nav", this.chkFFA320Nav.IsChecked.Value, false);
            AppDataMgr.SetValue("txtFFA320NDP", this.txtFFA320NDP.Text, false);
            AppDataMgr.SetBooleanValue("chkFFA320NDP", this.chkFFA320NDP.IsChecked.Value, false);
            AppDataMgr.SetValue("txtFFflp", this.txtFFflp.Text, false);
            AppDataMgr.SetBooleanValue("chkFFflp", this.chkFFflp.IsChecked.Value, false);
            AppDataMgr.SetValue("txtFlt1fpl", this.txtFlt1fpl.Text, false);
            AppDataMgr.SetBooleanValue("chkFlt1fpl", this.chkFlt1fpl.IsChecked.Value, false);
            AppDataMgr.SetValue("txtFS9pln", this.txtFS9pln.Text, false);
            AppDataMgr.SetBooleanValue("chkFS9pln", this.chkFS9pln.IsChecked.Value, false);
            AppDataMgr.SetValue("txtFSXpln", this.txtFSXpln.Text, false);
            AppDataMgr.SetBooleanValue("chkFSXpln", this.chkFSXpln.IsChecked.Value, false);
            AppDataMgr.SetValue("txtGTNgfp", this.txtGTNgfp.Text, false);
            AppDataMgr.SetBooleanValue("chkGTNgfp", this.chkGTNgfp.IsChecked.Value, false);
            AppDataMgr.SetBooleanValue("chkGTNExportLatLon", this.chkGTNExportLatLon.IsChecked.Value, false);
            AppDataMgr.SetValue("txtiFly747route", this.txtiFly747route.Text, false);
            AppDataMgr.SetBooleanValue("chkiFly747route", this.chkiFly747route.IsChecked.Value, false);
            AppDataMgr.SetBooleanValue("chkOverwriteExistingFile", this.chkOverwriteExistingFile.IsChecked.Value, false);
            AppDataMgr.SetValue("txtP3Dpln", this.txtP3Dpln.Text, false);
            AppDataMgr.SetBooleanValue("chkP3Dpln", this.chkP3Dpln.IsChecked.Value, false);
            AppDataMgr.SetValue("txtMSFSpln", this.txtMSFSpln.Text, false);
            AppDataMgr.SetBooleanValue("chkMSFSpln", this.chkMSFSpln.IsChecked.Value, false);
            AppDataMgr.SetValue("txtPMDGrte", this.txtPMDGrte.Text, false);
            AppDataMgr.SetBooleanValue("chkPMDGrte", this.chkPMDGrte.IsChecked.Value, false);
            AppDataMgr.SetValue("txtTextLinetxt", this.txtTextLinetxt.Text, false);
            AppDataMgr.SetBooleanValue("chkTextLinetxt", this.chkTextLinetxt.IsChecked.Value, false);
            AppDataMgr.SetValue("txtTFDixml", this.txtTFDixml.Text, false);
            AppDataMgr.SetBooleanValue("chkTFDixml", this.chkTFDixml.IsChecked.Value, false);
            AppDataMgr.SetValue("txtxFMCfpl", this.txtxFMCfpl.Text, false);
            AppDataMgr.SetBooleanValue("chkxFMCfpl", this.chkxFMCfpl.IsChecked.Value, false);
            AppDataMgr.SetValue("txtXP10fms", this.txtXP10fms.Text, false);
            AppDataMgr.SetBooleanValue("chkXP10fms", this.chkXP10fms.IsChecked.Value, false);
            AppDataMgr.SetValue("txtXP11fms", this.txtXP11fms.Text, false);
            AppDataMgr.SetBooleanValue("chkXP11fms", this.chkXP11fms.IsChecked.Value, false);

            // Runs once, after every value above has been set, so all settings are persisted
            // together.
            AppDataMgr.SaveAppSettings();
        }

        /// <summary>
        /// A flight plan export type checkbox event handler to record the export file path selected per export type.
        /// </summary>
        /// <param name="sender">The export type checkbox class object.</param>
        /// <param name="e">The event arguments.</param>
        private void ExportType_Checked(object sender, RoutedEventArgs e)
		{
			// The cast expects this handler to be attached only to checkboxes.
			CheckBox chk = (CheckBox)sender;
			// The key is the checkbox name with "chk" removed, for example "chkFS9pln" gives
			// "FS9pln". FileNameButton_Click builds the same key from the row's checkbox name.
			string chkName = chk.Name.Replace("chk", "");

			TextBox txt = null;
			// Takes the first TextBox among the checkbox's siblings; if the parent holds none, txt
			// stays null and nothing is recorded for this format.
			int childcount = VisualTreeHelper.GetChildrenCount(chk.Parent);
			for (int i = 0; i < childcount; i++)
			{
				if (VisualTreeHelper.GetChild(chk.Parent, i).GetType() == typeof(TextBox))
				{
					txt = (TextBox)VisualTreeHelper.GetChild(chk.Parent, i);
					break;
				}
			}
			if (txt != null)
			{
				// Checking updates an existing entry instead of calling Add, which would throw on
				// a duplicate key.
				if (CheckedExports.ContainsKey(chkName))
				{
					// The path is copied when the box is checked, so later typing in the text box
					// does not reach CheckedExports until the box is checked again or the folder
					// button is used.
					CheckedExports[chkName] = txt.Text;
				}
				else
				{
					CheckedExports.Add(chkName, txt.Text);
				}
			}
		}

        /// <summary>
        /// A flight plan export type checkbox unchecked event handler to remove the export file path selected.
        /// </summary>
        /// <param name="sender">The export type checkbox class object.</param>
        /// <param name="e">The event aguments.</param>
        private void ExportType_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBox chk = (CheckBox)sender;
			string chkName = chk.Name.Replace("chk", "");

			// A format whose row had no text box was never added, so unchecking it finds no key
			// and leaves the dictionary unchanged.
			if (CheckedExports.ContainsKey(chkName))
			{
				CheckedExports.Remove(chkName);
			}
		}

		/// <summary>
		/// A button event handeler to launch the folder broswer dialog.
		/// </summary>
		/// <param name="sender">The button.</param>
		/// <param name="e">The event arguments.</param>
		private void FileNameButton_Click(object sender, RoutedEventArgs e)
		{
			// A Windows Forms folder dialog used from this WPF control; it is disposed at the end
			// of the method.
			System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
			f.ShowNewFolderButton = true;
			// If the user cancels, neither the text box nor CheckedExports changes.
			if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Button btn = (Button)sender;
				TextBox txt = null;
				// The same child count serves both searches below, because the text box and
				// checkbox are looked up in the one parent.
				int childcount = VisualTreeHelper.GetChildrenCount(btn.Parent);
				for (int i = 0; i < childcount; i++)
				{
					if (VisualTreeHelper.GetChild(btn.Parent, i).GetType() == typeof(TextBox))
					{
						txt = (TextBox)VisualTreeHelper.GetChild(btn.Parent, i);
						break;
					}
				}
				if (txt != null)
				{
					// The text box gets the chosen folder before the checkbox is looked at, so it
					// changes even when the row is not checked.
					txt.Text = f.SelectedPath;
					CheckBox chk = null;
					for (int i = 0; i < childcount; i++)
					{
						if (VisualTreeHelper.GetChild(btn.Parent, i).GetType() == typeof(CheckBox))
						{
							chk = (CheckBox)VisualTreeHelper.GetChild(btn.Parent, i);
							break;
						}
					}
					if (chk != null)
					{
						// Only a checked row updates CheckedExports here; for an unchecked row the
						// folder waits in the text box until ExportType_Checked copies it when the
						// box is checked.
						if (chk.IsChecked.Value)
						{
							// This is the same key ExportType_Checked builds from the checkbox
							// name, for example "chkPMDGrte" gives "PMDGrte".
							string chkName = chk.Name.Replace("chk", "");
							if (CheckedExports.ContainsKey(chkName))
							{
								// Overwrites the path recorded when the box was checked, for
								// example replacing an old folder with the one just chosen.
								CheckedExports[chkName] = txt.Text;
							}
							else
							{
								CheckedExports.Add(chkName, txt.Text);
							}
						}
					}
				}
			}
			// Runs after both the OK and the cancel paths, so the dialog is released whatever the
			// user picked.
			f.Dispose();
		}
	}
}
