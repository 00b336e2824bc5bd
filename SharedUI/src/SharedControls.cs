/*
 * Static factory helpers that build Xamarin.Forms views with the shared colors, spacing and fonts
 * from SharedStyles. Each call returns a new view that is not yet attached to any page. A nullable
 * color argument replaces the default only when given. A height or width argument of zero leaves
 * that size request unset. GetLabelRight and GetLabelCenter start from GetLabel and change only
 * alignment. Both image loaders get their source from LoadImageSource. The icon helpers draw
 * glyphs in a custom font named by FontName, which throws on platforms other than Android and iOS.
 */
using FFImageLoading.Forms;
using SharedResources.Styles;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;
using Image = Xamarin.Forms.Image;

namespace SharedUI
{
    public class SharedControls
    {
        /// <summary>
        /// Protected, so the class cannot be created from outside but can still be subclassed. All
        /// members are static anyway.
        /// </summary>
        protected SharedControls()
        {

        }

        /// <summary>
        /// Returns a StackLayout with standard properties set
        /// </summary>
        public static StackLayout GetMainLayout() => new StackLayout
        {
            VerticalOptions = LayoutOptions.StartAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = SharedStyles.BackgroundGrayColor,
            Padding = SharedStyles.GetThicknessNone(),
            Spacing = 0
        };

        /// <summary>
        /// Returns a Frame with standard properties set
        /// </summary>
        public static Frame GetFrame(View content = null) => new Frame
        {
            Content = content,
            Padding = SharedStyles.GetThicknessNone(),
            CornerRadius = 5,
            HasShadow = false,
            BorderColor = SharedStyles.SilverTsunami,
            BackgroundColor = SharedStyles.BackgroundColor,
            HorizontalOptions = content != null ? content.HorizontalOptions : LayoutOptions.StartAndExpand,
            VerticalOptions = content != null ? content.VerticalOptions : LayoutOptions.StartAndExpand
        };

        /// <summary>
        /// Returns a Grid with standard properties set
        /// </summary>
        public static Grid GetMainGrid() => new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = SharedStyles.BackgroundGrayColor,
            RowSpacing = 1,
            Padding = 0,
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition
                {
                    // As the only star row, it gets all the height left after the Auto row sizes
                    // to its content. The weight 6 matters only if another star row is added.
                    Height = new GridLength(6, GridUnitType.Star)
                }, // Details header
                new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                } // Details
            },
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    // The single star column takes the full width. The weight 100 has an effect
                    // only relative to other star columns.
                    Width = new GridLength(100, GridUnitType.Star)
                }, // left column
            }
        };

        /// <summary>
        /// Returns a Grid with standard properties set
        /// </summary>
        public static Grid GetGrid() => new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = SharedStyles.BackgroundColor,
            RowSpacing = 1,
            ColumnSpacing = 1,
            Padding = 0
        };

        /// <summary>
        /// Sets no layout options, so the container decides placement. It uses BackgroundColor,
        /// unlike the gray of GetMainLayout.
        /// </summary>
        public static StackLayout GetStackLayout() => new StackLayout
        {
            BackgroundColor = SharedStyles.BackgroundColor,
            Spacing = 0,
            Margin = 0
        };

        /// <summary>
        /// NoWrap keeps a long header on one line instead of growing the row. Padding is 16 on the
        /// left, top and right and 8 at the bottom.
        /// </summary>
        public static Label GetHeaderLabel(string text) => new Label
        {
            Text = text,
            TextColor = SharedStyles.PrimaryTextColor,
            BackgroundColor = Color.Transparent,
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.NoWrap,
            Margin = SharedStyles.GetThicknessNone(),
            Padding = new Thickness(16, 16, 16, 8)
        };

        /// <summary>
        /// Horizontal strip used as a gap or thin divider, 1 unit tall. It stays transparent unless
        /// a color is given.
        /// </summary>
        public static StackLayout GetSpacerMicro(Color? color = null)
        {
            var spacer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = SharedStyles.GetThickness08( left: true,  right: true),
                Spacing = 0,
                HeightRequest = 1,
                BackgroundColor = Color.Transparent
            };
            // Only a supplied color replaces the transparent default, so null leaves the spacer
            // invisible.
            if (color.HasValue)
            {
                spacer.BackgroundColor = color.Value;
            }

            return spacer;
        }

        /// <summary>
        /// Same as GetSpacerMicro but 8 units tall.
        /// </summary>
        public static StackLayout GetSpacerSmall(Color? color = null)
        {
            var spacer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = SharedStyles.GetThickness08( left: true,  right: true),
                Spacing = 0,
                HeightRequest = 8,
                BackgroundColor = Color.Transparent
            };
            if (color.HasValue)
            {
                spacer.BackgroundColor = color.Value;
            }

            return spacer;
        }

        /// <summary>
        /// Same as GetSpacerMicro but 16 units tall.
        /// </summary>
        public static StackLayout GetSpacerMedium(Color? color = null)
        {
            var spacer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = SharedStyles.GetThickness08(left: true,  right: true),
                Spacing = 0,
                HeightRequest = 16,
                BackgroundColor = Color.Transparent
            };
            if (color.HasValue)
            {
                spacer.BackgroundColor = color.Value;
            }

            return spacer;
        }

        /// <summary>
        /// Same as GetSpacerMicro but 24 units tall.
        /// </summary>
        public static StackLayout GetSpacerLarge(Color? color = null)
        {
            var spacer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = SharedStyles.GetThickness08(  left: true,  right: true),
                Spacing = 0,
                HeightRequest = 24,
                BackgroundColor = Color.Transparent
            };
            if (color.HasValue)
            {
                spacer.BackgroundColor = color.Value;
            }

            return spacer;
        }

        /// <summary>
        /// Takes any height. With the defaults (null, 24), the result equals GetSpacerLarge.
        /// </summary>
        public static StackLayout GetSpacer(Color? color = null, int height = 24)
        {
            var spacer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = SharedStyles.GetThickness08(left: true,  right: true),
                Spacing = 0,
                HeightRequest = height,
                BackgroundColor = Color.Transparent
            };
            if (color.HasValue)
            {
                spacer.BackgroundColor = color.Value;
            }

            return spacer;
        }

        /// <summary>
        /// Defaults to BackgroundGrayColor and 1 unit tall, filling the available width.
        /// </summary>
        public static BoxView GetLineHorizontal(Color? color = null, int height = 1)
        {
            var line = new BoxView
            {
                Color = SharedStyles.BackgroundGrayColor,
                HeightRequest = height,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            if (color.HasValue)
            {
                line.Color = color.Value;
            }
            return line;
        }

        /// <summary>
        /// Defaults to SilverTsunami, unlike the gray of the horizontal line, and fills the
        /// available height.
        /// </summary>
        public static BoxView GetLineVertical(Color? color = null, int width = 1)
        {
            var line = new BoxView
            {
                Color = SharedStyles.SilverTsunami,
                WidthRequest = width,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            if (color.HasValue)
            {
                line.Color = color.Value;
            }
            return line;
        }


        /// <summary>
        /// Gets its font size through SharedStyles.GetFontSize rather than Device.GetNamedSize.
        /// Text wraps by word, and a heightRequest of 0 leaves the framework's default height.
        /// </summary>
        public static Label GetLabel(string text, NamedSize fontSize = NamedSize.Medium, int heightRequest = 0, Color? textColor = null, Color? backgroundColor = null)
        {
            // A missing background becomes Transparent here, so the .Value read below cannot fail
            // on null.
            backgroundColor ??= Color.Transparent;
            var lbl = new Label
            {
                BackgroundColor = backgroundColor.Value,
                TextColor = SharedStyles.PrimaryTextColor,
                Text = text,
                FontSize = SharedStyles.GetFontSize(fontSize, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            if (textColor.HasValue)
            {
                lbl.TextColor = textColor.Value;
            }
            if (heightRequest != 0)
            {
                lbl.HeightRequest = heightRequest;
            }
            return lbl;
        }

        /// <summary>
        /// FillAndExpand lets the label take the full row width, so End alignment places the text
        /// at the right edge.
        /// </summary>
        public static Label GetLabelRight(string text, NamedSize fontSize = NamedSize.Medium, int heightRequest = 0, Color? textColor = null, Color? backgroundColor = null, FontAttributes fontAttributes = FontAttributes.None)
        {
            var lbl = GetLabel(text, fontSize, heightRequest, textColor, backgroundColor);
            lbl.HorizontalTextAlignment = TextAlignment.End;
            lbl.HorizontalOptions = LayoutOptions.FillAndExpand;

            return lbl;
        }

        /// <summary>
        /// CenterAndExpand plus centered text keeps a wrapped text block centered in the remaining
        /// space.
        /// </summary>
        public static Label GetLabelCenter(string text, NamedSize fontSize = NamedSize.Medium, int heightRequest = 0, Color? textColor = null, Color? backgroundColor = null, FontAttributes fontAttributes = FontAttributes.None)
        {
            var lbl = GetLabel(text, fontSize, heightRequest, textColor, backgroundColor);
            lbl.HorizontalTextAlignment = TextAlignment.Center;
            lbl.HorizontalOptions = LayoutOptions.CenterAndExpand;

            return lbl;
        }

        /// <summary>
        /// Returns an entry with the correct colors
        /// </summary>
        public static Entry GetEntry() => new Entry
        {
            TextColor = SharedStyles.PrimaryTextColor,
            BackgroundColor = Color.Transparent,
            HeightRequest = 40,
        };

        /// <summary>
        /// Returns a square BoxView
        /// </summary>
        public static BoxView GetBox(Color c, int size) => new BoxView
        {
            Color = c,
            HeightRequest = size,
            WidthRequest = size,
        };

        /// <summary>
        /// Returns an ImageSource from an application image
        /// </summary>
        public static ImageSource LoadImageSource(string renritoImage)
        {
            // If FromFile returns null, a fixed fallback file name is used instead.
            var source = ImageSource.FromFile(renritoImage);
            if (source == null)
            {
                source = ImageSource.FromFile("ActionbarDialogTabs_default.png");
            }

            return source;
        }

        /// <summary>
        /// Returns an Image with CachedImageLoader from an application image
        /// </summary>
        public static CachedImage LoadImage(string renritoImage, double requestHeight = 0, double requestWidth = 0)
        {
            // FFImageLoading CachedImage, which caches decoded images, unlike the native Image
            // from LoadImage2.
            var image = new CachedImage
            {
                Margin = 0,
                Source = LoadImageSource(renritoImage),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };

            // Zero means no request, so the image sizes from its source with AspectFit.
            if (requestHeight != 0)
            {
                image.HeightRequest = requestHeight;
            }
            if (requestWidth != 0)
            {
                image.WidthRequest = requestWidth;
            }

            return image;
        }

        /// <summary>
        /// Returns an Image with native Image loader from an application image
        /// </summary>
        public static Image LoadImage2(string renritoImage, double requestHeight = 0, double requestWidth = 0)
        {
            // Same settings as LoadImage, but uses the platform's native image loading without
            // FFImageLoading caching.
            Image image = new Image
            {
                Source = LoadImageSource(renritoImage),
                Margin = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };

            if (requestHeight != 0)
            {
                image.HeightRequest = requestHeight;
            }
            if (requestWidth != 0)
            {
                image.WidthRequest = requestWidth;
            }

            return image;
        }

        /// <summary>
        /// On Android, the font is named by file and family separated by '#'. On iOS only the
        /// family name is used. Any other platform throws NotSupportedException, so every icon
        /// helper fails there.
        /// </summary>
        internal static string FontName
        {
            get
            {
                return Device.RuntimePlatform switch
                {
                    Device.Android => "Phont.ttf#Phont",
                    Device.iOS => "Phont",
                    _ => throw new NotSupportedException(),
                };
            }
        }


        /// <summary>
        /// Returns an icon as a "FontImageSource" type imagesource for use in TabbedPageMenueItems
        /// </summary>
        public static FontImageSource LoadIconAsSource(string icon, Color? color = null, double size = 24)
        {
            // With no color given, the glyph is drawn in PidgeonGray. The default size is 24.
            color ??= SharedStyles.PidgeonGray;
            return new FontImageSource { FontFamily = FontName, Glyph = icon, Size = size, Color = color.Value };
        }

        /// <summary>
        /// Returns an Image with a custom font icon
        /// </summary>
        public static Image LoadIconAsImage(string icon, Color? color = null, double size = 24)
        {
            // The default is applied before LoadIconAsSource is called, so the same PidgeonGray
            // rule holds for the image.
            color ??= SharedStyles.PidgeonGray;
            return new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = LoadIconAsSource(icon, color, size),
            };
        }

        /// <summary>
        /// Only wraps an existing source and centers it, with no font or color applied.
        /// </summary>
        public static Image LoadIconAsImage(ImageSource source)
        {
            return new Image
            {
                Source = source,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
        }

        /// <summary>
        /// Unlike the other icon helpers, it has no default color. Without one, the label keeps the
        /// framework's default text color.
        /// </summary>
        public static Label LoadIconAsLabel(string icon, Color? color = null, double size = 24)
        {
            Label label = new Label
            {
                FontFamily = FontName,
                FontSize = size,
                Text = icon,
            };

            if (color.HasValue)
                label.TextColor = color.Value;

            return label;
        }

        /// <summary>
        /// Named sizes are resolved per platform at runtime, so the exact value differs between
        /// Android and iOS.
        /// </summary>
        public static double GetFontsizeLarge()
        {
            return Device.GetNamedSize(NamedSize.Large, typeof(Label));
        }

        public static double GetFontsizeMedium()
        {
            return Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        }

        /// <summary>
        /// Same Small size that GetHeaderLabel uses for its text.
        /// </summary>
        public static double GetFontsizeSmall()
        {
            return Device.GetNamedSize(NamedSize.Small, typeof(Label));
        }
    }
}
