using System;

namespace Renrador.Mobile.Core.CustomControls
{
    /// <summary>
    /// The address a web view has moved to.
    /// </summary>
    public class UrlChangedEventArgs : EventArgs
    {
        public string Url { get; set; }
    }
}
