// Stand-in for the tracker's plugin SDK: only the members that the plugins call.
using System;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace ManicTime.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking
{
    public enum DocumentCacheOption
    {
        PreferDynamic,
        Full,
        EveryDocument,
        UseCacheAndEventuallyRefreshIt
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DocumentRetreiverAttribute : Attribute
    {
        public DocumentCacheOption DocumentCacheOption { get; set; }
    }

    /// <summary>
    /// Asks the application only when the retriever claims its process.
    /// </summary>
    public abstract class DocumentRetreiverBase : IDocumentRetreiver
    {
        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            return CheckForProcess(application) ? GetDocumentInfo(application) : null;
        }

        protected abstract bool CheckForProcess(ApplicationInfo application);

        protected abstract DocumentInfo GetDocumentInfo(ApplicationInfo application);

        protected string GetProcessName(ApplicationInfo application) => application.ProcessName;
    }
}
