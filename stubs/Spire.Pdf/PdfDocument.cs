// Stand-in for Spire.Pdf (not served by any registry here), a PDF renderer. Plain: a page "image"
// is a blank (fully transparent) US Letter page at the asked resolution; nothing is drawn on it.
using System.Drawing;
using System.IO;
using Spire.Pdf.Graphics;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        public PdfDocument(string filename)
        {
            if (!File.Exists(filename)) throw new FileNotFoundException("PDF file not found.", filename);
        }

        public Image SaveAsImage(int pageIndex, PdfImageType type) => SaveAsImage(pageIndex, type, 96, 96);

        public Image SaveAsImage(int pageIndex, PdfImageType type, int dpiX, int dpiY)
        {
            var page = new Bitmap((int)(8.5 * dpiX), 11 * dpiY);
            page.SetResolution(dpiX, dpiY);
            return page;
        }
    }
}

namespace Spire.Pdf.Graphics
{
    public enum PdfImageType
    {
        Bitmap
    }
}
