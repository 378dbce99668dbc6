using System;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Pages
{
    public partial class OrderAddItemPage : BackButtonBasePage
    {
        public OrderAddItemPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any other view model type attaches no scroll handlers.
            if (ViewModel is OrderAddItemViewModel viewModel)
            {
                viewModel.ScrollToOptionEvent += ScrollToOptionEvent;
                viewModel.ScrollToDiscountEvent += ScrollToDiscountEvent;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (ViewModel is OrderAddItemViewModel viewModel)
            {
                // Balances OnAppearing so each reappearance keeps one subscription per event and
                // the view model stops calling into a hidden page.
                viewModel.ScrollToOptionEvent -= ScrollToOptionEvent;
                viewModel.ScrollToDiscountEvent -= ScrollToDiscountEvent;
            }
        }

        /// <summary>
        /// async void fits the event handler signature; the raiser continues before the delay ends.
        /// </summary>
        public async void ScrollToOptionEvent(object sender, EventArgs e)
        {
            await Task.Delay(100);
            await scrollView.ScrollToAsync(optionsList, ScrollToPosition.Start, true);
        }

        public async void ScrollToDiscountEvent(object sender, EventArgs e)
        {
            await Task.Delay(100);
            await scrollView.ScrollToAsync(discountList, ScrollToPosition.Start, true);
        }
    }
}
