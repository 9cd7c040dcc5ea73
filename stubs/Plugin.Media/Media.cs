// Stand-in for Xam.Plugin.Media (not served here): the camera writes a blank 8x8 JPEG into
// Pictures/<Directory> under the Android app's folder, with a new name for each photo.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool AllowCropping { get; set; }
        public int CompressionQuality { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public const string Pictures = "/sdcard/Android/data/com.companyname.infogeoapp/files/Pictures";
        const string BlankJpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAAIAAgBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAAB//EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AQH//2Q==";
        public static CrossMedia Current { get; } = new CrossMedia();
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => false;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// Writes a fixed blank image without opening the camera, so it never returns null, which
        /// the real plugin returns when the user cancels; PhotoSize, CompressionQuality and
        /// AllowCropping are ignored.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var folder = Path.Combine(Pictures, options.Directory);
            Directory.CreateDirectory(folder);
            var name = Path.GetFileNameWithoutExtension(options.Name);
            var path = Path.Combine(folder, options.Name);
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(folder, name + "_" + i + ".jpg");
            File.WriteAllBytes(path, Convert.FromBase64String(BlankJpeg));
            return Task.FromResult(new MediaFile(path));
        }
    }
}
