// Stand-in for PdfiumViewer, which is not served here: PDFtoImage renders the pages.
using PDFtoImage;
using System;
using System.Drawing;
using System.IO;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private byte[] bytes;

        public static PdfDocument Load(string path)
        {
            return new PdfDocument { bytes = File.ReadAllBytes(path) };
        }

        /// <summary>
        /// Both dpi values and forPrinting are ignored here, unlike PdfiumViewer.
        /// </summary>
        public Image Render(int page, int width, int height, float dpiX, float dpiY, bool forPrinting)
        {
            MemoryStream stream = new MemoryStream();
            Conversion.SavePng(stream, bytes, page, options: new RenderOptions(Width: width, Height: height));
            return Image.FromStream(stream);
        }

        public void Dispose()
        {
        }
    }
}
