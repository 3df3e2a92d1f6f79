/*
 * Registers a single InventorRetriever as the IDocumentRetreiver service when this class is
 * constructed with the host's service registry.
 */
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Shared.Plugins;

namespace Plugins.AutoDeskInventor
{
    /// <summary>
    /// Registration happens in the constructor, so each construction registers one new retriever.
    /// </summary>
    [Plugin]
    public class PluginRegistrator
    {
        /// <summary>
        /// Plugin entry point.
        /// </summary>
        /// <param name="serviceRegistry">Service registry.</param>
        public PluginRegistrator(IServiceRegistry serviceRegistry)
            => serviceRegistry.RegisterInstance<IDocumentRetreiver>(new InventorRetriever());
        

    }
}
