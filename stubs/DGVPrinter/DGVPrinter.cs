// Stand-in for DGVPrinter (not served by any registry here): prints a Windows Forms DataGridView
// through a print preview: title, subtitle, the header row and the rows' shown values, page after
// page, with page numbers. Written from the calls of WelmeDor's PrintDataGrid only.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

public class DGVPrinter
{
    public enum ColumnWidthSetting { CellWidth, Porportional }

    public string Title { get; set; }
    public string SubTitle { get; set; }
    public StringFormatFlags SubTitleFormatFlags { get; set; }
    public bool PageNumbers { get; set; }
    public bool PageNumberInHeader { get; set; }
    /// <summary>Porportional stretches the columns' widths over the page width.</summary>
    public ColumnWidthSetting ColumnWidth { get; set; }
    public StringAlignment HeaderCellAlignment { get; set; }

    /// <summary>
    /// Of the library's print entry points only this preview one is defined here, and DGVPrinter
    /// itself also has PrintDataGridView, which prints without a preview.
    /// </summary>
    public void PrintPreviewDataGridView(DataGridView dgv)
    {
        // A grid that was never placed on a form has no binding context, so it made no rows yet.
        if (dgv.BindingContext == null)
            dgv.BindingContext = new BindingContext();
        using (var document = new PrintDocument())
        using (var preview = new PrintPreviewDialog { Document = document })
        {
            int nextRow = 0, page = 0;
            document.BeginPrint += (s, e) => { nextRow = 0; page = 0; };
            document.PrintPage += (s, e) => nextRow = PrintPage(dgv, e, nextRow, ++page);
            preview.ShowDialog();
        }
    }

    /// <summary>Prints the rows from firstRow on that fit the page; returns the next row.</summary>
    private int PrintPage(DataGridView dgv, PrintPageEventArgs e, int firstRow, int page)
    {
        Graphics g = e.Graphics;
        Rectangle area = e.MarginBounds;
        float y = area.Top;
        using (var titleFont = new Font(dgv.DefaultCellStyle.Font ?? Control.DefaultFont, FontStyle.Bold))
        using (var cellFont = new Font(dgv.DefaultCellStyle.Font ?? Control.DefaultFont, FontStyle.Regular))
        {
            string number = PageNumbers ? "Page " + page : null;
            if (number != null && PageNumberInHeader)
                y += DrawLine(g, number, cellFont, area.Left, y, area.Width, StringAlignment.Far);
            if (page == 1)
            {
                y += DrawLine(g, Title, titleFont, area.Left, y, area.Width, StringAlignment.Center);
                y += DrawLine(g, SubTitle, cellFont, area.Left, y, area.Width, StringAlignment.Center, SubTitleFormatFlags);
            }

            var columns = dgv.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            float total = columns.Sum(c => c.Width);
            float scale = ColumnWidth == ColumnWidthSetting.Porportional && total > 0 ? area.Width / total : 1;
            float rowHeight = cellFont.GetHeight(g) + 4;

            float x = area.Left;
            foreach (var column in columns)
            {
                DrawCell(g, column.HeaderText, titleFont, x, y, column.Width * scale, rowHeight, HeaderCellAlignment);
                x += column.Width * scale;
            }
            y += rowHeight;

            float bottom = area.Bottom - (number != null && !PageNumberInHeader ? rowHeight : 0);
            int row = firstRow;
            for (; row < dgv.Rows.Count && y + rowHeight <= bottom; row++)
            {
                if (dgv.Rows[row].IsNewRow)
                    continue;
                x = area.Left;
                foreach (var column in columns)
                {
                    DrawCell(g, Convert.ToString(dgv.Rows[row].Cells[column.Index].FormattedValue), cellFont, x, y, column.Width * scale, rowHeight, StringAlignment.Near);
                    x += column.Width * scale;
                }
                y += rowHeight;
            }
            if (number != null && !PageNumberInHeader)
                DrawLine(g, number, cellFont, area.Left, bottom, area.Width, StringAlignment.Far);
            e.HasMorePages = row < dgv.Rows.Count;
            return row;
        }
    }

    private static float DrawLine(Graphics g, string text, Font font, float x, float y, float width, StringAlignment alignment, StringFormatFlags flags = 0)
    {
        if (string.IsNullOrEmpty(text))
            return 0;
        using (var format = new StringFormat(flags) { Alignment = alignment })
        {
            SizeF size = g.MeasureString(text, font, (int)width, format);
            g.DrawString(text, font, Brushes.Black, new RectangleF(x, y, width, size.Height), format);
            return size.Height + 4;
        }
    }

    private static void DrawCell(Graphics g, string text, Font font, float x, float y, float width, float height, StringAlignment alignment)
    {
        using (var format = new StringFormat(StringFormatFlags.NoWrap) { Alignment = alignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
            g.DrawString(text, font, Brushes.Black, new RectangleF(x + 2, y, width - 4, height), format);
        g.DrawRectangle(Pens.Gray, x, y, width, height);
    }
}
