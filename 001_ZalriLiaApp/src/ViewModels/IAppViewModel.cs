/*
 * Shared appearance and language contract for view models: frame visibility, palette colors, image
 * names, font sizes and the current language.
 */
using ZalriLia.App.Interfaces;
using System.Drawing;
using System.Globalization;
using Color = System.Drawing.Color;

namespace ZalriLia.App.ViewModels
{
    public interface IAppViewModel
    {
        bool VisibleFrame { get; set; }

        //parte in comune colori
        Color TitleSetupBackGround { get; }

        /// <summary>
        /// These colors are System.Drawing.Color, unlike the Xamarin.Forms colors in StatusColor
        /// and IParameterViewModel, so the two kinds cannot be used interchangeably.
        /// </summary>
        Color MainBackgroundColor { get; }
        Color MainTextColor { get; }
        Color TextColor { get; }
        Color MenuTextColor { get; }
        Color LoginButtonColor { get; }
        Color LoginBorderColor { get; }
        Color TitleColor { get; }
        Color SubTitleColor { get; }
        Color PlaceholderColor { get; }
        Color SecondaryColor { get; }
        Color PointerColor { get; }
        Color BusyIndicatorColor { get; }

        // Image
        string SVGUnselected { get; }

        string SVGSelected { get; }

        //change font size
        int TextBoxSize { get; }
        int TitleSize { get; }
        int BigChartValueSize { get; }
        int LittleChartValueSize { get; }
        int SubTitleSize { get; }
        int MenuItemSize { get; }
        int TextSize { get; }

        int TextSmall { get; }

        int TextCombo { get; }

        int SettingValueSize { get; }

        /// <summary>
        /// GetCultureInfo and SetLanguage take no arguments, so the language they act on comes from
        /// the implementing object's state.
        /// </summary>
        byte Language { get; set; }

        CultureInfo GetCultureInfo();

        void SetLanguage();
    }
}
