/*
 * A worker child process serves IWorkerFacade calls as JSON-RPC over a named pipe. The pipe name
 * comes from the argument after "--pipe". ChildProcessHost opens the server end and, on a
 * background thread, waits for one client. It serves calls through ProductMessageHandler until
 * that connection ends, then exits the whole process, so each worker serves a single client.
 */
using NorveVia.Kpm.UI.Remoting.ChildProcesses.StartupArguments;
using NorveVia.Kpm.UI.Remoting.Facade.Worker;
using StreamJsonRpc;
using System;
using System.Drawing;
using System.IO.Pipes;
using System.Threading;

namespace NorveVia.Kpm.UI.Remoting.Tracer
{
    public enum WorkerTraceComponents
    {
        Application
    }
}

namespace NorveVia.Kpm.UI.Remoting.Facade.Worker
{
    public interface IWorkerFacade
    {
        byte[] ReadImageFileOptimized(string imagePath);

        byte[] GetImageFileThumbnail(string imagePath);

        byte[] RenderPdfPage(string pdfPath, int pageIndex, Size size);
    }

    public class ProductMessageHandler
    {
        private readonly IWorkerFacade facade;

        public ProductMessageHandler(IWorkerFacade facade)
        {
            this.facade = facade;
        }

        public System.Threading.Tasks.Task Serve(System.IO.Stream stream)
        {
            // Attach starts answering requests at once, and Completion finishes when the
            // connection closes or fails, which is what lets the host know the client is gone.
            return JsonRpc.Attach(stream, facade).Completion;
        }
    }
}

namespace NorveVia.Kpm.UI.Remoting.ChildProcesses.StartupArguments
{
    public class ChildProcessArguments
    {
        public string PipeName { get; private set; }

        public static ChildProcessArguments Parse(string[] args)
        {
            // If "--pipe" is absent, IndexOf gives -1 and the first argument is taken as the name;
            // if "--pipe" is the last argument, the index is past the end and this throws.
            return new ChildProcessArguments { PipeName = args[Array.IndexOf(args, "--pipe") + 1] };
        }
    }
}

namespace NorveVia.Kpm.UI.Remoting.ChildProcesses
{
    public static class ChildProcessHost
    {
        public static void Start(ChildProcessArguments arguments, ProductMessageHandler handler, string name)
        {
            NamedPipeServerStream pipe = new NamedPipeServerStream(arguments.PipeName);
            // The thread is marked background so it never keeps the process alive by itself; the
            // process ends through the exit call once serving finishes.
            new Thread(() =>
            {
                pipe.WaitForConnection();
                handler.Serve(pipe).Wait();
                Environment.Exit(0);
            }) { Name = name, IsBackground = true }.Start();
        }
    }
}
