/*
 * Shared helpers: a console trace source named after an enum value, an assembly resolver that
 * reuses assemblies already loaded in a context, and a setter for the Windows Forms DPI-scaling
 * switch.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Loader;

namespace NorveVia.UI.Common.Log
{
    public class ComponentTracer : TraceSource
    {
        private ComponentTracer(string name) : base(name, SourceLevels.Information)
        {
            // The true argument sends output to standard error; the level set in the base call
            // lets Information and more severe events through.
            Listeners.Add(new ConsoleTraceListener(true));
        }

        public static ComponentTracer Get(Enum component)
        {
            // Each call builds a new source with its own listener.
            return new ComponentTracer(component.ToString());
        }
    }
}

namespace NorveVia.UI.Common.Extensions
{
    public static class AssemblyLoadContextExtensions
    {
        public static void MapResolvingToCurrentContext(this AssemblyLoadContext context)
        {
            // Matches on simple name only, ignoring version and culture; when nothing matches it
            // returns null and the load fails unless another handler supplies it.
            context.Resolving += (sender, name) => context.Assemblies.FirstOrDefault(assembly => assembly.GetName().Name == name.Name);
        }
    }
}

namespace NorveVia.Kpm.UI.Common.Helpers
{
    public static class AppContextFacade
    {
        public static void SetDoNotScaleForDpiChanges(bool value)
        {
            AppContext.SetSwitch("Switch.System.Windows.Forms.DoNotScaleForDpiChanges", value);
        }
    }
}
