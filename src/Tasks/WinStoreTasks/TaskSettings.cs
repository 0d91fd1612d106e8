/*
 * Persists run counters for the discovery tasks in a "TaskSettings" container under the app's
 * local settings. The counters are stored as invariant-culture strings and read back as longs,
 * with 0 when a key is missing or its value cannot be parsed. One lock serializes the lazy
 * creation of the container and the counter writes.
 */
using Windows.Storage;

namespace WinStoreTasks
{
    internal static class TaskSettings2
    {
        const string MODISCOVERY_TASK_COUNT_KEY = "MODiscoveryTaskCount";
        const string OEMDISCOVERY_TASK_COUNT_KEY = "OemDiscoveryTaskCount";

        /// <summary>
        /// Reads return 0 when the key has never been written.
        /// </summary>
        public static long MODiscoveryTaskRunCount
        {
            get
            {
                if (ValueExists(MODISCOVERY_TASK_COUNT_KEY))
                {
                    return GetLongValue(MODISCOVERY_TASK_COUNT_KEY);
                }
                return 0;
            }

            set
            {
                lock (_Lock)
                {
                    SetLongValue(MODISCOVERY_TASK_COUNT_KEY, value);
                }
            }
        }

        public static long OEMDiscoveryTaskRunCount
        {
            get
            {
                if (ValueExists(OEMDISCOVERY_TASK_COUNT_KEY))
                {
                    return GetLongValue(OEMDISCOVERY_TASK_COUNT_KEY);
                }
                return 0;
            }

            set
            {
                lock (_Lock)
                {
                    SetLongValue(OEMDISCOVERY_TASK_COUNT_KEY, value);
                }
            }
        }

        /// <summary>
        /// Created on first use by GetContainer and reused afterwards.
        /// </summary>
        static ApplicationDataContainer _TaskSettingsContainer;
        /// <summary>
        /// Guards the container creation and the counter setters, but not reads or the other public
        /// setters.
        /// </summary>
        static readonly object _Lock = new object();

        static private ApplicationDataContainer GetContainer()
        {
            lock (_Lock)
            {
                if (_TaskSettingsContainer == null)
                {
                    // The Always disposition opens the container if it exists and creates it
                    // otherwise.
                    _TaskSettingsContainer = ApplicationData.Current.LocalSettings.CreateContainer("TaskSettings", ApplicationDataCreateDisposition.Always);
                }
            }
            return _TaskSettingsContainer;
        }

        public static bool ValueExists(string key)
        {
            return GetContainer().Values.ContainsKey(key);
        }

        public static string GetStringValue(string key)
        {
            // A value that is stored under the key but is not a string comes back as null.
            return GetContainer().Values[key] as string;
        }

        public static void SetStringValue(string key, string value)
        {
            GetContainer().Values[key] = value;
        }

        /// <summary>
        /// TryParse leaves result at 0 on failure, so a stored "abc" or a null value reads as 0,
        /// while "42" reads as 42.
        /// </summary>
        public static long GetLongValue(string key)
        {
            var stringValue = GetStringValue(key);
            long result = 0;
            long.TryParse(stringValue, out result);
            return result;
        }

        public static void SetLongValue(string key, long value)
        {
            // Invariant culture keeps the stored digits parseable whatever the current culture,
            // for example 1234 is stored as "1234".
            SetStringValue(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
