/*
 * Backs the order review screen. It groups the current order items by product, shows their
 * combined print cost, and lets the user either edit one product's items or go on to delivery
 * selection. Items are rebuilt from the order manager each time the view appears, so changes made
 * on the photo list screen show up on return. The screen closes itself when no items remain.
 * TotalPrice is read straight from the order manager and is refreshed by an explicit notification
 * after regrouping.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using FFImageLoading;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public class OrderReviewViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IFileUploadManager _fileUploadManager;
        private readonly IUserDialogs _userDialogs;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly ILocalizeService _localizeService;
        private readonly IOrderManager _orderManager;

        private CommonNavigation _commonNavigation;
        public CommonNavigation CommonNavigation
        {
            get { return _commonNavigation; }
            private set
            {
                if (Equals(_commonNavigation, value))
                    return;

                _commonNavigation = value;
                RaisePropertyChanged(() => CommonNavigation);
            }
        }

        private List<OrderItemsProductGroup> _items;
        public List<OrderItemsProductGroup> Items
        {
            get => _items;
            set
            {
                if (Equals(_items, value))
                    return;

                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// This value is worked out on every read, so nothing tells bindings when it changes;
        /// ViewAppearing raises that notification by hand.
        /// </summary>
        public double TotalPrice => _orderManager.GetOrderItems().GetTotalPrintCost();
        public OrderReviewViewModel(IMvxNavigationService navigationService, ILocalizeService localizeService, IUserDialogs userDialogs, IServerDataHolder serverDataHolder,
            IFileUploadManager fileUploadManager, IOrderManager orderManager, CommonNavigation commonNavigation)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _serverDataHolder = serverDataHolder;
            _fileUploadManager = fileUploadManager;
            _localizeService = localizeService;
            _orderManager = orderManager;

            CommonNavigation = commonNavigation;
        }

        #region Functions
        /// <summary>
        /// Passes the whole ungrouped item list from the order manager, not the grouped Items shown
        /// on screen.
        /// </summary>
        public ICommand GoToDeliveryMethodSelectorCommand => new MvxAsyncCommand(async () =>
        {
            await _navigationService.Navigate<DeliveryMethodSelectorViewModel, List<OrderItemModel>>(_orderManager.GetOrderItems());
        });

        /// <summary>
        /// Opens the photo list in edit mode for the tapped group, handing over that product and
        /// only the order items in its group.
        /// </summary>
        public IMvxAsyncCommand<ItemTappedEventArgs> EditItemCommand => new MvxAsyncCommand<ItemTappedEventArgs>(async (args) =>
        {
            var item = args.Item as OrderItemsProductGroup;
            await _navigationService.Navigate<PhotoListViewModel, ViewModelNavigation.PhotoListParam>(new ViewModelNavigation.PhotoListParam
            {
                Product = item.Product,
                OrderItems = item.OrderItems,
                IsEditMode = true
            });
        });


        public override void ViewAppearing()
        {
            base.ViewAppearing();

            IsBusy = true;
            // Worked example: items A and C for product 1 and B for product 2 become two groups,
            // [A, C] and [B]. Each group is costed with GetTotalPrintCost and marked WithOption
            // when any of its items has at least one file option. The groups are then ordered by
            // the product's Sorting value, not by the order the items were added.
            var productGroups = _orderManager.GetOrderItems()
                 .GroupBy(g => g.Product.Id);

            // Each group takes its product and its first category from the first item in the
            // group; a product with no categories leaves the category empty.
            Items = productGroups
                     .Select(s => new OrderItemsProductGroup
                     {
                         Product = s.First().Product,
                         Category = s.First().Product.Categories.FirstOrDefault(),
                         OrderItems = s.ToList(),
                         GroupCost = s.GetTotalPrintCost(),
                         WithOption = s.Any(aa => aa.FileOptions.Any())
                     })
                     .OrderBy(o => o.Product.Sorting).ToList();
            RaisePropertyChanged(() => TotalPrice);
            IsBusy = false;

            // An empty order yields no groups, so the screen closes instead of showing an empty
            // list; this check runs after Items is set and TotalPrice is notified.
            if (!Items.Any())
            {
                Close();
            }
        }


        #endregion
    }

}
