/*
 * Picks the payment module class whose class name equals the payment type's ImplementationType,
 * builds it through the MvvmCross IoC container so that its constructor dependencies are supplied,
 * and gives it the selected payment and delivery types.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Platform;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renrador.Mobile.Core.Services
{
	public class PaymentManager : IPaymentManager
	{
		private readonly IMvxNavigationService _navigationService;
		private readonly List<Type> _paymentModules;

		public PaymentManager(IMvxNavigationService navigationService)
		{
			_navigationService = navigationService;

			_paymentModules = new List<Type>
			{
				typeof(OperatorPaymentModule),
				typeof(ManualBankCardTransferPaymentModule),
				typeof(LiqPayPaymentModule),
				typeof(MoneyMobileAccountPaymentModule),
				typeof(CODPaymentModule),
			};
		}

		public IPaymentModule Get(PaymentTypeViewModel paymentType, DeliveryTypeViewModel deliveryType)
		{
			// Matches the simple class name exactly, without namespace; an unknown name yields
			// null.
			Type module = _paymentModules.FirstOrDefault(f => f.Name == paymentType.ImplementationType);
			if (module == null)
				return null;

			IPaymentModule moduleInstance = Mvx.IocConstruct(module) as IPaymentModule;
			moduleInstance.PaymentType = paymentType;
			moduleInstance.DeliveryType = deliveryType;

			return moduleInstance;
		}
	}
}
