/*
 * Provides shared Xamarin.Forms style values: theme-aware colors, icon and layout sizes, spacing
 * thickness helpers and font-size lookups. The theme comes from the IsDarkMode property, which
 * asks the registered IAppInfo service for the requested theme and caches the answer. The readonly
 * color fields read IsDarkMode once, when the class is first initialized, and never change after
 * that. Legacy properties map older names onto these colors, and the thickness helpers build
 * Thickness values from the spacing constants.
 */
using Xamarin.Essentials.Interfaces;
using System;
using Xamarin.Forms;

namespace SharedResources.Styles
{
    public static class SharedStyles
    {
        /// <summary>
        /// Variable that caches the dark mode. It is obtained from the requested theme of the app info service.
        /// On the page, all we should is to check whether it is a dark mode by calling SharedStyles.IsDarkMode.
        /// </summary>
        private static bool? isDarkMode = null;

        #region Color Variables
        /// <summary>
        /// Each color is chosen once, during type initialization, from IsDarkMode as it stands
        /// then. If IAppInfo is not registered yet, every field takes its light value and keeps it
        /// for the process lifetime.
        /// </summary>
        public static readonly Color MeaningOfLife = IsDarkMode? Color.FromHex("E0E0E0") :Color.FromHex("424242");
        /// <summary>
        /// Has no dark variant; the same value is used in both themes.
        /// </summary>
        public static readonly Color PidgeonGray = Color.FromHex("757575");
        public static readonly Color ClayGrey = IsDarkMode? Color.FromHex("424242"): Color.FromHex("E0E0E0");
        public static readonly Color SilverTsunami = IsDarkMode?Color.FromHex("121212"):Color.FromHex("EEEEEE");
        public static readonly Color FoggyMorning = IsDarkMode?Color.FromHex("1A1A1A"): Color.FromHex("F5F5F5");
        public static readonly Color DirtyWhite = IsDarkMode?Color.FromHex("1E1E1E"):Color.FromHex("FAFAFA");
        public static readonly Color SnowWhite = IsDarkMode?Color.FromHex("272727"):Color.FromHex("FFFFFF");
        public static readonly Color RenritoBlue = IsDarkMode?Color.FromHex("5F99CB"): Color.FromHex("004687");
        public static readonly Color BlueMonday = IsDarkMode?Color.FromHex("94C7DC"): Color.FromHex("0277BD");
        /// <summary>
        /// Eight-digit hex is ARGB, so the leading 1F sets alpha to 31/255, about 12%, which
        /// matches the suffix; the remaining six digits repeat BlueMonday.
        /// </summary>
        public static readonly Color BlueMonday12 = IsDarkMode?Color.FromHex("1F94C7DC"): Color.FromHex("1F0277BD");
        public static readonly Color MrBlueSky = IsDarkMode?Color.FromHex("292F32"):Color.FromHex("E0EEF7");
        /// <summary>
        /// Like PidgeonGray, this color does not depend on the theme.
        /// </summary>
        public static readonly Color VanillaIce = Color.FromHex("F2FAFD");
        public static readonly Color PayDayGreen = IsDarkMode?Color.FromHex("90BE6D"): Color.FromHex("689F38");
        public static readonly Color BananaYellow = IsDarkMode?Color.FromHex("F9C74F"): Color.FromHex("FDD835");
        public static readonly Color RoadConeOrange = IsDarkMode?Color.FromHex("F29444"): Color.FromHex("FF6F00");
        public static readonly Color TomatoRed = IsDarkMode?Color.FromHex("EB595B"): Color.FromHex("B71C1C");
        public static readonly Color GrannyPink = IsDarkMode?Color.FromHex("ED90C2"): Color.FromHex("C03585");
        public static readonly Color PurpleHaze = IsDarkMode?Color.FromHex("C18ACB"): Color.FromHex("BA68C8");
        public static readonly Color PurpleHaze38 = IsDarkMode?Color.FromHex("61C18ACB"): Color.FromHex("61BA68C8");
        public static readonly Color JackBlack = IsDarkMode?Color.FromHex("FFFFFF"): Color.FromHex("000000");
        /// <summary>
        /// The alpha prefixes give the suffix percentages: DE is 222/255 (about 87%), 99 is 153/255
        /// (60%), 61 is 97/255 (about 38%). In dark mode these become white at reduced opacity.
        /// </summary>
        public static readonly Color JackBlack87 = IsDarkMode?Color.FromHex("DEFFFFFF"): Color.FromHex("DE000000");
        public static readonly Color JackBlack60 = IsDarkMode?Color.FromHex("99FFFFFF"): Color.FromHex("99000000");
        public static readonly Color JackBlack38 = IsDarkMode?Color.FromHex("61FFFFFF"): Color.FromHex("61000000");
        public static readonly Color JackBlack12 = IsDarkMode?Color.FromHex("1FFFFFFF"): Color.FromHex("1F000000");
        /// <summary>
        /// These are the inverse of the JackBlack family: translucent white in light mode,
        /// translucent black in dark mode.
        /// </summary>
        public static readonly Color SnowWhite87 = IsDarkMode?Color.FromHex("DE000000"): Color.FromHex("DEFFFFFF");
        public static readonly Color SnowWhite60 = IsDarkMode?Color.FromHex("99000000"): Color.FromHex("99FFFFFF");
        public static readonly Color SnowWhite38 = IsDarkMode?Color.FromHex("61000000"): Color.FromHex("61FFFFFF");
        public static readonly Color SnowWhite12 = IsDarkMode?Color.FromHex("1F000000"): Color.FromHex("1FFFFFFF");
        #endregion

        /// <summary>
        /// The app theme color that can be configured individually.
        /// </summary>
        public static Color AppThemeColor { get; set; }  = RenritoBlue;

        #region IconSizes
        public const double IconSize16 = 16;
        public const double IconSize24 = 24;
        public const double IconSize48 = 48;
        public const double IconSize56 = 56;
        public const double IconSize64 = 64;
        public const double IconSize72 = 72;
        public const double IconSize96 = 96;
        public const double IconSize128 = 128;
        #endregion

        #region Global size variables
        public const int DefaultButtonHeight = 56;
        public const int ButtonCornerRadiusLarge = 50;
        public const int DefaultListItemHeight = 48;
        public const int DefaultHeaderHeight = 50;
        public const int DefaultHeaderSmallHeight = 30;
        public const int HeightSize3 = 48;
        public const int WidthSize4 = 56;
        public const int WidthSize5 = 64;
        public const int L1_ItemHeight = 64;
        /// <summary>
        /// Defined through L1_ItemHeight, so both heights stay equal at 64.
        /// </summary>
        public const int L2_ItemHeight = L1_ItemHeight;
        public const int L2_IconSize = 48;
        public const int L2_SmallIconSize = 16;
        public const int FontSize24 = 24;
        public const int FontSize48 = 48;

        public const int ThicknessNone = 0;
        public const int Thickness01 = 1;
        public const int Thickness02 = 2;
        public const int Thickness04 = 4;
        public const int Thickness08 = 8;
        public const int Thickness16 = 16;
        public const int Thickness24 = 24;
        public const int Thickness32 = 32;
        public const int Thickness40 = 40;
        public const int Thickness48 = 48;
        public const int Thickness56 = 56;
        public const int Thickness64 = 64;
        public const int Thickness72 = 72;
        public const int Thickness96 = 96;
        public const int Thickness128 = 128;

        #endregion

        /// <summary>
        /// Returns a font size for a named size of text
        /// </summary>
        /// <param name="size"></param>
        /// <param name="forControl"></param>
        /// <returns></returns>
        public static double GetFontSize(NamedSize size, Type forControl)
        {
            // Delegates directly to Device.GetNamedSize, so the result depends on the platform and
            // the control type passed in.
            return Device.GetNamedSize(size, forControl);
        }

        /// <summary>
        /// Uses Label as the control type when none is given.
        /// </summary>
        public static double GetFontSize(NamedSize size) => GetFontSize(size, typeof(Label));

        /// <summary>
        /// If the app color theme is dark theme.
        /// </summary>
        public static bool IsDarkMode
        {
            get
            {
                // The cache is filled only when the service is found. On the fallback path nothing
                // is stored, so the next call checks the service again.
                if (isDarkMode == null)
                {
                    // DependencyService.Get is called twice, once for this check and once to read
                    // RequestedTheme.
                    if (DependencyService.Get<IAppInfo>() != null)
                    {
                        // Only AppTheme.Dark counts as dark; any other requested theme yields
                        // false.
                        isDarkMode = Xamarin.Forms.DependencyService.Get<IAppInfo>().RequestedTheme == Xamarin.Essentials.AppTheme.Dark;
                    }
                    else
                    {
                        // With no IAppInfo registered, light mode is reported. Color fields
                        // initialized during such a call keep their light values even if a later
                        // call returns true.
                        return false;
                    }
                }

                return isDarkMode.Value;
            }
        }

        #region obsolete variables - don't use this anymore, it's here for outdated downstream projects
        /// <summary>
        /// App background color of all pages
        /// </summary>
        public static Color BackgroundGrayColor => FoggyMorning;
        /// <summary>
        /// App background color of all pages
        /// </summary>
        public static Color BackgroundColor => SnowWhite;
        /// <summary>
        /// App background color, layer 3 for navigation bar color, tab strip background color etc.
        /// </summary>
        public static Color BackgroundLayer3 => SilverTsunami;
        /// <summary>
        /// Tabbar Background color
        /// </summary>
        public static Color TabbarBackgroundColor => SnowWhite;

        /// <summary>
        /// Navigation Bar Text Color
        /// </summary>
        public static Color NavigationBarTextColor => Color.FromHex("DEFFFFFF");
        /// <summary>
        /// Navigation Bar Content Color where back/close buttons are placed.
        /// </summary>
        public static Color NavigationBarContentColor => Color.FromHex("DEFFFFFF");

        public static Color NavigationBarBackgroundColor
        {
            get
            {
                // In light mode this follows the configurable AppThemeColor. In dark mode it uses
                // SnowWhite, which is 272727 at that point.
                if (!IsDarkMode)
                    return SharedStyles.AppThemeColor;
                else
                    return SnowWhite;
            }
        }
        #region Fonts Colors
        /// <summary>
        /// Tracks the theme through JackBlack87: black at 87% opacity in light mode, white at 87%
        /// in dark mode.
        /// </summary>
        public static Color PrimaryTextColor => JackBlack87;
        public static Color PrimaryTextColorLight => SnowWhite87;

        /// <summary>
        /// Unlike PrimaryTextColor, this and the next color are fixed hex values and do not switch
        /// with the theme.
        /// </summary>
        public static Color PrimaryTextColorPermanent => Color.FromHex("DE000000");
        public static Color PrimaryTextColorLightPermanent => Color.FromHex("DEFFFFFF");


        public static Color SecondaryTextColor => JackBlack60;
        #endregion
        /// <summary>
        /// Shadow color of certain elements in the page
        /// </summary>
        public static Color ShadowColor => Color.FromHex("1F000000");
        /// <summary>
        /// Color of layout/any separator on the page
        /// </summary>
        public static Color SpacingGrayColor => JackBlack12;
        #endregion

        #region Thickness Variations functions
        public static Thickness GetThickness04(bool left = true, bool top = true, bool right = true, bool bottom = true)
        {
            // Each flag picks either the constant or 0 for that side, in Thickness order left,
            // top, right, bottom. For example, GetThickness04(top: false) yields (4, 0, 4, 4).
            return new Thickness(left?Thickness04:0 , top?Thickness04:0, right?Thickness04:0, bottom?Thickness04:0);
        }

        public static Thickness GetThickness08(bool left = true, bool top = true, bool right = true, bool bottom = true)
        {
            // Same pattern with 8, so GetThickness08(left: false, right: false) gives (0, 8, 0,
            // 8).
            return new Thickness(left ? Thickness08 : 0, top ? Thickness08 : 0, right ? Thickness08 : 0, bottom ? Thickness08 : 0);
        }

        public static Thickness GetThickness16(bool left = true, bool top = true, bool right = true, bool bottom = true)
        {
            // With all defaults every side is 16, giving uniform padding.
            return new Thickness(left ? Thickness16 : 0, top ? Thickness16 : 0, right ? Thickness16 : 0, bottom ? Thickness16 : 0);
        }

        public static Thickness GetThickness32(bool left = true, bool top = true, bool right = true, bool bottom = true)
        {
            // Passing false for every flag gives all zeros, the same as GetThicknessNone.
            return new Thickness(left ? Thickness32 : 0, top ? Thickness32 : 0, right ? Thickness32 : 0, bottom ? Thickness32 : 0);
        }

        public static Thickness GetThickness48(bool left = true, bool top = true, bool right = true, bool bottom = true)
        {
            // Same per-side selection, using Thickness48.
            return new Thickness(left ? Thickness48 : 0, top ? Thickness48 : 0, right ? Thickness48 : 0, bottom ? Thickness48 : 0);
        }

        public static Thickness GetThickness64(bool left = true, bool top = true, bool right = true, bool bottom = true)
        {
            // Same per-side selection, using Thickness64.
            return new Thickness(left ? Thickness64 : 0, top ? Thickness64 : 0, right ? Thickness64 : 0, bottom ? Thickness64 : 0);
        }

        public static Thickness GetThicknessNone()
        {
            // Equivalent to passing ThicknessNone for all four sides.
            return new Thickness(0,0,0,0);
        }
        #endregion
    }
}
