/*
 * Offers a promo where sharing earns a discount. It makes a short random code, puts it into a
 * translated promo text, and asks the user to confirm using the option description. On
 * confirmation it opens the system share sheet with the text and a download link that carries the
 * code, then returns the code. Declining returns null.
 */
using Acr.UserDialogs;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.OptionModules
{
    public class DiscountShareOptionModule : IOptionModule
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IShare _share;
        private readonly ILocalizeService _localizeService;

        public DiscountShareOptionModule(IUserDialogs userDialogs,
            IShare share,
            ILocalizeService localizeService)
        {
            _userDialogs = userDialogs;
            _share = share;
            _localizeService = localizeService;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            // The "n" format gives 32 hex digits without hyphens. The first five are kept and
            // upper-cased, so "3fa9c..." becomes "3FA9C".
            var randomStr = String.Join("", Guid.NewGuid().ToString("n").Take(5).Select(o => o)).ToUpper();

            var promoText = String.Format(_localizeService.Translate("DiscountShareOptionModule_Text"), randomStr);

            if (await _userDialogs.ConfirmAsync(String.Format(option.Description, promoText)))
            {
                await _share.ShareRequestAsync(new ShareTextRequest { Title = "Renrador Promo", Text = promoText, Uri = "http://renrador.example/download?sp=" + randomStr });
                return randomStr;
            }
            else
            {
                return null;
            }

        }
    }
}
