/*
 * Event arguments that carry an integer upload progress value to handlers.
 */
using System;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public class FileUploadProgress : EventArgs
    {
        public int Progress { get; set; }
    }
}
