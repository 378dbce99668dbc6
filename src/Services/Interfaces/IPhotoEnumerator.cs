/*
 * Returns picked photos or a page of them chosen by skip and take, with an optional refresh, and
 * turns a file info into a string and back.
 */
using Renrador.Mobile.Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IPhotoEnumerator
    {
        Task<List<IFileInfo>> GetPickedFiles();

		Task<List<IFileInfo>> GetAllAsync(bool refresh, int skip, int take);

        string SerializeFileInfo(IFileInfo fileInfo);

        IFileInfo DeserializeFileInfo(string serialized);
	}
}
