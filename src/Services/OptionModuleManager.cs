/*
 * Builds option modules by short name from a fixed list of module types, using the MvvmCross IoC
 * container, and falls back to a do-nothing module for unknown names.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Platform;
using Renrador.Mobile.Core.OptionModules;
using Renrador.Mobile.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renrador.Mobile.Core.Services
{
    public class OptionModuleManager : IOptionModuleManager
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly List<Type> _optionModules;
        public OptionModuleManager(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;

            // Only these types can be created. A new module must be added here before Create can
            // find it.
            _optionModules = new List<Type>()
            {
                typeof(DiscountShareOptionModule),
                typeof(WithFieldsOptionModule),
                typeof(ManualQualityImprovementOptionModule),
                typeof(RequestSizeCanvasOptionModule),
                typeof(OptionSelectorOptionModule),
                typeof(CountDiscountOptionModule),
                typeof(PhoneCoverCaseSelectorOptionModule)
            };
        }
        public IOptionModule Create(string implementationType)
        {
            // Matches a type name with "OptionModule" removed, exactly and case-sensitively, so
            // "CountDiscount" selects CountDiscountOptionModule.
            var implType = _optionModules.FirstOrDefault(f => f.Name.Replace("OptionModule", "") == implementationType);
            if (implType == null)
            {
                // An unknown name, including null, gives a NothingOptionModule instead of null.
                return Mvx.IocConstruct<NothingOptionModule>();
            }
            // IocConstruct fills constructor dependencies from the container. The cast gives null
            // for a type that does not implement IOptionModule.
            return Mvx.IocConstruct(implType) as IOptionModule;
        }
    }
}
