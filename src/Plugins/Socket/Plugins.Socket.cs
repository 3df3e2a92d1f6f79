/*
 * Reports the page shown in a browser as the active document by running a local WebSocket server
 * that browser-side code sends JSON messages to. PluginRegistrator registers a document retriever
 * and a status provider, and building the retriever creates DocumentSocketServer, which sets up
 * two shared static caches and starts listening. DocumentExtension deserializes each incoming
 * message and stores it by process id, or by lowercased process name when no id is sent. When the
 * tracker asks about a process, the latest cached message for it becomes a DocumentInfo or a
 * private flag.
 */
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Plugins;
using WebSocketSharp.Server;
using WebSocketSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using Newtonsoft.Json;

namespace Plugins.Socket
{
    [Plugin]
    public class PluginRegistrator
    {
        //Creating of PluginRegistrator class.
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
            //Register the socket-based Document retriever and Application status provider
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new SocketDocumentRetreiver());
            // Registered after the retriever, whose construction creates the server and the static
            // caches this provider reads.
            serviceRegistry.RegisterInstance<IApplicationStatusProvider>(new SocketStatusProvider());
        }
    }

    public class SocketDocumentRetreiver : IDocumentRetreiver
    {
        /// <summary>
        /// Holding the instance ties the server and its restart timer to the retriever, while
        /// lookups go through static members.
        /// </summary>
        private DocumentSocketServer server;
        public SocketDocumentRetreiver()
        {
            this.server = new DocumentSocketServer();
        }
        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            // Works only because the constructor above has already assigned the shared caches.
            return DocumentSocketServer.GetDocument(application.ProcessName, application.ProcessId);

        }
    }

    public class SocketStatusProvider : IApplicationStatusProvider
    {
        public ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle)
        {
            // A message marked private switches the window to document-based tracking; no message
            // or a null flag gives Standard, so the result is never null.
            return DocumentSocketServer.IsPrivate(process.Name, process.Id)
                   ? ApplicationStatus.UseDocument
                   : ApplicationStatus.Standard;
        }
    }

    /// <summary>
    /// Shape of the JSON sent by the browser side; ProcessId decides which cache a message lands
    /// in.
    /// </summary>
    public class BrowserMessage
    {
        public string ProcessName { get; set; }
        public int? ProcessId { get; set; }
        public string Title { get; set; }
        public bool? IsPrivate { get; set; }
        public string Url { get; set; }
        public string DocumentType { get; set; }
        public string Document { get; set; }
        public string DocumentName { get; set; }
        public string DocumentGroup { get; set; }
    }

    public class DocumentSocketServer
    {
        // Map process names to browser names.
        public static Dictionary<string, string> _mapProcessNames = new Dictionary<string, string>
        {
            {"chrome", "browser"}, {"chromium", "browser"}, {"waterfox", "browser"},
        };

        /// <summary>
        /// Written by the socket handler and read by tracker lookups; both are assigned only in the
        /// constructor, so an instance must exist before any static lookup runs.
        /// </summary>
        public static LruCache<int?, BrowserMessage> DocumentCacheById { get; private set; }
        public static LruCache<string, BrowserMessage> DocumentCacheByProcessName { get; private set; }
        /// <summary>
        /// Base port; RestartSocketServer tries this one first and then the following ones.
        /// </summary>
        private int PORT = ResourceLoader.GetInt(0);
        private WebSocketServer wssv;

        public DocumentSocketServer()
        {
            int? maxCachedSessions = null;
            // The same size and lifespan settings go to both caches.
            TimeSpan? cacheLifespan = TimeSpan.FromMinutes(ResourceLoader.GetDouble(0));

            DocumentCacheByProcessName = new LruCache<string, BrowserMessage>(maxCachedSessions, cacheLifespan);

            var restartTimer = new System.Timers.Timer();
            restartTimer.AutoReset = true;
            // Interval is in milliseconds; each tick only retries startup, since
            // RestartSocketServer returns at once while a server exists.
            restartTimer.Interval = ResourceLoader.GetDouble(1);
            restartTimer.Elapsed += OnRestartTimerElapsed;
            restartTimer.Start();

            DocumentCacheById = new LruCache<int?, BrowserMessage>(maxCachedSessions, cacheLifespan);

            RestartSocketServer();
        }
        //get the document from the DocumentCache
        public static DocumentInfo GetDocument(string processName, int? processId)
        {
            var doc = GetCachedMessage(processName, processId);
            // No cached message for the process means no document.
            if (doc is not null)
            {
                return HandleBrowserMessage(doc);
            }
            return null;
        }
        //Handle the Browser Message and get the document
        private static DocumentInfo HandleBrowserMessage(BrowserMessage doc)
        {
            // An untyped message is given defaults and run through this method again.
            if (doc.DocumentType == null)
            {
                return HandleUntypedMessage(doc);
            }

            var type = doc.DocumentType;
            var name = doc.DocumentName ?? GetDocumentName(doc.Url, type);
            // A missing name that cannot be derived from the URL yields no document at all.
            if (name == null)
            {
                return null;
            }

            var group = doc.DocumentGroup ?? GetDocumentGroup(name, type);

            return new DocumentInfo()
            {
                Group = group,
                Name = name,
                DocumentType = type,
                Uri = doc.Document
            };
        }

        // Fills in the defaults for a message without a document type
        private static DocumentInfo HandleUntypedMessage(BrowserMessage doc)
        {
            // This writes into the cached message itself, so later lookups take the typed path
            // directly; the recursion stops after one step because the type is now set.
            doc.DocumentName = doc.Title;
            doc.DocumentType = ResourceStrings.GetResourceString(5715);
            return HandleBrowserMessage(doc);
        }

        // Gets the document name from the url
        private static string GetDocumentName(string url, string documentType)
        {
            if (documentType == ResourceStrings.GetResourceString(5710))
            {
                // For this type the URL is returned as is, even when null or not a valid URL.
                return url;
            }
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return uri.ToString();
            }
            return null;
        }

        // Gets the document group from the document name
        private static string GetDocumentGroup(string name, string documentType)
        {
            if (documentType == ResourceStrings.GetResourceString(5693))
            {
                if (Uri.TryCreate(name, UriKind.Absolute, out var uri))
                {
                    return uri.Host;
                }
                return null;
            }
            if (documentType == ResourceStrings.GetResourceString(5672))
            {
                // Groups a path by its folder, for example "C:\docs\a.txt" under "C:\docs".
                return System.IO.Path.GetDirectoryName(name);
            }
            return name;
        }

        //Checks if the website is private or not
        public static bool IsPrivate(string processName, int? processId)
        {
            var doc = GetCachedMessage(processName, processId);
            if (doc is not null)
            {
                // A message that does not say whether it is private counts as not private.
                return doc.IsPrivate ?? false;
            }
            else
            {
                return false;
            }
        }
        // Fetch the message from the cache by process id, or else by process name
        private static BrowserMessage? GetCachedMessage(string processName, int? processId)
        {
            // A message sent with a process id takes priority over one keyed by name.
            var doc = DocumentCacheById.GetValueOrDefault(processId);
            if (doc is null)
            {
                // Mapped names share one key, so "Chrome" and "chromium" both look up "browser";
                // the browser side must send that name for such processes to match.
                string? cacheKey = _mapProcessNames.GetValueOrDefault(processName.ToLower())?.ToLowerInvariant();
                if (cacheKey is null) { cacheKey = processName.ToLower(); }
                // This may yield no message, which both callers handle as the absent case.
                doc = DocumentCacheByProcessName[cacheKey];
            }
            return doc;
        }

        // Fires when the restart timer elapses.
        private void OnRestartTimerElapsed(object sender, ElapsedEventArgs e)
        {
            RestartSocketServer();

        }
        // Starts the server when it is not running, trying the following ports on failure.
        private void RestartSocketServer()
        {
            // A running server is left alone, so repeated timer ticks are harmless.
            if (wssv != null)
            {
                return;
            }
            // Tries ports PORT up to PORT plus the count minus one and keeps the first that
            // starts.
            for (int port_increment = 0; port_increment < ResourceLoader.GetInt(4); port_increment++)
            {
                try
                {
                    wssv = new WebSocketServer("ws://127.0.0.1:" + (PORT + port_increment));
                    wssv.Log.Level = LogLevel.Debug;
                    wssv.Log.Output = (data, msg) => Debug.WriteLine(data);

                    wssv.AddWebSocketService<DocumentExtension>("/");
                    wssv.Start();
                    Debug.WriteLine(ResourceStrings.GetResourceString(5640) + (PORT + port_increment));
                    return;
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                    // Cleared so the next port is tried, and if all fail, the next timer tick
                    // retries from the base port.
                    wssv = null;
                }
            }
        }

    }

    public class DocumentExtension : WebSocketBehavior
    {
        public DocumentExtension()
        {
            // Extensions the client requests in the handshake are not negotiated.
            IgnoreExtensions = true;
        }
        protected override void OnMessage(MessageEventArgs e)
        {
            // Each message replaces any earlier one under the same key, so the cache holds only
            // the latest page per process.
            var doc = JsonConvert.DeserializeObject<BrowserMessage>(e.Data);

            if (!doc.ProcessId.HasValue)
            {
                // No PID.  Key off the ProcessName
                DocumentSocketServer.DocumentCacheByProcessName[doc.ProcessName.ToLower()] = doc;
                return;
            }

            DocumentSocketServer.DocumentCacheById[doc.ProcessId.Value] = doc;
        }
        /// <summary>
        /// Connections keep no state of their own; everything lives in the static caches.
        /// </summary>
        protected override void OnOpen()
        {
        }
        protected override void OnClose(CloseEventArgs e)
        {

        }
        protected override void OnError(WebSocketSharp.ErrorEventArgs e)
        {

        }
    }

}
