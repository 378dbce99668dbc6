/*
 * Version client that adds a get which skips the cache.
 */
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Repositories
{
    public interface IVersionCachedRepository : IVersionSwaggerClient
    {
        Task<VersionInfoViewModel> NotCachedGetAsync();
    }
}
