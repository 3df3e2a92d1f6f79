/*
 * Three plugins are each asked about notepad, which must give null, and about their own
 * application, where AutoCAD and Inventor are expected to throw and Visio to return null. Register
 * and Application build the retriever and the input that every test shares.
 */
using System;
using System.Linq;
using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Xunit;

namespace Plugins.Tests
{
    // Each plugin is created through its registrator and asked through the retriever it registers,
    // as the tracker does. There is no COM here, so an application that passes the process check
    // can't be reached.
    public class RetrieverTests
    {
        /// <summary>
        /// Single throws when the registrator registers no retriever or more than one, so each test
        /// also checks that exactly one is registered.
        /// </summary>
        private static IDocumentRetreiver Register(Action<IServiceRegistry> createPlugin)
        {
            var registry = new ServiceRegistry();
            createPlugin(registry);
            return registry.Instances.OfType<IDocumentRetreiver>().Single();
        }

        /// <summary>
        /// Only the name and the path vary between cases; the title is empty and ProcessId stays 0,
        /// so a retriever can tell the cases apart only by process name or path.
        /// </summary>
        private static ApplicationInfo Application(string name, string path) => new ApplicationInfo
        {
            ProcessName = name,
            ProcessPath = path,
            WindowTitle = "",
            Process = new ActiveProcess { Name = name }
        };

        [Fact]
        public void AutoCadAsksOnlyAcad()
        {
            var retriever = Register(registry => new AutoCAD.PluginRegistrator(registry));
            Assert.Null(retriever.GetDocument(Application("notepad", @"C:\Windows\notepad.exe")));
            // ThrowsAny passes on any exception type, so the test holds whatever exception the
            // unreachable application raises.
            Assert.ThrowsAny<Exception>(() => retriever.GetDocument(Application("acad", @"C:\Program Files\AutoCAD\ACAD.EXE")));
        }

        [Fact]
        public void InventorAsksOnlyInventor()
        {
            var retriever = Register(registry => new AutoDeskInventor.PluginRegistrator(registry));
            Assert.Null(retriever.GetDocument(Application("notepad", @"C:\Windows\notepad.exe")));
            Assert.ThrowsAny<Exception>(() => retriever.GetDocument(Application("INVENTOR", @"C:\Inventor\Inventor.exe")));
        }

        [Fact]
        public void VisioTurnsAnUnreachableApplicationIntoNoDocument()
        {
            var retriever = Register(registry => new Visio.PluginRegistrator(registry));
            Assert.Null(retriever.GetDocument(Application("notepad", @"C:\Windows\notepad.exe")));
            // The input passes the same kind of process check as in the tests above, but here null
            // is expected instead of an exception.
            Assert.Null(retriever.GetDocument(Application("Visio", @"C:\Office\VISIO.EXE")));
        }
    }
}
