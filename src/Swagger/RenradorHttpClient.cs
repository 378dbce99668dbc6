using System.Net.Http;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// The HttpClient the REST clients are given; registered transient by the IoC.
    /// </summary>
    public class RenradorHttpClient : HttpClient
    {
        public RenradorHttpClient()
        {
        }
    }
}
