// Stand-in for the Plugin.Media package: the photo options and the photo file.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Full }

    public enum CameraDevice { Rear, Front }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public CameraDevice DefaultCamera { get; set; }
        public bool RotateImage { get; set; } = true;
    }

    // A photo on the device: its file path and a way to read it.
    public class MediaFile : IDisposable
    {
        Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => (_streamGetter ?? throw new ObjectDisposedException(nameof(MediaFile)))();

        // The device stand-in hands over photos already upright, so this is the same stream.
        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();

        public void Dispose() => _streamGetter = null;
    }
}
