/*
 * Decides whether a count-based discount option can be applied. It reads a minimum count from the
 * option's JSON parameters and sums the counts of order items whose product includes this option.
 * The result is a boxed bool. When it is false, the user first sees an alert built from the option
 * description.
 */
using Acr.UserDialogs;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System.Linq;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.OptionModules
{

    public class CountDiscountOptionModule : IOptionModule
    {
        public const string ModuleName = "CountDiscount";

        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IOrderManager _orderManager;
        private readonly IMvxJsonConverter _mvxJsonConverter;

        public CountDiscountOptionModule(IUserDialogs userDialogs,
            ILocalizeService localizeService,
            IOrderManager orderManager,
            IMvxJsonConverter mvxJsonConverter)
        {
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            _orderManager = orderManager;
            _mvxJsonConverter = mvxJsonConverter;
        }

        public async Task<object> RunAsync(ProductOptionViewModel option)
        {
            var p = this._mvxJsonConverter.DeserializeObject<CountDiscountParam>(option.ImplementationTypeParams);

            int count = _orderManager
                .GetOrderItems()
                .Where(w => w.Product.Options.Any(a => a.Id == option.Id))
                .Sum(c => c.Count);

            // The +1 counts the item being added. With Min 5, a current total of 3 gives 4, which
            // fails, while a total of 4 gives 5, which passes.
            var isAvailable = count + 1 >= p.Min;
            if (!isAvailable)
            {
                // The description's {0} receives how many more items are needed: Min 5 minus a
                // count of 3 gives 2.
                await _userDialogs.AlertAsync(string.Format(option.Description, p.Min - count));
            }
            return isAvailable;
        }

    }

    public class CountDiscountParam
    {
        public int Min { get; set; }
    }
}
