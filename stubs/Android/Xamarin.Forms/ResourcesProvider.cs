// Stands in for ResourcesProvider of Forms' Android platform (the ISystemResourcesProvider that
// Application reads its system styles from): the Device.Styles label styles with the text sizes
// of Android's default text appearances.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.BodyStyleKey] = new Style(typeof(Label)),
                [Device.Styles.TitleStyleKey] = GetStyle(HeadlessPlatformServices.LargeSize),
                [Device.Styles.SubtitleStyleKey] = GetStyle(HeadlessPlatformServices.MediumSize),
                [Device.Styles.CaptionStyleKey] = GetStyle(HeadlessPlatformServices.SmallSize),
                [Device.Styles.ListItemTextStyleKey] = GetStyle(HeadlessPlatformServices.ListItemSize),
                [Device.Styles.ListItemDetailTextStyleKey] = GetStyle(HeadlessPlatformServices.SmallSize),
            };
        }

        static Style GetStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }
}
