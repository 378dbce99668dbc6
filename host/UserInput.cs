using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renrador.Host
{
    /// <summary>
    /// The user's finger and keyboard: carries out one input line on the screen the user sees,
    /// through the page's own controls, or takes it as the answer to the dialog that waits.
    /// </summary>
    public static class UserInput
    {
        private static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(30);
        private static TaskCompletionSource<string> _dialog;
        private static Page _screen;
        private static DateTime _screenSince;

        /// <summary>
        /// How long the screen stays the same page before the app counts as settled.
        /// </summary>
        public static TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(700);

        /// <summary>
        /// How long a line waits for what it names to show and be enabled (input read ahead of the
        /// screen); nothing is done until then.
        /// </summary>
        public static TimeSpan Patience { get; set; } = TimeSpan.FromSeconds(15);

        /// <summary>
        /// The screen the user sees: the top modal page, else the side menu while it is open, else
        /// the current page of the detail.
        /// </summary>
        public static Page Screen
        {
            get
            {
                lock (PagePrinter.ScreenLock)
                {
                    var main = Application.Current?.MainPage;
                    var page = main?.Navigation.ModalStack.LastOrDefault()
                        ?? (main is MasterDetailPage masterDetail ? masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail : main);
                    return page is NavigationPage navigation ? navigation.CurrentPage : page;
                }
            }
        }

        /// <summary>
        /// The answer to a dialog that has no queued answer: the user's next line.
        /// </summary>
        public static Task<string> AskAsync()
        {
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            _dialog = answer;
            return answer.Task;
        }

        /// <summary>
        /// Carries out one line once the app has settled and what it names is there, or answers the
        /// dialog that waits with it; returns why it could not be done, or null. The screen is
        /// printed where it has changed, before the action and once the app has settled after it.
        /// </summary>
        public static async Task<string> DoAsync(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var verb = words.Length == 2 && new[] { "tap", "type", "pick", "switch", "set" }.Contains(words[0]) ? words[0] : "tap";
            var what = verb == "tap" && words[0] != "tap" ? line.Trim() : words.Last();
            var name = what.Split('=')[0];
            var value = what.Substring(Math.Min(what.Length, name.Length + 1));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            string refusal;
            while (true)
            {
                await SettleAsync();
                var dialog = Interlocked.Exchange(ref _dialog, null);
                if (dialog != null)
                {
                    dialog.SetResult(line);
                    refusal = null;
                    break;
                }

                PagePrinter.Write(Screen);
                if (UserDialogs.LoadingText != null && !(verb == "tap" && (what == "offline" || what == "online")))
                {
                    // Nothing under the loading overlay takes a tap.
                    refusal = $"the loading \"{UserDialogs.LoadingText}\" covers the screen";
                }
                else if (what == "back" && verb == "tap")
                {
                    refusal = await BackAsync(Application.Current.MainPage);
                }
                else
                {
                    lock (PagePrinter.ScreenLock)
                    {
                        refusal = Act(verb, what, name, value);
                    }
                }

                if (refusal == null || watch.Elapsed >= Patience)
                {
                    break;
                }

                await Task.Delay(200);
            }

            // What the action starts takes its time, as a change of the screen does.
            _screenSince = DateTime.Now;
            await SettleAsync();
            PagePrinter.Write(Screen);
            return refusal;
        }

        /// <summary>
        /// Waits until what the last action started has come to rest: the screen has stayed the
        /// same page for a moment, no loading is shown while online and the screen's view model is
        /// not busy; or a dialog waits for the user.
        /// </summary>
        public static async Task SettleAsync()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (_dialog == null && watch.Elapsed < MaxWait && (ScreenChanged() || Busy()))
            {
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// Whether the screen has shown another page within the quiet time.
        /// </summary>
        private static bool ScreenChanged()
        {
            var screen = Screen;
            if (screen != _screen)
            {
                (_screen, _screenSince) = (screen, DateTime.Now);
            }

            return DateTime.Now - _screenSince < Quiet;
        }

        private static bool Busy()
        {
            var viewModel = Screen?.BindingContext;
            bool Flag(string property) => viewModel?.GetType().GetProperty(property)?.GetValue(viewModel) is true;
            return UserDialogs.LoadingText != null && Connectivity.NetworkAccess == NetworkAccess.Internet || Flag("IsBusy");
        }

        private static string Act(string verb, string what, string name, string value)
        {
            switch (what)
            {
                case "menu" when verb == "tap":
                    ((MasterDetailPage)Application.Current.MainPage).IsPresented = true;
                    return null;
                case "offline" when verb == "tap":
                case "online" when verb == "tap":
                    Connectivity.SetNetworkAccess(what == "online" ? NetworkAccess.Internet : NetworkAccess.None);
                    return null;
            }

            switch (verb)
            {
                case "type":
                    var entry = PagePrinter.Elements(Screen).OfType<InputView>().FirstOrDefault(e => Has(e.Placeholder, name))
                        ?? (InputView)Beside(name, e => e is InputView);
                    return entry == null ? $"no field \"{name}\"" : Enabled(entry) ?? Set(entry, InputView.TextProperty, value);
                case "pick":
                    var picker = PagePrinter.Elements(Screen).OfType<Picker>().FirstOrDefault(p => Has(p.Title, name));
                    var index = picker?.Items.ToList().FindIndex(item => Has(item, value)) ?? -1;
                    return index < 0 ? $"no choice \"{value}\" in \"{name}\"" : Enabled(picker) ?? Set(picker, Picker.SelectedIndexProperty, index);
                case "switch":
                    var toggle = (Switch)Beside(what, e => e is Switch);
                    return toggle == null ? $"no switch at \"{what}\"" : Enabled(toggle) ?? Set(toggle, Switch.IsToggledProperty, !toggle.IsToggled);
                case "set":
                    var control = Beside(name, e => e is Stepper || e is Slider);
                    return control == null || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? $"no stepper or slider at \"{name}\" to set to \"{value}\""
                        : Enabled(control) ?? Set(control, control is Stepper ? Stepper.ValueProperty : Slider.ValueProperty, number);
                default:
                    return Tap(what);
            }
        }

        /// <summary>
        /// The finger lands on the element that shows the text, and the tap goes to it or to the
        /// nearest element around it that takes taps.
        /// </summary>
        private static string Tap(string text)
        {
            var shown = Find(text, e => !(e is Cell)) ?? Find(text, e => e is Cell);
            // A text that takes no tap may have an icon button beside it, in its row of the grid.
            var target = Around(shown).FirstOrDefault(e => e is Button || e is MenuItem || e is Cell && e.Parent is ListView || e is WebView
                || e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                ?? (shown?.Parent as Grid)?.Children.OfType<Button>().FirstOrDefault(b => b.IsVisible && string.IsNullOrEmpty(b.Text) && Grid.GetRow(b) == Grid.GetRow(shown));
            if (target == null)
            {
                return shown == null ? $"nothing shows \"{text}\"" : $"\"{text}\" takes no tap";
            }

            var refusal = Enabled(target);
            if (refusal != null)
            {
                return refusal;
            }

            switch (target)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Cell cell:
                    var list = (ListView)cell.Parent;
                    list.NotifyRowTapped(list.ItemsSource.Cast<object>().ToList().IndexOf(cell.BindingContext), cell);
                    break;
                case WebView webView:
                    var page = Xamarin.Forms.Forms.WebPage(webView);
                    var link = PagePrinter.Links(page.Html).FirstOrDefault(l => Has(l.Text, text));
                    if (link.Href == null)
                    {
                        return $"no link \"{text}\"";
                    }

                    page.Follow(link.Href);
                    break;
                case View view:
                    // A checked photo's check mark lies over it: the tap unselects the photo.
                    var check = view is TappableImageView && view.Parent is Grid slot
                        ? slot.Children.FirstOrDefault(c => c != view && c.IsVisible && c.GestureRecognizers.Any()) : null;
                    check = check ?? view;
                    check.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(check);
                    break;
            }

            return null;
        }

        /// <summary>
        /// The phone's back button: the top modal page takes it or goes, an open side menu closes,
        /// else the pages take it; at the first screen the app goes.
        /// </summary>
        private static async Task<string> BackAsync(Page main)
        {
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    await main.Navigation.PopModalAsync();
                }
            }
            else if (main is MasterDetailPage masterDetail && masterDetail.IsPresented)
            {
                masterDetail.IsPresented = false;
            }
            else if (!main.SendBackButtonPressed())
            {
                Mvx.Resolve<IAppManager>().CloseApp();
            }

            return null;
        }

        /// <summary>
        /// The first control of that kind beside the element that shows the text: in the smallest
        /// part of the screen around it that holds one.
        /// </summary>
        private static Element Beside(string text, Func<Element, bool> control)
        {
            return Around(Find(text, e => !(e is Cell) && !control(e)))
                .Select(part => PagePrinter.Elements(part).FirstOrDefault(control))
                .FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// The first visible element whose text is the given one, else the first whose text holds it.
        /// </summary>
        private static Element Find(string text, Func<Element, bool> kind)
        {
            var shown = PagePrinter.Elements(Screen).Where(kind).Select(e => (Element: e, Text: PagePrinter.Text(e))).Where(e => Has(e.Text, text)).ToList();
            return shown.FirstOrDefault(e => e.Text.Trim('[', ']', ' ') == text).Element ?? shown.FirstOrDefault().Element;
        }

        /// <summary>
        /// The element and the elements it lies in, innermost first.
        /// </summary>
        private static IEnumerable<Element> Around(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                yield return element;
            }
        }

        /// <summary>
        /// Null when the control and what it lies in are enabled, else that it is disabled.
        /// </summary>
        private static string Enabled(Element control)
        {
            var disabled = Around(control).Any(e => e is VisualElement visual && !visual.IsEnabled) || control is MenuItem item && !item.IsEnabled;
            return disabled ? $"{PagePrinter.Text(control) ?? control.GetType().Name} is disabled" : null;
        }

        /// <summary>
        /// Sets the control's value as the phone's renderer does, so the control keeps its bindings.
        /// </summary>
        private static string Set(Element control, BindableProperty property, object value)
        {
            ((IElementController)control).SetValueFromRenderer(property, value);
            return null;
        }

        private static bool Has(string text, string part) => (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
