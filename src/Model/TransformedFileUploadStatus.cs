/*
 * Lists the upload states a transformed file can be in.
 */
namespace Renrador.Mobile.Core.Model
{
    public enum TransformedFileUploadStatus
    {
        NotUploaded,
        Uploaded,
        Error
    }
}
