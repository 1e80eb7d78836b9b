/*
 * Entry point of the worker child process: it parses the startup arguments, wraps a single
 * WorkerImpl in a ProductMessageHandler, starts the child-process host under the name
 * kpmwin_worker, and then parks the main thread.
 */
using NorveVia.Kpm.UI.Common.Helpers;
using NorveVia.Kpm.UI.Remoting.ChildProcesses;
using NorveVia.Kpm.UI.Remoting.ChildProcesses.StartupArguments;
using NorveVia.Kpm.UI.Remoting.Facade.Worker;
using NorveVia.Kpm.UI.Remoting.Tracer;
using NorveVia.UI.Common.Extensions;
using NorveVia.UI.Common.Log;
using System.Runtime.Loader;
using System.Threading;

namespace NorveVia.Kpm.UI.Worker
{
    public class WorkerHost
    {
        private static readonly ComponentTracer Trace = ComponentTracer.Get(WorkerTraceComponents.Application);

        /// <summary>
        /// Runs before the body of Main, so assembly resolution and the DPI switch are set before
        /// any argument parsing or hosting code executes.
        /// </summary>
        static WorkerHost()
        {
            AssemblyLoadContext.Default.MapResolvingToCurrentContext();

            AppContextFacade.SetDoNotScaleForDpiChanges(false);
        }

        public static void Main(string[] args)
        {
            ChildProcessArguments arguments = ChildProcessArguments.Parse(args);

            // One WorkerImpl instance serves every incoming request.
            ProductMessageHandler productMessageHandler = new ProductMessageHandler(new WorkerImpl());

            ChildProcessHost.Start(arguments, productMessageHandler, "kpmwin_worker");

            Trace.TraceInformation("Worker started");

            // The host answers requests on other threads, so the main thread blocks
            // forever here; returning from Main would end the worker process.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
