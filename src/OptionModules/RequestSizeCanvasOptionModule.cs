using Acr.UserDialogs;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{
    /// <summary>
    /// Выбор размера.
    /// </summary>
    public class RequestSizeCanvasOptionModule : IOptionModule
    {
        public const string ModuleName = "RequestSizeCanvas";

        private const char Separator = 'x';

        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;

        public RequestSizeCanvasOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
        }

        /// <summary>
        /// Asks for the width and then the height as integers. The result has the form "60x80",
        /// which GetWidthMm and GetHeightMm read back.
        /// </summary>
        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            //валидация пока на клиенте
            var result_width = await _userDialogs.PromptAsync(_localizeService.Translate("RequestSizeOptionModule_EnterWidth"), option.Description, inputType: InputType.Number, placeholder: "60");
            var width = 0;
            // A cancel, an empty answer or text that is not an integer at either step ends with
            // null, and the height is then not asked.
            if (!result_width.Ok || string.IsNullOrEmpty(result_width.Value) || !int.TryParse(result_width.Value, out width))
            {
                return null;
            }

            var result_height = await _userDialogs.PromptAsync(_localizeService.Translate("RequestSizeOptionModule_EnterHeight"), option.Description, inputType: InputType.Number, placeholder: "80");
            var height = 0;
            if (!result_height.Ok || string.IsNullOrEmpty(result_height.Value) || !int.TryParse(result_height.Value, out height))
            {
                return null;
            }

            // Separator must match the character split on in GetWidthMm and GetHeightMm.
            return width.ToString() + Separator + height.ToString();
        }

        /// <summary>
        /// Получить ширину в миллиметрах.
        /// </summary>
        public static int GetWidthMm(object value)
        {
            //value передаётся всегда, иначе этот метод вызываться не будет
            return int.Parse(((string)value).Split(Separator)[0]) * 10;
        }

        /// <summary>
        /// Получить высоту в миллиметрах.
        /// </summary>
        public static int GetHeightMm(object value)
        {
            //value передаётся всегда, иначе этот метод вызываться не будет
            return int.Parse(((string)value).Split(Separator)[1]) * 10;
        }
    }
}
