/*
 * Lets code raise a drawer open/closed notification and close the Forms master-detail drawer.
 */
using System;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Services
{
    public class DrawerManager
    {
        public event EventHandler<bool> IsPresentedChanged;

        /// <summary>
        /// Only raises IsPresentedChanged. It does not change any page.
        /// </summary>
        public void SetPresentedChanged(bool isPresented)
        {
            IsPresentedChanged?.Invoke(this, isPresented);
        }

        public void HideDrawer()
        {
            // Acts only when the main page is a MasterDetailPage, does nothing otherwise, and
            // raises no event.
            if (Application.Current.MainPage is MasterDetailPage mDetailPage)
            {
                mDetailPage.IsPresented = false;
            }
        }
    }
}
