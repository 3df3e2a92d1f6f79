// Stand-in for the desktop tracker's part: it loads the plugin assembly named on the command line,
// creates every [Plugin] class, then for each tab-separated line on standard input (process name,
// process id, window title, process path) asks the registered status providers and document
// retrievers, and prints their answers.
using System;
using System.Linq;
using System.Reflection;
using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace TrackerHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var registry = new ServiceRegistry();
            foreach (var type in Assembly.LoadFrom(args[0]).GetTypes().Where(t => t.IsDefined(typeof(PluginAttribute), false)))
            {
                try
                {
                    Activator.CreateInstance(type, registry);
                }
                catch (Exception e)
                {
                    while (e.InnerException != null)
                        e = e.InnerException;
                    Console.WriteLine($"{type} failed to load: {e.Message}");
                }
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var fields = line.Split('\t').Concat(Enumerable.Repeat("", 4)).ToArray();
                int.TryParse(fields[1], out var id);
                var application = new ApplicationInfo
                {
                    ProcessName = fields[0],
                    ProcessId = id,
                    WindowTitle = fields[2],
                    ProcessPath = fields[3],
                    Process = new ActiveProcess { Name = fields[0], Id = id }
                };
                foreach (var provider in registry.Instances.OfType<IApplicationStatusProvider>())
                    Console.WriteLine($"{provider.GetType()}: status {provider.GetApplicationStatus(application.Process, IntPtr.Zero)}");
                foreach (var retriever in registry.Instances.OfType<IDocumentRetreiver>())
                    Console.WriteLine($"{retriever.GetType()}: {Describe(retriever, application)}");
            }
        }

        private static string Describe(IDocumentRetreiver retriever, ApplicationInfo application)
        {
            try
            {
                var document = retriever.GetDocument(application);
                if (document == null)
                    return "no document";
                return string.Join(", ", typeof(DocumentInfo).GetProperties()
                    .Where(p => p.GetValue(document) != null)
                    .Select(p => $"{p.Name}={p.GetValue(document)}"));
            }
            catch (Exception e)
            {
                return $"{e.GetType().Name}: {e.Message}";
            }
        }
    }
}
