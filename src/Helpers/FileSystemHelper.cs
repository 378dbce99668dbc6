/*
 * Saves, reads, checks and deletes files in the app's local storage through PCLStorage. Writes
 * replace any existing file and let errors propagate. The two readers and the delete catch every
 * exception, trace it through the shared IMvxTrace and return null or nothing. That tracer is
 * resolved from the MvvmCross container when the class is first used, so IMvxTrace must be
 * registered before any call.
 */
using System;
using System.Threading.Tasks;
using PCLStorage;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace Renrador.Mobile.Core.Helpers
{
    public static class FileSystemHelper
    {
        private static IMvxTrace _mvxTrace = Mvx.Resolve<IMvxTrace>();

        public static async Task SaveToFileSystemAsync(string filename, byte[] fileBytes)
        {
            // ReplaceExisting overwrites a file of the same name instead of failing, so the file
            // ends up holding only these bytes.
            var file =
                await FileSystem.Current.LocalStorage.CreateFileAsync(filename,
                    CreationCollisionOption.ReplaceExisting);
            using (var stream = await file.OpenAsync(FileAccess.ReadAndWrite))
            {
                await stream.WriteAsync(fileBytes, 0, fileBytes.Length);
            }
        }

        public static async Task<byte[]> ReadFromFileSystemAsync(string filename)
        {
            try
            {
                var file = await FileSystem.Current.LocalStorage.GetFileAsync(filename);
                using (var stream = await file.OpenAsync(FileAccess.Read))
                {
                    return stream.ToByteArray();
                }
            }
            catch (Exception e)
            {
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(ReadFromFileSystemAsync), e.Message, e);
                // A missing file also lands here, so null means the file is either absent or
                // unreadable.
                return null;
            }
        }

        public static async Task SaveAllTextAsync(string filename, string str)
        {
            var file =
                await FileSystem.Current.LocalStorage.CreateFileAsync(filename,
                    CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(str);
        }

        public static async Task<string> ReadAllTextAsync(string filename)
        {
            try
            {
                var file = await FileSystem.Current.LocalStorage.GetFileAsync(filename);
                return await file.ReadAllTextAsync();
            }
            catch (Exception e)
            {
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(ReadAllTextAsync), e.Message, e);
                return null;
            }
        }

        public static async Task<bool> IsFileExistsAsync(string filename)
        {
            return await FileSystem.Current.LocalStorage.CheckExistsAsync(filename) ==
                   ExistenceCheckResult.FileExists;
        }

        /// <summary>
        /// Being async void, the call returns before the deletion finishes and cannot be awaited;
        /// failures are only traced.
        /// </summary>
        public static async void DeleteFromFileSystem(string filename)
        {
            try
            {
                // Checking first turns a missing file into a silent no-op instead of a traced
                // error.
                if (await FileSystem.Current.LocalStorage.CheckExistsAsync(filename) ==
                    ExistenceCheckResult.FileExists)
                {
                    var file = await FileSystem.Current.LocalStorage.GetFileAsync(filename);
                    await file.DeleteAsync();
                }
            }
            catch (Exception e)
            {
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(DeleteFromFileSystem), e.Message, e);
            }
        }
    }
}
