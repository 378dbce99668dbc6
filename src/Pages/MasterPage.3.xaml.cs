using Renrador.Mobile.Core.Constants;
using Renrador.Mobile.Core.Controls.Base;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.Services.Base;
using Renrador.Mobile.Core.ViewModels;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Renrador.Mobile.Core.Constants.App;

namespace Renrador.Mobile.Core.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
  public partial class MasterPage : BackButtonBasePage
  {
	}
}
