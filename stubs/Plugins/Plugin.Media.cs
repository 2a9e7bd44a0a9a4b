// Stand-in for Plugin.Media (the device's camera and gallery). The "camera" and the "gallery" are a
// folder that a setting names: CrossMedia.MediaFolder, by default the environment variable
// SALESACADEMY_MEDIA_DIR. Taking or picking a photo (or video) copies the first image (or video)
// file of that folder, by name, into the app's data folder and hands it back; with no folder or no
// such file the user is taken to have cancelled (null). Photos are not resized or re-compressed.
// The enums (PhotoSize, VideoQuality, CameraDevice) are the project's own.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public bool SaveMetaData { get; set; } = true;
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; } = VideoQuality.High;
        public TimeSpan DesiredLength { get; set; } = TimeSpan.FromMinutes(10);
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public bool SaveMetaData { get; set; } = true;
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);

        public void Dispose() { }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickVideoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
        Task<MediaFile> PickVideoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static string MediaFolder { get; set; } = Environment.GetEnvironmentVariable("SALESACADEMY_MEDIA_DIR");

        public static IMedia Current { get; } = new FolderMedia();
    }

    class FolderMedia : IMedia
    {
        static readonly string[] Photos = { ".jpg", ".jpeg", ".png" };
        static readonly string[] Videos = { ".mp4", ".mov", ".3gp", ".m4v" };

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        public bool IsTakeVideoSupported => true;
        public bool IsPickVideoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
            Task.FromResult(Copy(Photos, options.Directory, options.Name));

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) =>
            Task.FromResult(Copy(Photos, null, null));

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) =>
            Task.FromResult(Copy(Videos, options.Directory, options.Name));

        public Task<MediaFile> PickVideoAsync() =>
            Task.FromResult(Copy(Videos, null, null));

        // Copies the first file with one of the extensions from the media folder into the data
        // folder (under directory, as name when given); null when there is none.
        static MediaFile Copy(string[] extensions, string directory, string name)
        {
            var folder = CrossMedia.MediaFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            var source = Directory.GetFiles(folder)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            if (source == null)
                return null;
            var target = Path.Combine(Plugin.Settings.CrossSettings.DataFolder, "Media", directory ?? "");
            Directory.CreateDirectory(target);
            target = Path.Combine(target, name ?? Path.GetFileName(source));
            File.Copy(source, target, true);
            return new MediaFile(target);
        }
    }
}
