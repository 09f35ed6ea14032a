// Stand-in for Xam.Plugin.Media (the real package is not served here): a camera that "takes" the image file named by WATERBILLING_CAMERA_IMAGE (default camera.jpg beside this assembly).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Custom }
    public enum CameraDevice { Rear }

    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public int CustomPhotoSize { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool SaveMetaData { get; set; } = true;
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        sealed class Camera : IMedia
        {
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;
            /// <summary>
            /// Options are ignored and the result is an existing file named by the environment,
            /// never a new capture; the real plugin applies its size, compression and name options
            /// and gives null when the user cancels.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var file = Environment.GetEnvironmentVariable("WATERBILLING_CAMERA_IMAGE");
                if (string.IsNullOrEmpty(file))
                    file = Path.Combine(Path.GetDirectoryName(typeof(CrossMedia).Assembly.Location), "camera.jpg");
                return Task.FromResult(new MediaFile(Path.GetFullPath(file)));
            }
        }
    }
}
