using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core;
using Renrador.Mobile.Core.Services.Interfaces;
using Serilog;
using Xamarin.Forms;

namespace Renrador.Host
{
    /// <summary>
    /// Does the phone's part: starts the Forms platform stand-in, registers the platform services
    /// the core resolves, points the app at the server, starts the app and prints every page it
    /// shows; then carries out the user's input lines (UserInput). Ends on an empty line, at the end
    /// of input or when the app closes.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var appManager = new AppManager();
            var closed = new TaskCompletionSource<bool>();
            appManager.Closed += () => closed.TrySetResult(true);

            await StartAsync(Option("--server", "http://127.0.0.1:5080"), Option("--photos", "photos"),
                Option("--data", Path.Combine(Path.GetTempPath(), "renrador-host")), appManager, PagePrinter.Print, Option("--link", null));

            Acr.UserDialogs.UserDialogs.Ask = UserInput.AskAsync;
            UserInput.Patience = Console.IsInputRedirected ? TimeSpan.FromSeconds(30) : TimeSpan.Zero;
            while (true)
            {
                var input = Task.Run(Console.ReadLine);
                if (await Task.WhenAny(input, closed.Task) == closed.Task || string.IsNullOrEmpty(input.Result))
                {
                    return 0;
                }

                await UserInput.SettleAsync();
                Console.WriteLine("> " + input.Result);
                var refusal = await UserInput.DoAsync(input.Result);
                if (refusal != null)
                {
                    Console.WriteLine($"   ({refusal})");
                }
            }
        }

        /// <summary>
        /// Starts the app as the phone does, opened with the app link if one is given (the phone
        /// saves it as the last deep link); the tests start it the same way.
        /// </summary>
        public static async Task<App> StartAsync(string server, string photos, string data, AppManager appManager, Action<Page> pagePresented, string link = null)
        {
            var app = Setup(server, photos, data, appManager, pagePresented);
            Mvx.Resolve<IAppSettings>().LastDeepLink = link;
            await Mvx.Resolve<IMvxAppStart>().Start();
            return app;
        }

        /// <summary>
        /// Everything before the first screen: platform, platform services, settings, App and the
        /// app core's registrations.
        /// </summary>
        public static App Setup(string server, string photos, string data, AppManager appManager, Action<Page> pagePresented)
        {
            Xamarin.Forms.Forms.Init();
            Xamarin.Essentials.Preferences.DataFolder = data;
            PCLStorage.FileSystem.LocalStoragePath = data;
            Xamarin.Essentials.Preferences.Set("BackendApiUrlKey", server);
            Xamarin.Essentials.Preferences.Set("WebUrlKey", server);

            var trace = new MvxSerilogTrace(new LoggerConfiguration().MinimumLevel.Warning().WriteTo.Console().CreateLogger());
            Mvx.RegisterSingleton<IMvxTrace>(trace);
            Mvx.RegisterSingleton<ILocalizeService>(new LocalizeService("en-US"));
            Mvx.RegisterSingleton<IAppManager>(appManager);
            Mvx.RegisterSingleton<IPhotoEnumerator>(new PhotoFolder(photos));
            Mvx.RegisterSingleton<INotificationManager>(new NotificationManager());
            Mvx.RegisterSingleton<IStoreReview>(new StoreReview());

            var app = new App();
            Xamarin.Forms.Forms.LoadApplication(app);
            var mvxApp = new MvxApp();
            var navigationService = MvxFormsSetup.Setup(app, mvxApp, trace);
            navigationService.PagePresented += pagePresented;
            mvxApp.Initialize();
            return app;
        }
    }
}
