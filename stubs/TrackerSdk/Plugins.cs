// Stand-in for the tracker's plugin SDK: only the members that the plugins and the start call.
using System;
using System.Collections.Generic;

namespace Finkit.ManicTime.Shared.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
    }

    public interface IServiceRegistry
    {
        void RegisterInstance<T>(T instance);
    }

    /// <summary>
    /// Keeps every registered instance, so the host side can ask the plugins' services.
    /// </summary>
    public class ServiceRegistry : IServiceRegistry
    {
        public List<object> Instances { get; } = new List<object>();

        public void RegisterInstance<T>(T instance) => Instances.Add(instance);
    }
}
