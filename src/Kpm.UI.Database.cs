/*
 * Loads an image file, shrinks it so its longer side is at most a limit (2048 for the full read,
 * 256 for the thumbnail), and returns it re-encoded as JPEG bytes whatever its input format; also
 * renders one page of an open PDF to a given pixel size at 96 dpi.
 */
using PdfiumViewer;
using System;
using System.Drawing;
using System.IO;

namespace NorveVia.Kpm.UI.Database.Services
{
    public static class DocumentProcessorOperations
    {
        public static byte[] ReadImageFileOptimized(string imagePath)
        {
            return ReadImageFileScaled(imagePath, 2048);
        }

        public static byte[] GetImageFileThumbnail(string imagePath)
        {
            return ReadImageFileScaled(imagePath, 256);
        }

        public static Image RenderPdfPage(PdfDocument document, int pageIndex, Size size)
        {
            return document.Render(pageIndex, size.Width, size.Height, 96, 96, false);
        }

        private static byte[] ReadImageFileScaled(string imagePath, int side)
        {
            using (Image image = Image.FromFile(imagePath))
            {
                // Including side in the maximum keeps small images at their size, because the
                // factor side/longest is then 1: 3000x1500 with side 2048 gives longest 3000 and
                // 2048x1024, while 100x50 gives longest 2048 and stays 100x50; integer division
                // rounds each side down.
                int longest = Math.Max(side, Math.Max(image.Width, image.Height));
                using (Bitmap scaled = new Bitmap(image, image.Width * side / longest, image.Height * side / longest))
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        scaled.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        return stream.ToArray();
                    }
                }
            }
        }
    }
}
