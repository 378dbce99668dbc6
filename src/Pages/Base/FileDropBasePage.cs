/*
 * Adds a virtual hook for dropped files that does nothing unless a derived page overrides it.
 */
using Renrador.Mobile.Core.Model;
using System.Collections.Generic;

namespace Renrador.Mobile.Core.Pages.Base
{
    public abstract class FileDropBasePage : BackButtonBasePage
    {
        public virtual void OnFilesDrop(List<IFileInfo> files) { }
    }
}
