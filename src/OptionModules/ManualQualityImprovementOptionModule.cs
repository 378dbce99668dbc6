/*
 * Asks the user for free text, using the option description as the prompt, and returns what was
 * entered. Cancelling or leaving the field empty returns null instead.
 */
using Acr.UserDialogs;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    /// <summary>
    /// Улучшение качества ручное.
    /// </summary>
    public class ManualQualityImprovementOptionModule : IOptionModule
    {
        public const string ModuleName = "ManualQualityImprovement";
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;

        public ManualQualityImprovementOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            var result = await _userDialogs.PromptAsync(option.Description,
                inputType: InputType.Default,
                placeholder: "");

            // Ok is false when the dialog is cancelled. An empty string is handled the same way,
            // so callers get either null or non-empty text.
            if (!result.Ok || string.IsNullOrEmpty(result.Value))
            {
                return null;
            }
            return result.Value;
        }
    }
}
