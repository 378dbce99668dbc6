using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using MvvmCross.Platform;
using Renrador.Host;
using SkiaSharp;

namespace Renrador.Mobile.Core.Tests
{
    /// <summary>
    /// Starts the app core the way the host does, in fresh folders, and makes photo files.
    /// </summary>
    public static class TestApp
    {
        private static readonly Lazy<string> _server = new Lazy<string>(() =>
        {
            var server = Renrador.ShopServer.ShopServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            return server.Urls.First();
        });

        /// <summary>
        /// The shop's server stand-in, started once for all tests on a free port of this machine.
        /// </summary>
        public static string Server => _server.Value;

        public static string NewFolder() => Directory.CreateTempSubdirectory("renrador-").FullName;

        public static App Setup(string server = "http://127.0.0.1:9", string photos = null)
        {
            Mvx.Reset();
            return Renrador.Host.Program.Setup(server, photos ?? NewFolder(), NewFolder(), new AppManager(), page => { });
        }

        /// <summary>
        /// Starts the app as the host does, against the server stand-in; the pages it shows are
        /// added to the list.
        /// </summary>
        public static async Task<List<Xamarin.Forms.Page>> StartAsync(string photos = null, string data = null)
        {
            Mvx.Reset();
            Acr.UserDialogs.UserDialogs.Output = Dialogs = new StringWriter();
            Acr.UserDialogs.UserDialogs.Answers.Clear();
            UserInput.Quiet = TimeSpan.FromMilliseconds(200);
            var pages = new List<Xamarin.Forms.Page>();
            await Renrador.Host.Program.StartAsync(Server, photos ?? NewFolder(), data ?? NewFolder(), new AppManager(), page => { lock (pages) pages.Add(page); });
            return pages;
        }

        /// <summary>
        /// The user's input lines, each carried out as the host carries it out; each must be done.
        /// </summary>
        public static async Task Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                var refusal = await UserInput.DoAsync(line);
                Xunit.Assert.True(refusal == null, line + ": " + refusal);
            }
        }

        /// <summary>
        /// Every dialog, toast and loading text the app showed since it was started.
        /// </summary>
        public static StringWriter Dialogs { get; private set; } = new StringWriter();

        /// <summary>
        /// What the user answers to the next dialogs, in order ("true"/"false" to a confirmation,
        /// the text of a prompt, the button of an action sheet).
        /// </summary>
        public static void Answer(params string[] answers)
        {
            foreach (var answer in answers)
            {
                Acr.UserDialogs.UserDialogs.Answers.Enqueue(answer);
            }
        }

        /// <summary>
        /// The page the user sees: the top modal page, else the current page of the detail.
        /// </summary>
        public static Xamarin.Forms.Page Top
        {
            get
            {
                var main = Xamarin.Forms.Application.Current.MainPage;
                var modal = main.Navigation.ModalStack.LastOrDefault();
                if (modal != null)
                {
                    return modal is Xamarin.Forms.NavigationPage modalNavigation ? modalNavigation.CurrentPage : modal;
                }

                var detail = main is Xamarin.Forms.MasterDetailPage masterDetail ? masterDetail.Detail : main;
                return detail is Xamarin.Forms.NavigationPage navigation ? navigation.CurrentPage : detail;
            }
        }

        /// <summary>
        /// The user taps an item of a list whose ItemTapped runs the command.
        /// </summary>
        public static void Tap(System.Windows.Input.ICommand command, object item)
        {
            command.Execute(new Xamarin.Forms.ItemTappedEventArgs(null, item));
        }

        /// <summary>
        /// Waits until the user sees a page of that type and returns its view model.
        /// </summary>
        public static async Task<TViewModel> WaitForPage<TPage, TViewModel>() where TPage : Xamarin.Forms.Page
        {
            await WaitFor(() => Top is TPage, typeof(TPage).Name);
            return (TViewModel)Top.BindingContext;
        }

        /// <summary>
        /// Waits until the app has done what the condition looks for (async work of the view models).
        /// </summary>
        public static async Task WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(15))
                {
                    throw new TimeoutException(what);
                }

                await Task.Delay(50);
            }
        }

        public static PhotoFile Photo(string folder, string name, int width, int height)
        {
            var path = Path.Combine(folder, name);
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Teal);
                using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80))
                {
                    File.WriteAllBytes(path, data.ToArray());
                }
            }

            return new PhotoFile(path);
        }
    }
}
