using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace Renrador.Host
{
    /// <summary>
    /// Prints a page as the phone would show it: its type, title and the texts of its labels,
    /// buttons and list items; again, once its view model has settled after a change.
    /// </summary>
    public static class PagePrinter
    {
        public static void Print(Page page)
        {
            Write(page);
            Timer timer = null;
            if (page.BindingContext is INotifyPropertyChanged viewModel)
            {
                viewModel.PropertyChanged += (sender, args) =>
                {
                    timer?.Dispose();
                    timer = new Timer(_ => Write(page), null, 500, Timeout.Infinite);
                };
            }
        }

        private static void Write(Page page)
        {
            lock (typeof(PagePrinter))
            {
                Console.WriteLine($"== {page.GetType().Name}: {page.Title}");
                foreach (var text in Texts(page).Where(t => !string.IsNullOrWhiteSpace(t)))
                {
                    Console.WriteLine("   " + text.Replace("\n", " "));
                }
            }
        }

        /// <summary>
        /// The visible texts of an element and its children, list items built from their template.
        /// </summary>
        public static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            switch (element)
            {
                case Label label:
                    yield return label.FormattedText?.ToString() ?? label.Text;
                    break;
                case Button button:
                    yield return $"[{button.Text}]";
                    break;
                case Entry entry:
                    yield return $"{entry.Placeholder}: {entry.Text}";
                    break;
                case Picker picker:
                    yield return $"<{picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}>";
                    break;
                case ToolbarItem toolbarItem:
                    yield return $"[{toolbarItem.Text}]";
                    break;
                case ListView list when list.ItemsSource != null:
                    foreach (var item in list.ItemsSource.Cast<object>())
                    {
                        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                        if (template?.CreateContent() is Cell cell)
                        {
                            cell.BindingContext = item;
                            cell.Parent = list;
                            yield return "- " + string.Join(" | ", Texts(cell).Where(t => !string.IsNullOrWhiteSpace(t)));
                        }
                    }
                    yield break;
            }

            if (element is Page page)
            {
                foreach (var item in page.ToolbarItems)
                {
                    yield return $"[{item.Text}]";
                }
            }

            var children = element is ViewCell viewCell ? new Element[] { viewCell.View } : ((IElementController)element).LogicalChildren.ToArray();
            foreach (var child in children.Where(c => c != null))
            {
                foreach (var text in Texts(child))
                {
                    yield return text;
                }
            }
        }
    }
}
