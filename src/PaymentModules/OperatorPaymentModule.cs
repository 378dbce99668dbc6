/*
 * Hands payment to an operator. MakePaymentAsync clears any stored PaymentState, shows
 * OperatorPaymentViewModel with the order, and waits for that screen to finish before returning.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Modules.Payments;

namespace Renrador.Mobile.Core.PaymentModules
{
    public class OperatorPaymentModule : BasePaymentModule
    {
        private readonly IMvxNavigationService _mvxNavigationService;
        private readonly IAppSettings _appSettings;

        public OperatorPaymentModule(ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IMvxTrace mvxTrace,
            IMvxNavigationService mvxNavigationService,
            IOrdersSwaggerClient orderSwaggerClient,
            IAppSettings appSettings,
            IOrderManager orderManager)
            : base(
                localizeService,
                userDialogs,
                mvxTrace,
                orderSwaggerClient,
                appSettings,
                orderManager)
        {
            _mvxNavigationService = mvxNavigationService;
            _appSettings = appSettings;
        }

        public override async Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult)
        {
            // Cleared first, so no pending payment from another method survives the switch to the
            // operator.
            _appSettings.PaymentState = null;

            await _mvxNavigationService.Navigate<OperatorPaymentViewModel, OrderResultViewModel, OrderResultViewModel>(orderResult);

            // Success is returned whatever the operator screen returns, including null.
            return new PaymentResult
            {
                Status = PaymentStatus.Success
            };
        }
    }
}
