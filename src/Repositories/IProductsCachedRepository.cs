using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    /// <summary>
    /// The products client with a web cache in front of it.
    /// </summary>
    public interface IProductsCachedRepository : IProductsSwaggerClient
    {
    }
}
