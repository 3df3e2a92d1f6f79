/*
 * Reports the active Visio drawing for application tracking by attaching to the running
 * Visio.Application COM object and reading its active document's full name. Only processes named
 * visio are inspected, and the name fills a DocumentInfo. Failures yield null, except one case
 * where an ArgumentException is rethrown.
 */
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using ManicTime.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;
using System.Collections.Generic;
using System.IO;
using Finkit.ManicTime.Common.Win32.COM;
using System;
using System.Runtime.InteropServices;

namespace Plugins.Visio
{
  [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.UseCacheAndEventuallyRefreshIt)]
  public class VisioRetriever : DocumentRetreiverBase
  {
    private readonly Dictionary<string, DocumentInfo> _cache = new Dictionary<string, DocumentInfo>();
    private const uint RpcServerCallRetryLater = 0x8001010A;

    protected override bool CheckForProcess(ApplicationInfo application)
    {
      // The match is case-insensitive but exact, so VISIO matches while a process with any other
      // name does not.
      return application.Process.Name.Equals("visio", StringComparison.OrdinalIgnoreCase);
    }

    protected override DocumentInfo GetDocumentInfo(ApplicationInfo application)
    {
      try
      {
        return GetActiveDocumentInfo();
      }
      catch (ArgumentException ex)
      {
        // Only this HResult becomes null; a rethrow from here is not caught by the following
        // general catch, so other ArgumentExceptions reach the caller.
        if (ex.HResult == -2147220991)
        {
          return null;
        }

        throw;
      }
      catch (Exception)
      {
        return null;
      }
    }

    private DocumentInfo GetActiveDocumentInfo()
    {
      DocumentInfo documentInfo = null;
      dynamic visioObject = null;

      try
      {
        visioObject = ReflectionDynamicWrapperExtension.GetActiveObject("Visio.Application");

        dynamic activeDocument = ReflectionDynamicWrapperExtension.AsDynamicWrapper(visioObject).ActiveDocument;

        dynamic fullName = ReflectionDynamicWrapperExtension.AsDynamicWrapper(activeDocument).FullName;

        if (string.IsNullOrEmpty(fullName))
          return null;

        documentInfo = new DocumentInfo();

        // For C:\plans\floor.vsdx, FullFileName becomes floor and FilePath keeps the whole path.
        documentInfo.FullFileName = Path.GetFileNameWithoutExtension(fullName);

        documentInfo.FilePath = fullName;

        documentInfo.DocumentType = "Drawing";

        return documentInfo;
      }
      finally
      {
        // This runs even when a property read throws, releasing the Visio wrapper obtained above.
        if (visioObject != null)
        {
          Marshal.FinalReleaseComObject(visioObject);
        }
      }
    }
  }
}
