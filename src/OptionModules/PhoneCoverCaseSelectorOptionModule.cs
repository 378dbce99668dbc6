/*
 * Asks the user for their phone model as free text, filling the placeholder with this device's
 * manufacturer and model as a hint. The entered text is returned, or null when the prompt is
 * cancelled or left empty.
 */
using Acr.UserDialogs;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    public class PhoneCoverCaseSelectorOptionModule : IOptionModule
    {
        public const string ModuleName = "PhoneCoverCaseSelector";

        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IDeviceInfo _deviceInfo;

        public PhoneCoverCaseSelectorOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService,
            IDeviceInfo deviceInfo)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            _deviceInfo = deviceInfo;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            var result = await _userDialogs.PromptAsync(option.Description,
                inputType: InputType.Default,
                placeholder: _deviceInfo.Manufacturer + " " + _deviceInfo.Model);

            if (!result.Ok || string.IsNullOrEmpty(result.Value))
            {
                return null;
            }
            return result.Value;
        }
    }

}
