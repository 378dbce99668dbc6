using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using FFImageLoading.Forms;
using Renrador.Mobile.Core.CustomControls;
using Xamarin.Forms;

namespace Renrador.Host
{
    /// <summary>
    /// Prints a page as the phone would show it: its type, title and the texts of its labels,
    /// buttons and list items; again while it is on the screen, once its view model has settled
    /// after a change.
    /// </summary>
    public static class PagePrinter
    {
        private static readonly ConditionalWeakTable<object, Cell> _rows = new ConditionalWeakTable<object, Cell>();

        /// <summary>
        /// Held while the host reads or works the screen: its printing and the user's actions take
        /// turns, as on a phone's one UI thread.
        /// </summary>
        internal static readonly object ScreenLock = new object();

        private static Page _lastWritten;
        private static string[] _lastTexts;

        public static void Print(Page page)
        {
            Write(page);
            Timer timer = null;
            if (page.BindingContext is INotifyPropertyChanged viewModel)
            {
                viewModel.PropertyChanged += (sender, args) =>
                {
                    timer?.Dispose();
                    timer = new Timer(_ => Write(page, true), null, 500, Timeout.Infinite);
                };
            }
        }

        /// <summary>
        /// Prints the page unless it was printed last as it is now (if <paramref name="whenShown"/>,
        /// only while it is on the screen).
        /// </summary>
        public static void Write(Page page, bool whenShown = false)
        {
            lock (ScreenLock)
            {
                string[] texts;
                try
                {
                    if (whenShown && page != UserInput.Screen)
                    {
                        return;
                    }

                    texts = Texts(page).ToArray();
                }
                catch (Exception e) when (e is InvalidOperationException || e is ArgumentException)
                {
                    // The page changed while it was read; its change prints it again.
                    return;
                }

                if (page == _lastWritten && texts.SequenceEqual(_lastTexts))
                {
                    return;
                }

                (_lastWritten, _lastTexts) = (page, texts);
                Console.WriteLine($"== {page.GetType().Name}: {page.Title}");
                foreach (var text in texts)
                {
                    Console.WriteLine("   " + text.Replace("\n", " "));
                }
            }
        }

        /// <summary>
        /// The visible texts of an element and its children, a list item as one line.
        /// </summary>
        public static IEnumerable<string> Texts(Element element)
        {
            return Elements(element, false).Select(Text).Where(t => !string.IsNullOrWhiteSpace(t));
        }

        /// <summary>
        /// The visible element and its visible children in screen order: toolbar items first, a
        /// list's rows (Rows), and what the rows hold unless <paramref name="intoRows"/> is false.
        /// </summary>
        public static IEnumerable<Element> Elements(Element element, bool intoRows = true)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return element;
            if (element is Cell && element.Parent is ListView && !intoRows)
            {
                yield break;
            }

            var children = element is ListView list ? Rows(list)
                : element is ViewCell cell ? new Element[] { cell.View }
                : element is Page page ? page.ToolbarItems.Concat(((IElementController)page).LogicalChildren)
                : ((IElementController)element).LogicalChildren;
            foreach (var child in children.Where(c => c != null).ToList())
            {
                foreach (var descendant in Elements(child, intoRows))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// What the user reads of one element; null for one that shows no text.
        /// </summary>
        public static string Text(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return $"[{button.Text ?? (button.ImageSource as FileImageSource)?.File}]";
                case Entry entry:
                    return $"{entry.Placeholder}: {entry.Text}";
                case Picker picker:
                    return $"<{picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}>";
                case ToolbarItem toolbarItem:
                    return $"[{toolbarItem.Text}]";
                case Switch toggle:
                    return toggle.IsToggled ? "(on)" : "(off)";
                case Stepper stepper:
                    return $"({stepper.Value})";
                case Slider slider:
                    return $"({slider.Value})";
                case FileInfoImageView photo:
                    return photo.FileInfo?.FileName;
                case CachedImage image when image.GestureRecognizers.Any() && image.Source is FileImageSource file:
                    return $"({file.File})";
                case WebView webView when Xamarin.Forms.Forms.WebPage(webView) is WebViewLoader page && page.Html != null:
                    return $"<{page.Url}> " + WebText(page.Html);
                case Cell cell when cell.Parent is ListView:
                    // A photo's check mark goes with its name.
                    return "- " + string.Join(" | ", Elements(cell).Skip(1).Select(Text).Where(t => !string.IsNullOrWhiteSpace(t))).Replace(" | \u2714", " \u2714");
                default:
                    return null;
            }
        }

        /// <summary>
        /// The links of a web page: their texts and addresses.
        /// </summary>
        public static IEnumerable<(string Text, string Href)> Links(string html)
        {
            return Regex.Matches(html, "<a\\b[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Select(m => (WebText(m.Groups[2].Value), WebUtility.HtmlDecode(m.Groups[1].Value)));
        }

        /// <summary>
        /// The visible text of a web page, its links in brackets as buttons are.
        /// </summary>
        private static string WebText(string html)
        {
            html = Regex.Replace(html, "<head.*?</head>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<a\\b[^>]*>(.*?)</a>", "[$1]", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]+>", " "), "\\s+", " ")).Trim();
        }

        /// <summary>
        /// The list's rows, a cell made from its template for each item (the list's own cells are
        /// its renderer's), kept while the item is in the list; a new row appears on the screen.
        /// </summary>
        private static IEnumerable<Element> Rows(ListView list)
        {
            foreach (var item in list.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                if (!_rows.TryGetValue(item, out var cell) || cell.Parent != list)
                {
                    var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                    cell = template?.CreateContent() as Cell;
                    if (cell == null)
                    {
                        continue;
                    }

                    cell.BindingContext = item;
                    cell.Parent = list;
                    _rows.AddOrUpdate(item, cell);
                    list.SendCellAppearing(cell);
                }

                yield return cell;
            }
        }
    }
}
