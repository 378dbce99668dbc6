/*
 * Holds two counters: the total number of files and how many were uploaded.
 */
namespace Renrador.Mobile.Core.Model
{
    public class FilesUploadedCount
    {
        public int TotalFilesCount { get; set; }
        public int UploadedFilesCount { get; set; }
    }
}
