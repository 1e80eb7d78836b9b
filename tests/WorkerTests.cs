/*
 * Starts the worker in-process on the pipe "worker-tests" and shares one JSON-RPC client across
 * all tests through a static field. Each returned byte array is decoded as a bitmap to check sizes
 * and pixels. A failed call must arrive as a remote exception while the worker keeps answering.
 */
using StreamJsonRpc;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace NorveVia.Kpm.UI.Worker.Tests
{
    public class WorkerTests
    {
        private static readonly JsonRpc Worker = Connect();

        private static JsonRpc Connect()
        {
            // The host runs on a pool thread; Connect waits up to 30 seconds for its pipe to
            // accept.
            Task.Run(() => WorkerHost.Main(new[] { "--pipe", "worker-tests" }));
            NamedPipeClientStream pipe = new NamedPipeClientStream("worker-tests");
            pipe.Connect(30000);
            return JsonRpc.Attach(pipe);
        }

        private static Bitmap Call(string method, params object[] arguments)
        {
            return new Bitmap(new MemoryStream(Worker.InvokeAsync<byte[]>(method, arguments).GetAwaiter().GetResult()));
        }

        [Fact]
        public void ImagesShrinkToFit()
        {
            string path = Path.GetTempFileName();
            new Bitmap(3000, 1500).Save(path);
            // A 3000x1500 image scales by 2048/3000 to 2048x1024, and by 256/3000 to 256x128.
            Assert.Equal(new Size(2048, 1024), Call("ReadImageFileOptimized", path).Size);
            Assert.Equal(new Size(256, 128), Call("GetImageFileThumbnail", path).Size);
        }

        [Fact]
        public void PdfPageRenders()
        {
            string path = Path.GetTempFileName();
            // The page is 2 by 1 units and fills the unit square at its left, so at 40x20 pixel
            // (10,10) falls in the dark half and (30,10) in the unfilled half.
            File.WriteAllText(path, "%PDF-1.4\n1 0 obj<</Pages 2 0 R>>endobj\n2 0 obj<</Kids[3 0 R]/Count 1>>endobj\n3 0 obj<</Type/Page/MediaBox[0 0 2 1]/Contents 4 0 R>>endobj\n4 0 obj<</Length 12>>stream\n0 0 1 1 re f\nendstream endobj\ntrailer<</Root 1 0 R>>");
            Bitmap page = Call("RenderPdfPage", path, 0, new Size(40, 20));
            Assert.Equal(new Size(40, 20), page.Size);
            Assert.True(page.GetPixel(10, 10).R < 50 && page.GetPixel(30, 10).R > 200);
        }

        [Fact]
        public void MissingFileAnswersAnErrorAndTheWorkerGoesOn()
        {
            // The worker's exception reaches the client as an error reply; rerunning the image
            // test then shows the same connection still works.
            Assert.Throws<RemoteInvocationException>(() => Call("GetImageFileThumbnail", "/missing"));
            ImagesShrinkToFit();
        }
    }
}
