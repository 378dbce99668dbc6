/*
 * Runs one product option asynchronously and returns an untyped result.
 */
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    public interface IOptionModule
    {
        Task<object> RunAsync(ProductOptionViewModel option);
    }
}
