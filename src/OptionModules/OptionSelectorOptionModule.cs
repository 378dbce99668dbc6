/*
 * Lets the user pick one of a fixed set of choices listed in the option's JSON parameters. The
 * choices appear in an action sheet titled with the option description. The chosen text is
 * returned, or null on cancel.
 */
using Acr.UserDialogs;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    public class OptionSelectorOptionModule : IOptionModule
    {
        public const string ModuleName = "OptionSelector";

        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IMvxJsonConverter _mvxJsonConverter;

        public OptionSelectorOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService,
            IMvxJsonConverter mvxJsonConverter)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            _mvxJsonConverter = mvxJsonConverter;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            var p = _mvxJsonConverter.DeserializeObject<OptionSelectorParam>(option.ImplementationTypeParams);

            var cancelStr = _localizeService.Translate("Cancel");
            // The two nulls set no destructive button and no other extra button, and the options
            // array supplies the buttons.
            var result = await _userDialogs.ActionSheetAsync(option.Description, cancelStr, null, null, p.Options);
            // Cancel is detected by comparing text, so a listed option whose text equals the
            // translated Cancel label would also return null.
            if (result == cancelStr)
            {
                return null;
            }
            return result;
        }
    }

    public class OptionSelectorParam
    {
        public string[] Options { get; set; }
    }

}
