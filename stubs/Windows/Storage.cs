// Stand-in for the Windows Runtime's Windows.Storage.ApplicationData: the app's local settings,
// kept in memory for the life of the process.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Windows.Storage
{
    public enum ApplicationDataCreateDisposition
    {
        Always,
    }

    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    public sealed class ApplicationDataContainer
    {
        readonly ConcurrentDictionary<string, ApplicationDataContainer> _containers = new ConcurrentDictionary<string, ApplicationDataContainer>();

        public IDictionary<string, object> Values { get; } = new ConcurrentDictionary<string, object>();

        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            // The disposition is ignored; Windows' enum also has Existing, which this stub lacks.
            return _containers.GetOrAdd(name, _ => new ApplicationDataContainer());
        }
    }
}
