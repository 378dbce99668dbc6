/*
 * Configures the app at startup: App Center analytics and crash reporting first, then the
 * MvvmCross container with API clients, repositories, platform plugins, managers and helpers, then
 * the resource culture, and finally RootViewModel as the first screen. Singletons here are built
 * lazily on first resolve, with IocConstruct filling their constructor parameters from the same
 * container. RegisterType entries are built anew on every resolve.
 */
namespace Renrador.Mobile.Core
{
    using Acr.UserDialogs;

    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Core;
    using MvvmCross.Platform.IoC;
    using MvvmCross.Platform.Platform;
    using MvvmCross.Plugins.Json;

    using Newtonsoft.Json;

    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;

    using Renrador.Mobile.Core.Repositories;
    using Renrador.Mobile.Core.Resources;
    using Renrador.Mobile.Core.Services;
    using Renrador.Mobile.Core.Services.Interfaces;
    using Renrador.Mobile.Core.Swagger;
    using Renrador.Mobile.Core.ViewModels;
    using Renrador.Mobile.Core.ViewModels.Navigation;

    public class MvxApp : MvxApplication
    {
        public override void Initialize()
        {
            // Started first so that the Crashes service is running when MvxSerilogTrace reports
            // error traces through it.
            AppCenter.Start(
                "uwp={uwp-app-secret};android={android-app-secret};ios={ios-app-secret};",
                typeof(Analytics),
                typeof(Crashes));
            AppCenter.LogLevel = LogLevel.Info;
            // Every creatable type whose name ends in SwaggerClient is registered under each
            // interface it implements, and is built once on first use.
            this.CreatableTypes()
                .EndingWith("SwaggerClient")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Because interface types are given, AsInterfaces maps each Repository type only to
            // whichever of these four cached-repository interfaces it implements; its other
            // interfaces are not registered.
            this.CreatableTypes()
                .EndingWith("Repository")
                .AsInterfaces(typeof(IVersionCachedRepository), typeof(IDeliveriesCachedRepository), typeof(IProductsCachedRepository), typeof(IPaymentTypesCachedRepository))
                .RegisterAsLazySingleton();

            // The lambda defers building until the first resolve, and that instance is reused
            // after that.
            Mvx.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
            Mvx.RegisterSingleton<IConnectivity>(() => Mvx.IocConstruct<ConnectivityImpl>());
            Mvx.RegisterSingleton<IDeviceInfo>(() => Mvx.IocConstruct<DeviceInfoImpl>());
            Mvx.RegisterSingleton<IPermissions>(() => CrossPermissions.Current);

            // Each resolve of these senders and helpers creates a new instance.
            Mvx.RegisterType<ISmsSender, SmsSender>();
            Mvx.RegisterType<IEmailSender, EmailSender>();
            Mvx.RegisterType<IScreenIdleTimerManager, ScreenIdleTimerManager>();
            Mvx.RegisterType<IVibrateManager, VibrateManager>();
            Mvx.RegisterType<IShare, Share>();

            Mvx.RegisterSingleton<IServerDataHolder>(() => Mvx.IocConstruct<ServerDataHolder>());
            Mvx.RegisterSingleton<IFileUploadManager>(() => Mvx.IocConstruct<FileUploadManager>());

            Mvx.RegisterSingleton<IOrderManager>(() => Mvx.IocConstruct<OrderManager>());
            Mvx.RegisterSingleton<IPaymentManager>(() => Mvx.IocConstruct<PaymentManager>());
            Mvx.RegisterSingleton<IOptionModuleManager>(() => Mvx.IocConstruct<OptionModuleManager>());
            Mvx.RegisterSingleton<CommonNavigation>(() => Mvx.IocConstruct<CommonNavigation>());
            Mvx.RegisterSingleton<DrawerManager>(() => Mvx.IocConstruct<DrawerManager>());
            Mvx.RegisterSingleton<IAppSettings>(Mvx.IocConstruct<AppSettings>);

            Mvx.RegisterType<IMvxJsonConverter, MvxJsonConverter>();

            Mvx.RegisterType<IMvxMainThreadDispatcher, MvxFormsMainThreadDispatcher>();

            // Registered by concrete type, so consumers ask for RenradorHttpClient or
            // CacheRestClient directly; each resolve builds a new one.
            Mvx.RegisterType<RenradorHttpClient>(() => Mvx.IocConstruct<RenradorHttpClient>());
            Mvx.RegisterType<CacheRestClient>(() => Mvx.IocConstruct<CacheRestClient>());

            // The localize service is resolved right away, so it must already be registered when
            // Initialize runs; setting the culture here means resource strings load in the culture
            // it reports before any view model is shown.
            AppResources.Culture = Mvx.Resolve<ILocalizeService>().CurrentCultureInfo;

            // The navigation service shows RootViewModel first when the app starts.
            this.RegisterNavigationServiceAppStart<RootViewModel>();
        }
    }
}
