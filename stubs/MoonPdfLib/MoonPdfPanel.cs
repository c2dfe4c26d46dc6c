// Stand-in for MoonPdfLib (not served by any registry here), a PDF viewer panel. Plain: it keeps
// the document it is given but renders nothing, so it shows no page and counts none.
using System.Windows.Controls;

namespace MoonPdfLib
{
    public interface IPdfSource
    {
    }

    public class MoonPdfPanel : UserControl
    {
        private object document;

        // Nothing is rendered, so no page is counted.
        public int TotalPages => 0;

        public void Open(IPdfSource source) => document = source;

        public void OpenFile(string pdfFilename) => document = pdfFilename;

        // No page is drawn, so there is nothing to turn or scale.
        public void RotateLeft() { }
        public void RotateRight() { }
        public void ZoomIn() { }
        public void ZoomOut() { }
    }
}

namespace MoonPdfLib.MuPdf
{
    public class MemorySource : IPdfSource
    {
        private readonly byte[] bytes;

        public MemorySource(byte[] bytes) => this.bytes = bytes;
    }
}
