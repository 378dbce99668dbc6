// Stand-in for PCLStorage (not served here): the folder and file types the app core uses.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// A folder of files.
    /// </summary>
    public interface IFolder
    {
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

        Task<IFile> GetFileAsync(string name);

        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    /// <summary>
    /// A file in a folder.
    /// </summary>
    public interface IFile
    {
        Task<Stream> OpenAsync(FileAccess fileAccess);

        Task DeleteAsync();
    }

    /// <summary>
    /// What to do when a file to be created already exists.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting
    }

    /// <summary>
    /// What a name in a folder refers to.
    /// </summary>
    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    /// <summary>
    /// How a file is opened.
    /// </summary>
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    /// <summary>
    /// Whole-file text reads and writes (UTF-8).
    /// </summary>
    public static class FileExtensions
    {
        public static async Task WriteAllTextAsync(this IFile file, string contents)
        {
            using (var stream = await file.OpenAsync(FileAccess.ReadAndWrite))
            {
                stream.SetLength(0);
                using (var writer = new StreamWriter(stream))
                {
                    await writer.WriteAsync(contents);
                }
            }
        }

        public static async Task<string> ReadAllTextAsync(this IFile file)
        {
            using (var stream = await file.OpenAsync(FileAccess.Read))
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
