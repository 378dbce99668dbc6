/*
 * A list view that sets its row height from its own size each time layout allocates one: either
 * width divided by RowsToShowByItemAspectRatio, or height divided by RowsToShow. A value of 0
 * turns either rule off. The caching strategy is chosen once, at construction, from the platform.
 */
using System;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using MvvmCross.Platform;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Renrador.Mobile.Core.CustomControls
{
	public class ScalableListView : MvxListView
    {
		private double m_RowsToShow;
		public double RowsToShow
		{
			get { return m_RowsToShow; }
			set
			{
				if (m_RowsToShow == value)
				    return;

				m_RowsToShow = value;
				OnPropertyChanged(nameof (RowsToShow));
			}
		}

		private double m_RowsToShowByItemAspectRatio;
		public double RowsToShowByItemAspectRatio
		{
			get { return m_RowsToShowByItemAspectRatio; }
			set
			{
				if (m_RowsToShowByItemAspectRatio == value)
				    return;

				m_RowsToShowByItemAspectRatio = value;
				OnPropertyChanged(nameof (RowsToShowByItemAspectRatio));
			}
		}

	    /// <summary>
	    /// iOS below major version 8 keeps its elements; every other case recycles elements and
	    /// data templates.
	    /// </summary>
	    private static ListViewCachingStrategy GetPlatformSpecificCachingStrategy()
	    {
            if (Device.RuntimePlatform == Device.iOS){
                if (Mvx.Resolve<IDeviceInfo>().VersionNumber.Major < 8)
                {
                    // On iOS 7 the ListView does NOT scroll using element recycling
                    return ListViewCachingStrategy.RetainElement;
                }

                return ListViewCachingStrategy.RecycleElementAndDataTemplate;
            }

            return ListViewCachingStrategy.RecycleElementAndDataTemplate;
	    }

		public ScalableListView ()
            : base(GetPlatformSpecificCachingStrategy())
        {
			// Fast scrolling is set through the Android-specific configuration.
			this.On<Android>().SetIsFastScrollEnabled(true);
        }

		protected override void OnSizeAllocated (double width, double height)
		{
			base.OnSizeAllocated (width, height);

			// If both values are set, RowsToShow is applied second and wins. Width 360 with a
			// ratio of 1.5 gives rows 240 high.
			if (RowsToShowByItemAspectRatio != 0)
			{
                RowHeight = (int)((width / RowsToShowByItemAspectRatio));
			}

			if (!RowsToShow.Equals(0))
			{
				// Height 600 with RowsToShow 2.5 gives rows 240 high; the cast to int cuts off any
				// fraction.
				RowHeight = (int)(height / RowsToShow);
			}
		}

	}
}
