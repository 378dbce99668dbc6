/*
 * Base page that passes the hardware back button to a view model implementing IBackButtonViewModel
 * and falls back to default handling otherwise. It also drops hidden bindable toolbar items
 * whenever the binding context changes.
 */
using MvvmCross.Forms.Views;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using System.Linq;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Pages.Base
{
  public abstract class BackButtonBasePage : MvxContentPage
    {
        protected override bool OnBackButtonPressed()
        {
            if (!(ViewModel is IBackButtonViewModel vm))
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                return vm.OnBackButtonPressed();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // ToList takes a snapshot so items can be removed while iterating. Items removed here
            // are not added back if they later become visible.
            foreach (var toolbar in ToolbarItems.Where(w => w is BindableToolbarItem item && !item.IsVisible).ToList())
            {
                ToolbarItems.Remove(toolbar);
            }
        }
    }
}
