// Stand-in for the MvvmCross 5.7 application start (not served here): MvxApplication with its
// creatable-type scan and app-start registration, and the part of the Forms setup that a phone's
// platform project runs before Initialize (trace, Forms application, navigation service).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Xamarin.Forms;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// The app core: Initialize registers its services and its first view model.
    /// </summary>
    public class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Public, non-abstract, non-generic classes with a public constructor in the assembly of
        /// the concrete application class.
        /// </summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);
        }

        /// <summary>
        /// Registers IMvxAppStart so that its Start navigates to TViewModel.
        /// </summary>
        protected void RegisterNavigationServiceAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxNavigationServiceAppStart<TViewModel>());
        }
    }

    /// <summary>
    /// The first navigation of the app; the host calls Start after Initialize (awaitable here).
    /// </summary>
    public interface IMvxAppStart
    {
        Task Start();
    }

    internal class MvxNavigationServiceAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public Task Start()
        {
            return Mvx.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
        }
    }
}

namespace MvvmCross
{
    /// <summary>
    /// What the Forms setup registers before MvxApplication.Initialize runs.
    /// </summary>
    public static class MvxFormsSetup
    {
        /// <summary>
        /// Registers the trace (when given), the Forms application and a navigation service that
        /// presents in it and reads its routes from the app's assembly; returns that service.
        /// </summary>
        public static MvxNavigationService Setup(Application formsApplication, MvxApplication app, IMvxTrace trace = null)
        {
            if (trace != null)
            {
                Mvx.RegisterSingleton(trace);
            }

            Mvx.RegisterSingleton(formsApplication);
            var navigationService = new MvxNavigationService(formsApplication, app.GetType().Assembly);
            Mvx.RegisterSingleton<IMvxNavigationService>(navigationService);
            return navigationService;
        }
    }
}
