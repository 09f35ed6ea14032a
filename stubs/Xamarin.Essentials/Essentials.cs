// Stand-in for Xamarin.Essentials (the real package is not served here): network state, clipboard, version tracking, launcher, file picker, GPS.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Any interface that is up, or any loopback interface, counts as Internet here, and the
        /// enum has only two values; the real API can also report Unknown, Local or
        /// ConstrainedInternet.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("WATERBILLING_OFFLINE") == "1" ? NetworkAccess.None
            : NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                || n.NetworkInterfaceType == NetworkInterfaceType.Loopback) ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public static class Clipboard
    {
        static string text;
        public static bool HasText => !string.IsNullOrEmpty(text);
        public static Task SetTextAsync(string value) { text = value; return Task.CompletedTask; }
        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }

    public static class VersionTracking
    {
        static Assembly app;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Track() => app = Assembly.GetCallingAssembly();
        public static string CurrentVersion => (app ?? Assembly.GetEntryAssembly())?.GetName().Version?.ToString(2);
    }

    public static class Launcher
    {
        public static event Action<string> Opened;
        /// <summary>
        /// Nothing is opened here: the URI only goes to Opened, where the real launcher hands it to
        /// another app.
        /// </summary>
        public static Task OpenAsync(string uri) { Opened?.Invoke(uri); return Task.CompletedTask; }
        public static Task OpenAsync(Uri uri) => OpenAsync(uri.OriginalString);
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class PickOptions { public static PickOptions Default => new PickOptions(); }
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options)
        {
            var file = Environment.GetEnvironmentVariable("WATERBILLING_PICK_FILE");
            return Task.FromResult(string.IsNullOrEmpty(file) ? null : new FileResult(Path.GetFullPath(file)));
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
    }
    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync()
        {
            // A fixed default position replaces the device fix the real API would read.
            var p = (Environment.GetEnvironmentVariable("WATERBILLING_GPS") ?? "31.1048,77.1734,10").Split(',')
                .Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            return Task.FromResult(new Location { Latitude = p[0], Longitude = p[1], Accuracy = p.Length > 2 ? p[2] : null });
        }
    }
}
