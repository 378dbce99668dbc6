/*
 * Shows the option description as an alert and returns true once the user dismisses it. It never
 * returns null or false, so the option is always accepted.
 */
using Acr.UserDialogs;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    /// <summary>
    /// Дополнительные поля.
    /// </summary>
    public class WithFieldsOptionModule : IOptionModule
    {
        public const string ModuleName = "WithFields";

        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;

        public WithFieldsOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            // The await holds back the result until the alert is closed.
            await _userDialogs.AlertAsync(option.Description);
            return true;
        }
    }
}
