// Stand-in for the phone platform's system resources (ISystemResourcesProvider of a phone head): the
// device text styles that Application and Device.Styles refer to.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Gives Application the Device.Styles label styles, each with its named font size.
    /// </summary>
    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                { Device.Styles.TitleStyleKey, LabelStyle(NamedSize.Title) },
                { Device.Styles.SubtitleStyleKey, LabelStyle(NamedSize.Subtitle) },
                { Device.Styles.BodyStyleKey, LabelStyle(NamedSize.Body) },
                { Device.Styles.ListItemTextStyleKey, LabelStyle(NamedSize.Default) },
                { Device.Styles.ListItemDetailTextStyleKey, LabelStyle(NamedSize.Small) },
                { Device.Styles.CaptionStyleKey, LabelStyle(NamedSize.Caption) },
            };
        }

        private static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
