// Stand-in for the Store core library's background install, content cache, update check and live
// tiles, which talk to the Store's services: each logs what it did.
using System.Threading.Tasks;
using WinStore.Instrumentation;

namespace WinStore.DataModel.UpdateModel
{
    public static class BackgroundInstallController
    {
        public static Task RunBackgroundInstallV2Async()
        {
            Log.LogInformation("Background install ran");
            return Task.CompletedTask;
        }
    }
}

namespace WinStore.ContentCache
{
    public static class ContentCacheController
    {
        public static Task RunContentCacheTaskAsync()
        {
            Log.LogInformation("Content cache ran");
            return Task.CompletedTask;
        }
    }
}

namespace WinStore.DataModel.LibraryModel
{
    public static class LibraryController
    {
        public static Task RunBackgroundCheckForUpdatesAsync()
        {
            Log.LogInformation("Checked for updates");
            return Task.CompletedTask;
        }
    }
}

namespace WinStore.LiveTileModel
{
    public static class TileHelper
    {
        public static Task UpdateLiveTilesAsync()
        {
            Log.LogInformation("Updated the live tiles");
            return Task.CompletedTask;
        }
    }
}
