using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    /// <summary>
    /// The deliveries client with a web cache in front of it.
    /// </summary>
    public interface IDeliveriesCachedRepository : IDeliveriesSwaggerClient
    {
    }
}
