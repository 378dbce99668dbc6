/*
 * Gives async access to server data: delivery countries, products, delivery and payment types,
 * categories, the cached user and version info. It also offers init, user update, ping and country
 * switching.
 */
using Renrador.Mobile.Core.Swagger;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IServerDataHolder
    {
        Task<CountryViewModel> GetDeliveryCountryAsync();
        Task<List<CountryViewModel>> GetDeliveryCountriesAsync();
        Task<List<ProductViewModel>> GetProductsAsync();
        Task<List<DeliveryTypeViewModel>> GetDeliveryTypesAsync();
        Task<List<PaymentTypeViewModel>> GetPaymentTypesAsync();
        Task<List<CategoryViewModel>> GetCategoriesAsync();
        Task<UpdateUserViewModel> GetCachedUserAsync();
        Task CreateUpdateUserAsync(UpdateUserViewModel user);
        Task InitAsync();
        void PingServer();
        /// <summary>
        /// This call is synchronous, unlike the fetches above, and takes a CountryViewModel like
        /// those the delivery country getters return.
        /// </summary>
        void SwitchCountry(CountryViewModel country);

		Task<VersionInfoViewModel> GetVersionInfoAsync();
    }
}
