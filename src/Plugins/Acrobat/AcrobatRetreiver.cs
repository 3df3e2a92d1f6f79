/*
 * Reports the document open in a matching process by querying a COM automation server through
 * late-bound calls and turning the path it returns into a DocumentInfo with a Uri. CheckForProcess
 * decides which applications reach GetDocumentInfo. GetDocumentInfo answers from a cache keyed on
 * the window title and queries the server only when the title changes. An ArgumentNullException
 * can switch the retriever off for the rest of its lifetime, while other failures just yield null
 * for that title.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ManicTime.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Acrobat;

[DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.PreferDynamic)]
public class AcrobatRetreiver : DocumentRetreiverBase
{
    /// <summary>
    /// Once set, it stays set for the lifetime of the instance, because nothing in this class
    /// clears it.
    /// </summary>
    private bool isDisabled = false;
    
    // Cache fields to avoid unnecessary COM calls
    private string cachedTitle = null;
    
    /// <summary>
    /// Holds the last query result, including null, so a failed or pathless query is not retried
    /// until the window title changes.
    /// </summary>
    private DocumentInfo cachedResult = null;

    /// <summary>
    /// Both the expected process name and the StringComparison mode come from the lookup tables.
    /// </summary>
    protected override bool CheckForProcess(ApplicationInfo application) => GetProcessName(application).Equals(StringLookup.GetString(18319), (StringComparison)ResourceLookup.GetInt32(0));

    protected override DocumentInfo GetDocumentInfo(ApplicationInfo application)
    {
        // Disabled once Acrobat's automation class is found missing
        if (isDisabled)
            return null;
        
        // cachedTitle starts as null, so a null window title on the first call returns the null
        // cachedResult without querying the server.
        string currentTitle = application.WindowTitle;
        
        // If the title hasn't changed, return cached result
        if (currentTitle == cachedTitle)
            return cachedResult;
        
        cachedResult = GetURLFromAdobe();
        
        // Update cached title
        cachedTitle = currentTitle;
        
        return cachedResult;
    }

    /// <summary>
    /// Walks a chain of member calls, each on the object the previous one returned, ending in a
    /// path value. If an intermediate call returns null, the next Call throws a
    /// NullReferenceException, which the catch turns into a null result.
    /// </summary>
    private DocumentInfo GetURLFromAdobe()
    {
        object AAppObj = null;
        object AVDocObj = null;
        object PDDocObj = null;
        object JSObj = null;
        object pathObj = null;

        try
        {
            AAppObj = Activator.CreateInstance(Type.GetTypeFromProgID(StringLookup.GetString(18311)));

            AVDocObj = Call(AAppObj, StringLookup.GetString(18366), (BindingFlags)ResourceLookup.GetInt32(1), null);

            PDDocObj = Call(AVDocObj, StringLookup.GetString(18341), (BindingFlags)ResourceLookup.GetInt32(1), null);

            JSObj = Call(PDDocObj, StringLookup.GetString(18321), (BindingFlags)ResourceLookup.GetInt32(1), null);

            pathObj = Call(JSObj, StringLookup.GetString(18324), (BindingFlags)ResourceLookup.GetInt32(2), null);

            // No document path available
            if (pathObj == null)
                return null;

            string URL = pathObj.ToString();

            // Turn the reported path into a file path
            if (URL.StartsWith(StringLookup.GetString(18355)))
            {
                // Rebuilds the path from a slice of the original, a fixed string and the remainder
                // after an offset, then swaps one character for another. The offsets and both
                // characters come from the integer table.
                URL = string.Concat(URL.Substring(ResourceLookup.GetInt32(3), ResourceLookup.GetInt32(3)), StringLookup.GetString(18253), URL.Substring(ResourceLookup.GetInt32(4)));
                URL = URL.Replace((char)ResourceLookup.GetInt32(5), (char)ResourceLookup.GetInt32(6));

                // new Uri throws on a malformed path, and that exception reaches the catch without
                // disabling the retriever.
                return new DocumentInfo
                {
                    URL = new Uri(URL),
                    Description = URL,
                    IconName = StringLookup.GetString(18255)
                };
            }
        }
        catch (Exception e)
        {
            // Only a missing automation class disables the retriever; a busy Acrobat or one with no open document is asked again
            isDisabled = e is ArgumentNullException && ResourceLookup.GetInt32(3) != 0;
        }
        finally
        {
            // Release COM objects
            if (JSObj != null) Marshal.ReleaseComObject(JSObj);
            // Released in the reverse order of creation, innermost object first.
            if (PDDocObj != null) Marshal.ReleaseComObject(PDDocObj);
            if (AVDocObj != null) Marshal.ReleaseComObject(AVDocObj);
            if (AAppObj != null) Marshal.ReleaseComObject(AAppObj);
        }

        // Reached when the path lacks the expected prefix or when any step threw.
        return null;
    }

    /// <summary>
    /// Performs a late-bound member access by name through reflection with the default binder. The
    /// BindingFlags choose the kind of access, and a null parameters array means no arguments.
    /// </summary>
    private static object Call(object @object, string method, BindingFlags access, params object[] parameters)
    {
        return @object.GetType().InvokeMember(method, access, null, @object, parameters);
    }
}
