// Stands in for the phone's Windows Runtime storage: Windows.Storage (KnownFolders over the host's folders,
// StorageFolder, StorageFile), FileProperties thumbnails, Streams, the awaitable async operations with AsTask()
// and the System.IO AsStream/AsStreamForRead extensions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult>
    {
        TResult GetResults();
    }

    // Runs the work at once (local files), so awaits of it continue without waiting for the dispatcher.
    sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        internal readonly Task<TResult> Task;

        internal AsyncOperation(Func<TResult> work)
        {
            try { Task = System.Threading.Tasks.Task.FromResult(work()); }
            catch (Exception e) { Task = System.Threading.Tasks.Task.FromException<TResult>(e); }
        }

        public TResult GetResults() => Task.GetAwaiter().GetResult();
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => ((AsyncOperation<TResult>)source).Task;
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.AsTask().GetAwaiter();
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStream(this IRandomAccessStream windowsRuntimeStream) => ((RandomAccessStream)windowsRuntimeStream).Inner;
        public static Stream AsStreamForRead(this IRandomAccessStream windowsRuntimeStream) => windowsRuntimeStream.AsStream();
    }
}

namespace Windows.Storage.Streams
{
    public interface IRandomAccessStream : IDisposable
    {
        ulong Size { get; }
    }

    public class RandomAccessStream : IRandomAccessStream
    {
        internal readonly Stream Inner;
        internal RandomAccessStream(Stream inner) { Inner = inner; }
        public ulong Size => (ulong)Inner.Length;
        public void Dispose() => Inner.Dispose();
    }
}

namespace Windows.Storage.FileProperties
{
    public enum ThumbnailMode { PicturesView, VideosView, MusicView, DocumentsView, ListView, SingleItem }

    // The stand-in draws no pictures: a file's thumbnail is a stream of the file itself.
    public sealed class StorageItemThumbnail : RandomAccessStream
    {
        internal StorageItemThumbnail(Stream inner) : base(inner) { }
    }
}

namespace Windows.Storage
{
    public enum FileAccessMode { Read, ReadWrite }

    public static class KnownFolders
    {
        public static StorageFolder SavedPictures => new StorageFolder(WindowsPhone.Device.SavedPicturesFolder);
        public static StorageFolder PicturesLibrary => new StorageFolder(WindowsPhone.Device.PicturesLibraryFolder);
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path) { Path = path ?? ""; }
        public string Path { get; }

        // A folder the host has not set (or that does not exist) holds nothing.
        public IAsyncOperation<IReadOnlyList<StorageFolder>> GetFoldersAsync() => new AsyncOperation<IReadOnlyList<StorageFolder>>(() =>
            Directory.Exists(Path) ? Directory.GetDirectories(Path).OrderBy(d => d).Select(d => new StorageFolder(d)).ToList() : new List<StorageFolder>());

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync() => new AsyncOperation<IReadOnlyList<StorageFile>>(() =>
            Directory.Exists(Path) ? Directory.GetFiles(Path).OrderBy(f => f).Select(f => new StorageFile(f)).ToList() : new List<StorageFile>());
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
            // The file's last write time stands in for its creation time, unlike the real
            // StorageFile, whose DateCreated is when the file was created.
            DateCreated = new DateTimeOffset(File.GetLastWriteTime(path));
        }

        public string Path { get; }
        public string Name => System.IO.Path.GetFileName(Path);
        public DateTimeOffset DateCreated { get; }

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path) => new AsyncOperation<StorageFile>(() =>
            File.Exists(path) ? new StorageFile(path) : throw new FileNotFoundException("File not found.", path));

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode) => new AsyncOperation<IRandomAccessStream>(() =>
            new RandomAccessStream(new FileStream(Path, FileMode.Open, accessMode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite)));

        /// <summary>
        /// The mode is ignored and the whole file is returned, where the real call gives a small
        /// image sized for the mode.
        /// </summary>
        public IAsyncOperation<StorageItemThumbnail> GetThumbnailAsync(ThumbnailMode mode) => new AsyncOperation<StorageItemThumbnail>(() =>
            new StorageItemThumbnail(new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)));
    }
}
