/*
 * Serves the worker side of a remoting facade: each method writes a start trace, hands the image
 * or PDF work to DocumentProcessorOperations, and writes a completion trace before returning the
 * result as a byte array. The PDF method also loads the document itself, encodes the rendered page
 * as JPEG in memory and disposes each intermediate object.
 */
using NorveVia.Kpm.UI.Database.Services;
using NorveVia.Kpm.UI.Remoting.Facade.Worker;
using NorveVia.Kpm.UI.Remoting.Tracer;
using NorveVia.UI.Common.Log;
using PdfiumViewer;
using System.Drawing;
using System.IO;

namespace NorveVia.Kpm.UI.Worker
{
    public sealed class WorkerImpl : IWorkerFacade
    {
        /// <summary>
        /// Static, so every instance writes through one tracer; WorkerHost asks for the same trace
        /// component.
        /// </summary>
        private static readonly ComponentTracer Trace = ComponentTracer.Get(WorkerTraceComponents.Application);

        public byte[] ReadImageFileOptimized(string imagePath)
        {
            Trace.TraceInformation($"{nameof(IWorkerFacade)}.{nameof(ReadImageFileOptimized)} started");

            byte[] resultImage = DocumentProcessorOperations.ReadImageFileOptimized(imagePath);

            Trace.TraceInformation($"{nameof(IWorkerFacade)}.{nameof(ReadImageFileOptimized)} completed");

            return resultImage;
        }

        public byte[] GetImageFileThumbnail(string imagePath)
        {
            Trace.TraceInformation($"{nameof(IWorkerFacade)}.{nameof(GetImageFileThumbnail)} started");

            byte[] resultImage = DocumentProcessorOperations.GetImageFileThumbnail(imagePath);

            Trace.TraceInformation($"{nameof(IWorkerFacade)}.{nameof(GetImageFileThumbnail)} completed");

            return resultImage;
        }

        public byte[] RenderPdfPage(string pdfPath, int pageIndex, Size size)
        {
            Trace.TraceInformation($"{nameof(IWorkerFacade)}.{nameof(RenderPdfPage)} started");
            // The nested using blocks dispose in reverse order, so the rendered image is released
            // before the document it came from.
            using (PdfDocument document = PdfDocument.Load(pdfPath))
            {
                using (Image image = DocumentProcessorOperations.RenderPdfPage(document, pageIndex, size))
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The output is always JPEG, whatever page or size was requested; ToArray
                        // copies the buffer, so the returned bytes outlive the stream.
                        image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                        Trace.TraceInformation($"{nameof(IWorkerFacade)}.{nameof(RenderPdfPage)} completed");

                        // The completion trace is written before the bytes are returned, and
                        // is skipped if loading, rendering or saving throws.
                        return stream.ToArray();
                    }
                }
            }
        }
    }
}
