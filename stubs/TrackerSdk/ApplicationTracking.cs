// Stand-in for the tracker's plugin SDK: only the members that the plugins and the start call.
using System;

namespace ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    public interface IDocumentRetreiver
    {
        DocumentInfo GetDocument(ApplicationInfo application);
    }

    public interface IApplicationStatusProvider
    {
        ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle);
    }

    public enum ApplicationStatus
    {
        Standard,
        UseDocument
    }

    public class ActiveProcess
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }

    public class ApplicationInfo
    {
        public string ProcessName { get; set; }
        public int ProcessId { get; set; }
        public string WindowTitle { get; set; }
        public string ProcessPath { get; set; }
        public ActiveProcess Process { get; set; }
    }

    public class DocumentInfo
    {
        public Uri URL { get; set; }
        public string Description { get; set; }
        public string IconName { get; set; }
        public string Name { get; set; }
        public string UniqueId { get; set; }
        public string Group { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string DocumentType { get; set; }
        public string Uri { get; set; }
        public string FullFileName { get; set; }
        public string FilePath { get; set; }

        public void SetDocumentResource(string path) => FilePath = path;
    }
}
