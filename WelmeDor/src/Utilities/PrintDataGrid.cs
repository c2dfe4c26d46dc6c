/*
 * Produces route printouts in two ways. PrintPreview binds a BindingSource to an off-screen
 * WinForms DataGridView and hands it to DGVPrinter. PrintFPL builds a WPF FlowDocument table from
 * waypoints, shows it through DoPreview and then sends it to the printer chosen in a print dialog.
 * DoPreview renders any FlowDocument to a temporary XPS file and displays it in a modal window
 * loaded from an inline XAML template. Both public methods catch and discard exceptions, so the
 * caller gets no failure signal.
 */
using P2ADataLinq.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.Xml;
using MDataGridView = System.Windows.Forms.DataGridView;
using MDataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using MDataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using MDataGridViewTextBoxColumn = System.Windows.Forms.DataGridViewTextBoxColumn;

namespace WelmeDor.Utilities
{

    public class PrintDataGrid
    {
        /// <summary>
        /// Returns only after the preview window closes. The temporary file is deleted on the way
        /// out, even if an exception escapes.
        /// </summary>
        internal static void DoPreview(string title, FlowDocument fd)
        {

            // GetRandomFileName gives a bare name with no folder, so the XPS file is created in
            // the process's current directory.
            string sFileName = Path.GetRandomFileName();
            FlowDocumentScrollViewer fdsv = new FlowDocumentScrollViewer();
            fdsv.Document = fd;
            try
            {
                using (XpsDocument xpsdoc = new XpsDocument(sFileName,
                                                            FileAccess.ReadWrite))
                {
                    // Pagination uses the FlowDocument's PageWidth and PageHeight, so callers set
                    // those first to control the page size shown.
                    XpsDocument.CreateXpsDocumentWriter(xpsdoc).Write(((IDocumentPaginatorSource)fd).DocumentPaginator);
                }
                // This read-only package stays open until the dialog closes, because the viewer
                // reads its pages from it.
                using (XpsDocument xpsdoc = new XpsDocument(sFileName, System.IO.FileAccess.Read))
                {
                    FixedDocumentSequence fds = xpsdoc.GetFixedDocumentSequence();
                    // The template puts @@TITLE inside a single-quoted attribute, so apostrophes
                    // become &apos;. Without this, a title like O'Hare would end the attribute
                    // early and parsing would fail.
                    using (XmlTextReader reader =
                          new XmlTextReader(new StringReader(_previewWindowXaml.Replace("@@TITLE", title.Replace("'", "&apos;")))))
                    {
                        // The DocumentViewer is found by the name dv1 given in the template
                        // string; renaming one requires renaming the other.
                        System.Windows.Window window = System.Windows.Markup.XamlReader.Load(reader) as System.Windows.Window;
                        (LogicalTreeHelper.FindLogicalNode(window, "dv1") as DocumentViewer).Document = fds;
                        window.ShowDialog();
                    }

                }
            }
            finally
            {
                // Failures while deleting, such as a still-locked file, are ignored so they never
                // replace the method's own outcome.
                if (File.Exists(sFileName))
                {
                    try
                    {
                        File.Delete(sFileName);
                    }
                    catch { }
                }
            }
        }
        static string _previewWindowXaml =
       @"<Window
        xmlns ='http://schemas.microsoft.com/netfx/2007/xaml/presentation'
        xmlns:x ='http://schemas.microsoft.com/winfx/2006/xaml'
        Title ='Print Preview - @@TITLE'
        Height ='1000'
        Width ='1000'
        WindowStartupLocation ='CenterOwner'>
        <DocumentViewer Name='dv1'/>
     </Window>";


        public static void PrintPreview(System.Windows.Forms.BindingSource bsRoute)
        {


            // With fewer than two items in bsRoute, nothing is shown.
            if (bsRoute.Count < 2)
                return;
            // Show print preview as needed.
            try
            {



                MDataGridViewCellStyle defaultStyle = new MDataGridViewCellStyle
                {
                    BackColor = System.Drawing.Color.Transparent,
                    ForeColor = System.Drawing.Color.Black,
                    Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, 10, System.Drawing.FontStyle.Bold)
                };

                // AutoGenerateColumns is off, so only the eight columns added below appear, each
                // matched to an item property by DataPropertyName.
                MDataGridView dgvRoute = new MDataGridView
                {
                    RowHeadersVisible = true,
                    AutoGenerateColumns = false,
                    DefaultCellStyle = defaultStyle,
                };


                // Only the waypoint column stretches to fill leftover width, never narrower than
                // 80 pixels. The others keep fixed widths.
                MDataGridViewTextBoxColumn mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "FullName",
                    HeaderText = "Waypoint",
                    Name = "colWpt",
                    AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill,
                    FillWeight = 100f,
                    MinimumWidth = 80
                };
                dgvRoute.Columns.Add(mcol);

                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "ViaString",
                    HeaderText = "Via",
                    Name = "colVia",
                    Width = 60,
                };
                dgvRoute.Columns.Add(mcol);

                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "TrackString",
                    HeaderText = "Track",
                    Name = "colTrack",
                    Width = 30
                };
                dgvRoute.Columns.Add(mcol);
                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "TrackDistanceString",
                    HeaderText = "Dist",
                    Name = "colDistance",
                    Width = 40,
                };
                dgvRoute.Columns.Add(mcol);
                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "TargetSpeedString",
                    HeaderText = "Speed",
                    Name = "colTargetSpeed",
                    Width = 60
                };
                dgvRoute.Columns.Add(mcol);
                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "TrackETEString",
                    HeaderText = "ETE",
                    Name = "colETE",
                    Width = 40
                };
                dgvRoute.Columns.Add(mcol);
                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "AltitudeConstraintString",
                    HeaderText = "Alt Rest",
                    Name = "colAltitudeRestriction",
                    Width = 60,
                };
                dgvRoute.Columns.Add(mcol);

                mcol = new MDataGridViewTextBoxColumn
                {
                    DataPropertyName = "TargetAltitudeString",
                    HeaderText = "Plan Alt",
                    Name = "colVia",
                    Width = 60

                };
                dgvRoute.Columns.Add(mcol);


                dgvRoute.DataSource = bsRoute;
                // ResetBindings(false) makes bound controls reread every item; false means the
                // item schema has not changed.
                bsRoute.ResetBindings(false);
                // The titles read DataMgr.GPSFltPlan directly. If a plan has no departure or
                // destination airport, this line throws and the empty catch ends the preview
                // silently.
                DGVPrinter printer = new DGVPrinter()
                {
                    Title = DataMgr.GPSFltPlan.DepartureAirportICAO + " to " + DataMgr.GPSFltPlan.DestinationAirportICAO,
                    SubTitle = DataMgr.GPSFltPlan.DepartureAirport.Name + " to " + DataMgr.GPSFltPlan.DestinationAirport.Name,
                    SubTitleFormatFlags = System.Drawing.StringFormatFlags.LineLimit | System.Drawing.StringFormatFlags.NoClip,
                    PageNumbers = true,
                    PageNumberInHeader = false,
                    ColumnWidth = DGVPrinter.ColumnWidthSetting.Porportional,
                    HeaderCellAlignment = System.Drawing.StringAlignment.Near
                };
                printer.PrintPreviewDataGridView(dgvRoute);
                dgvRoute.Dispose();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Asks the user for a printer first and returns without building anything if the dialog is
        /// cancelled. It then builds title lines, a header row and one row per waypoint, previews
        /// them and prints.
        /// </summary>
        public static void PrintFPL(List<Wpt> Wpts, List<string> Titles, List<string> Headers)
        {
            try
            {
                System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();

                if (printDlg.ShowDialog() == true)
                {


                    // Create a FlowDocument dynamically.  
                    System.Windows.Documents.FlowDocument doc = new System.Windows.Documents.FlowDocument();


                    // Each title becomes an 18-point bold Times New Roman line above the table, in
                    // list order.
                    foreach (string t in Titles)
                    {
                        Paragraph p = new Paragraph(new Bold(new Run(t)));
                        p.FontFamily = new System.Windows.Media.FontFamily("Times New Roman");
                        p.FontSize = 18;
                        doc.Blocks.Add(p);
                    }
                    Table table = new Table();
                    table.BorderBrush = System.Windows.Media.Brushes.Gray;
                    // The table draws only its top and left edges. Among the cells, only header
                    // cells get a border here.
                    table.BorderThickness = new Thickness(1, 1, 0, 0);
                    table.FontFamily = new System.Windows.Media.FontFamily("Times New Roman");
                    table.FontSize = 13;
                    TableRowGroup trg = new TableRowGroup();
                    table.RowGroups.Add(trg);
                    TableRow tr = new TableRow();
                    // Pages take the selected printer's printable area, so the preview and the
                    // final print paginate at the same size.
                    doc.PageWidth = printDlg.PrintableAreaWidth;

                    doc.PageHeight = printDlg.PrintableAreaHeight;
                    doc.BringIntoView();
                    doc.TextAlignment = TextAlignment.Center;
                    // ColumnWidth is a desired width; FlowDocument places as many columns of this
                    // width side by side as the page allows.
                    doc.ColumnWidth = 500;



                    table.CellSpacing = 0;
                    // One TableColumn is created per header, so Headers.Count sets the table's
                    // column count.
                    for (int j = 0; j < Headers.Count; j++)
                    {
                        table.Columns.Add(new TableColumn());
                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Headers[j]))));
                        tr.Cells[j].ColumnSpan = 1;
                        tr.Cells[j].Padding = new Thickness(4);
                        tr.Cells[j].BorderBrush = System.Windows.Media.Brushes.Black;
                        tr.Cells[j].FontWeight = System.Windows.FontWeights.Bold;
                        tr.Cells[j].Background = System.Windows.Media.Brushes.DarkGray;
                        tr.Cells[j].Foreground = System.Windows.Media.Brushes.White;
                        tr.Cells[j].BorderThickness = new Thickness(1, 1, 1, 1);
                    }
                    trg.Rows.Add(tr);

                    // Every waypoint row gets nine cells in this fixed order, whatever Headers
                    // holds. Headers should therefore list nine captions in the same order.
                    for (int i = 0; i < Wpts.Count; i++)
                    {
                        tr = new TableRow();
                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].FullName))));
                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].ViaString))));

                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].TrackString))));

                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].TrackDistanceString))));

                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].SpeedConstraintString))));

                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].TargetSpeedString))));
                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].TrackETEString))));

                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].AltitudeConstraintString))));
                        tr.Cells.Add(new TableCell(new Paragraph(new Run(Wpts[i].TargetAltitudeString))));
                        tr.FontSize = 12;
                        tr.FontWeight = System.Windows.FontWeights.Bold;
                        trg.Rows.Add(tr);
                    }
                    doc.Blocks.Add(table);
                    // The modal preview has an empty title. Printing starts only after it closes,
                    // and closing it does not cancel the print.
                    PrintDataGrid.DoPreview("", doc);
                    printDlg.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)doc).DocumentPaginator, "");
                }

            }
            catch (Exception ex)
            {
                // The exception text is produced and thrown away, so callers are never told that
                // printing failed.
                ex.ToString();
            }
        }
    }
}
