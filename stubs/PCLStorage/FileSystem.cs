// Stand-in for PCLStorage (not served here): FileSystem.Current.LocalStorage over a real folder on
// disk, LocalStoragePath (the app's data folder), which the host or a test may set.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Gives the app's local storage folder.
    /// </summary>
    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public static string LocalStoragePath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renrador.Mobile");

        public IFolder LocalStorage => new Folder(LocalStoragePath);

        private class Folder : IFolder
        {
            private readonly string _path;

            public Folder(string path)
            {
                _path = path;
            }

            public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
            {
                Directory.CreateDirectory(_path);
                var path = Path.Combine(_path, desiredName);
                File.WriteAllBytes(path, new byte[0]);
                return Task.FromResult<IFile>(new LocalFile(path));
            }

            public Task<IFile> GetFileAsync(string name)
            {
                var path = Path.Combine(_path, name);
                if (!File.Exists(path))
                    throw new FileNotFoundException("File not found: " + path, path);
                return Task.FromResult<IFile>(new LocalFile(path));
            }

            public Task<ExistenceCheckResult> CheckExistsAsync(string name)
            {
                var path = Path.Combine(_path, name);
                var result = File.Exists(path) ? ExistenceCheckResult.FileExists
                    : Directory.Exists(path) ? ExistenceCheckResult.FolderExists
                    : ExistenceCheckResult.NotFound;
                return Task.FromResult(result);
            }
        }

        private class LocalFile : IFile
        {
            private readonly string _path;

            public LocalFile(string path)
            {
                _path = path;
            }

            public Task<Stream> OpenAsync(FileAccess fileAccess)
            {
                Stream stream = fileAccess == FileAccess.Read
                    ? File.OpenRead(_path)
                    : File.Open(_path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                return Task.FromResult(stream);
            }

            public Task DeleteAsync()
            {
                // In this stub a missing file is passed over without error, because File.Delete
                // does not throw for it, unlike PCLStorage, which throws its FileNotFoundException
                // when the file does not exist.
                File.Delete(_path);
                return Task.CompletedTask;
            }
        }
    }
}
