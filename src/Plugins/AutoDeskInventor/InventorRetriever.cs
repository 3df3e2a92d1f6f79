using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Finkit.ManicTime.Common.Win32.COM;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using ManicTime.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;

namespace Plugins.AutoDeskInventor
{
    //
    // DocumentCacheOption that is set in this attribute specifies when should the retriever request the document path.
    // The default value is DocumentCacheOption.ActiveDocument meaning that it will request document path at
    // the moment it's status is active. DocumentCacheOption.NewDocument means that the document resource is never
    // retrieved via this plugin. The last option DocumentCacheOption.EveryDocument means that the document resource 
    // will be retrieved every time the selection is updated.
    //
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.EveryDocument)]
    public class InventorRetriever : DocumentRetreiverBase
    {
        private const uint RpcServerCallRetryLater = 2147549450u;

        protected override bool CheckForProcess(ApplicationInfo application)
        {
            return application.ProcessName.Equals("Inventor", StringComparison.OrdinalIgnoreCase);
        }

        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application)
        {
            dynamic invAppObj = null;
            try
            {
                // Finds the already running instance through the running object table; a new
                // instance is never started, so this throws when the application is not running.
                invAppObj = GetActiveObject("Inventor.Application");

                // The dynamic binder resolves this at run time; a missing active document surfaces
                // as an exception rather than a null path.
                string path = invAppObj.ActiveEditDocument.FullFileName;

                if (string.IsNullOrEmpty(path)) return null;

                var document = new DocumentInfo();
                // The full path is the id, so documents with the same name in different folders
                // stay apart; the file name without extension is the title.
                document.Id = path;
                document.Title = Path.GetFileNameWithoutExtension(path);

                document.SetDocumentResource(path);

                return document;
            }
            finally
            {
                // Releases the COM reference even when reading the path throws, so the tracker
                // does not keep the application's object alive.
                if (invAppObj != null)
                    Marshal.ReleaseComObject(invAppObj);
            }
        }

        static object GetActiveObject(string progId)
        {
            // Each native call returns an HRESULT; a failure becomes an exception instead of
            // leaving an empty class id or object.
            Marshal.ThrowExceptionForHR(CLSIDFromProgID(progId, out Guid clsid));
            Marshal.ThrowExceptionForHR(NativeGetActiveObject(ref clsid, IntPtr.Zero, out object comObject));
            return comObject;
        }

        [DllImport("ole32.dll")]
        static extern int CLSIDFromProgID([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

        [DllImport("oleaut32.dll", EntryPoint = "GetActiveObject")]
        static extern int NativeGetActiveObject(ref Guid clsid, IntPtr reserved, [MarshalAs(UnmanagedType.IUnknown)] out object comObject);

        readonly Dictionary<string, DocumentInfo> alreadyCreated = new Dictionary<string, DocumentInfo>();
    }
}
