/*
 * Links the photo list page to its view model: while the page is visible it scrolls the list to
 * rows the view model names, and it forwards dropped files to the view model.
 */
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.Resources;
using Renrador.Mobile.Core.ViewModels;

using System.Collections.Generic;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Pages
{
    public partial class PhotoListPage
    {
        public PhotoListPage() => InitializeComponent();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing, so repeated appearances never attach the
            // handler twice.
            if (ViewModel is PhotoListViewModel vm)
                vm.ScrollToRowEvent += Vm_ScrollToRowEvent;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (ViewModel is PhotoListViewModel vm)
                vm.ScrollToRowEvent -= Vm_ScrollToRowEvent;
        }

        /// <summary>
        /// Brings the given row to the top of the list, with animation.
        /// </summary>
        void Vm_ScrollToRowEvent(object sender, PhotoRow e) => photoList.ScrollTo(e, ScrollToPosition.Start, true);

        public override void OnFilesDrop(List<Model.IFileInfo> files)
        {
            base.OnFilesDrop(files);
            // Other view model types get only the base drop handling.
            if (!(ViewModel is PhotoListViewModel vm))
                return;
            
            vm.SetFilesFromAnotherSource(files);            
        }
    }
}
