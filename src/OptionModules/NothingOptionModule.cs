/*
 * Handles an option module the app does not recognise. It records an analytics event, shows a
 * translated not-supported alert, and returns null once the alert is dismissed, so the option gets
 * no value.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    /// <summary>
    /// Заглушка на случай использования нового модуля в старом приложении.
    /// </summary>
    public class NothingOptionModule : IOptionModule
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;

        public NothingOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            Analytics.TrackEvent("NothingOptionModule: Old version doesn't not support new option module");
            await _userDialogs.AlertAsync(_localizeService.Translate("NothingOptionModule_NotSupportedModuleInThisAppVersion"));
            // Null matches what the prompt-based modules return on cancel.
            return null;
        }
    }
}
