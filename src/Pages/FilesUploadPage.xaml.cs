/*
 * Code-behind for a page whose layout is defined in XAML, compiled ahead of time by the attribute;
 * its constructor just builds that layout on top of the base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renrador.Mobile.Core.Resources;
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.MarkupExtension;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Renrador.Mobile.Core.ViewModels;

namespace Renrador.Mobile.Core.Pages
{	
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class FilesUploadPage : FileUploadBasePage
	{
		public FilesUploadPage ()
		{
			// InitializeComponent is generated from the XAML, and named elements are not set until
			// it has run.
			InitializeComponent ();
		}
	}
}
