using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core
{
    /// <summary>
    /// The Forms application: holds the colours and styles every page looks up; MvvmCross puts the
    /// pages into it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
