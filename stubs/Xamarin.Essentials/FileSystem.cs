// Stand-in for Xamarin.Essentials.FileSystem: the cache folder is a sub folder of the device folder.
using System.IO;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Phone.Folder, "cache")).FullName;
    }
}
