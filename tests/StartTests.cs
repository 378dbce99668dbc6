using System.Linq;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Pages;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task App_StartsAsTheHostStartsIt_ShowingTheMenuAndTheDefaultCountrysCategories()
        {
            var pages = await TestApp.StartAsync();
            await TestApp.WaitFor(() => pages.OfType<CategorySelectorPage>().Any(), "category page");
            var categories = (CategorySelectorViewModel)pages.OfType<CategorySelectorPage>().Single().BindingContext;
            await TestApp.WaitFor(() => categories.SelectedDeliveryCountry?.Code == "UA" && categories.Categories.Count == 4 && !categories.IsBusy, "categories of the country");

            var root = (MasterDetailPage)Application.Current.MainPage;
            Assert.IsType<RootPage>(root);
            Assert.IsType<MasterPage>(root.Master);
            Assert.Equal(new[] { "Photo printing", "Souvenirs", "Magnets", "Interior decoration" }, categories.Categories.Select(c => c.Name));
            Assert.Contains(categories.DeliveryCountries, c => c.Code == "GB");
        }
    }
}
