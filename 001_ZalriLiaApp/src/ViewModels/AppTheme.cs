/*
 * Supplies the app's theme and shared view-model state: colors parsed from hex strings in
 * Resx.AppTheme, text sizes that depend on whether the device is a phone, and a byte form of
 * colors in RGB. AppThemeView gives static Xamarin.Forms colors, brushes and double sizes.
 * AppViewModel repeats many of them as System.Drawing.Color and int, adds instance sizes lowered
 * by TextReduction, and caches a scaled status-bar height. The language byte lives in
 * Lib.APIHelper: SetCurrentDefaultDeviceLanguage seeds it, the constructor overrides it from
 * CurrentUser, and SetLanguage turns it into the thread's UI culture.
 */
using System;

namespace ZalriLia.App.ViewModels
{
    /// <summary>
    /// Every getter here parses its hex string again on each read, so nothing is cached and each
    /// call builds a fresh value.
    /// </summary>
    public static class AppThemeView
    {   
        public static string SVGSelectedHex => ZalriLia.App.Resx.AppTheme.SVGSelectedColorHex;
        /// <summary>
        /// A fixed literal rather than a Resx.AppTheme entry, so it does not follow the resource
        /// theme; LinesColor is the same.
        /// </summary>
        public static Xamarin.Forms.Color ComboBoxBackGround => Xamarin.Forms.Color.FromHex("#193454");
        public static Xamarin.Forms.Color TextColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.MainTextColorHex);
        public static Xamarin.Forms.Color SubtitleColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.SubTitleColorHex);
        public static Xamarin.Forms.Color MainBackgroundColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.MainBackgroundColorHex);
        public static Xamarin.Forms.Color MainMenuBackgroundColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.MainMenuBackgroundColorHex);
        public static Xamarin.Forms.Color MenuTextColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.MenuTextColorHex);
        public static Xamarin.Forms.Color LoginButtonColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.LoginButtonColorHex);
        public static Xamarin.Forms.Color LoginBorderColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.LoginBorderColorHex);
        public static Xamarin.Forms.Color TitleColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.TitleColorHex);
        public static Xamarin.Forms.Color IrrigationColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex);
        public static Xamarin.Forms.Color AlarmColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.AlarmColorHex);
        public static Xamarin.Forms.Color WarningsColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.WarningsColorHex);
        public static Xamarin.Forms.Color LinesColor => Xamarin.Forms.Color.FromHex("#244165");
        public static Xamarin.Forms.Color PlaceholderColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.PlaceholderColorHex);
        public static Xamarin.Forms.Color ControlsBackgroundColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.ControlsBackgroundColorHex);
        public static Xamarin.Forms.Color SecondaryColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.SecondaryColorHex);
        public static Xamarin.Forms.Color PointerColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.PointerColorHex);
        public static Xamarin.Forms.Color BusyColor => Xamarin.Forms.Color.FromHex(Resx.AppTheme.BusyColorHex);
        /// <summary>
        /// The outer status circle is 8 larger than the inner one: 18 on a phone (10+8) and 22
        /// otherwise (14+8).
        /// </summary>
        public static double CircleStatusExternalSize => (VerySmallTextSize + 8);
        public static double CircleStatusInternalSize => VerySmallTextSize;
        /// <summary>
        /// Each read builds a new SolidColorBrush, so two reads give two distinct brush objects.
        /// </summary>
        public static Xamarin.Forms.Brush SecondayColorBrush => new Xamarin.Forms.SolidColorBrush(SecondaryColorStatic);
        public static Xamarin.Forms.Brush MainColorBrush => new Xamarin.Forms.SolidColorBrush(MainBackgroundColorStatic);
        public static Xamarin.Forms.Brush ControlColorBrush => new Xamarin.Forms.SolidColorBrush(ControlsBackgroundColorStatic);
        /// <summary>
        /// The phone value is used only when Device.Idiom is Phone; tablets, desktops and every
        /// other idiom take a value 4 larger, while the chart sizes are the same on all devices.
        /// </summary>
        public static double VerySmallTextSize => IsPhone ? 10 : 14;
        public static double SmallTextSize => IsPhone ? 13 : 17;
        public static double NormalTextSize => IsPhone ? 15 : 19;
        public static double TitleSize => IsPhone ? 20 : 24;
        public static double BigChartValueSize => 38;
        public static double LittleChartValueSize => 16;
        public static double SubTitleSize => IsPhone ? 16 : 20;
        public static double MenuItemSize => IsPhone ? 16 : 20;
        public static double DefaultTextSize => IsPhone ? 16 : 20;
        public static bool IsPhone => Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone;
    }

    /// <summary>
    /// Holds a color as three 0..255 bytes, built from doubles such as the scaled channels in
    /// ControlsBackgroundColorRGB.
    /// </summary>
    public struct RGB
    {
        /// <summary>
        /// Example: (127.5, 255, 300) gives R=127, G=255, B=255.
        /// </summary>
        public RGB(double r, double g, double b)
        {
            // Values of 255 or more become 255. Values below 255 are truncated by the byte cast.
            R = r < 255 ? (byte)r : (byte)255;
            G = g < 255 ? (byte)g : (byte)255;
            B = b < 255 ? (byte)b : (byte)255;
        }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    /// <summary>
    /// Much of the state here is static, so language, current user, status-bar cache and frame
    /// events are shared by every instance.
    /// </summary>
    public class AppViewModel : Models.BaseModel, IAppViewModel
    {
        /// <summary>
        /// Cache for StatusBarHeight2, shared by all instances; zero means it has not been computed
        /// yet.
        /// </summary>
        static int _StatusBarHeight = 0;
        public const int _MIN_BAR_HEIGHT = 40;
        /// <summary>
        /// Resolves the platform IStatusBar service on each read and returns its raw height,
        /// neither scaled nor cached.
        /// </summary>
        public int StatusBarHeight => Xamarin.Forms.DependencyService.Get<Interfaces.IStatusBar>().GetHeight();
        /// <summary>
        /// Scale for the raw status-bar height: 0.8 on iOS phones, 0.7 on Android phones, 1 on
        /// phones of any other platform, because the switch falls through to the last return, and 2
        /// on any non-phone idiom.
        /// </summary>
        public virtual double StatusBarRate()
        {
            if (IsPhone)
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    case Xamarin.Forms.Device.iOS:
                        return 0.8;
                    case Xamarin.Forms.Device.Android:
                        return 0.7;
                }
            else
                return 2;

            return 1;
        }
        public int StatusBarHeight2
        {
            get
            {
                // Once computed, the cache is at least 40, so this test passes on every later read
                // and the platform service is asked only once per process.
                if (_StatusBarHeight > 0)
                    return _StatusBarHeight;
                // Example: an Android phone reporting 24 gives 24*0.7=16.8, cast to 16, then
                // raised to 40; a tablet reporting 30 gives 60.
                _StatusBarHeight = (int)(StatusBarHeight * StatusBarRate());
                if (_StatusBarHeight < _MIN_BAR_HEIGHT) _StatusBarHeight = _MIN_BAR_HEIGHT;
                return _StatusBarHeight;
            }
        }
        /// <summary>
        /// Static events let code without an instance reach every subscribed view model; only
        /// instances built on Android subscribe, so on other platforms ShowVisibleFrame and
        /// HideVisibleFrame change nothing.
        /// </summary>
        static event EventHandler ShowFrame;
        static event EventHandler HideFrame;
        /// <summary>
        /// The sender is a new object and the args are empty; the handlers below use neither.
        /// </summary>
        public static void ShowVisibleFrame() => ShowFrame?.Invoke(new object(), new EventArgs());
        public static void HideVisibleFrame() => HideFrame?.Invoke(new object(), new EventArgs());
        bool _VisibleFrame;
        public bool VisibleFrame { get => _VisibleFrame; set => SetProperty(ref _VisibleFrame, value, nameof(VisibleFrame)); }
        /// <summary>
        /// Static, so one user serves all instances; the constructor reads its Language, so it has
        /// to be set before a view model is created for that language to be applied.
        /// </summary>
        internal static Storage.User CurrentUser { get; set; }
        public static string MainBackgroundColorHex => Resx.AppTheme.MainBackgroundColorHex;
        public static string MainTextColorHex => Resx.AppTheme.MainTextColorHex;
        public static string MenuTextColorHex => Resx.AppTheme.MenuTextColorHex;
        public static string TitleColorHex => Resx.AppTheme.TitleColorHex;
        public static string SubTitleColorHex => Resx.AppTheme.SubTitleColorHex;
        public static string PlaceholderColorHex => Resx.AppTheme.PlaceholderColorHex;
        public static string ControlsBackgroundColorHex => Resx.AppTheme.ControlsBackgroundColorHex;
        public static string SecondaryColorHex => Resx.AppTheme.SecondaryColorHex;
        public static string InfoBoxColorHex => Resx.AppTheme.InfoBoxColorHex;
        public static string LoginButtonColorHex => Resx.AppTheme.LoginButtonColorHex;
        public static string LoginBorderColorHex => Resx.AppTheme.LoginBorderColorHex;
        public static string SVGUnselectedHex => Resx.AppTheme.DefaultImageDisabledHex;

        /// <summary>
        /// Color.FromHex gives channels in the 0..1 range, so they are scaled to 0..255 for RGB.
        /// </summary>
        public static RGB ControlsBackgroundColorRGB
        {
            get
            {
                // FromHex gives a channel such as 0.5, which scales to 127.5 and becomes 127 in
                // RGB; a full channel of 1.0 gives 255.
                var _color = Xamarin.Forms.Color.FromHex(ControlsBackgroundColorHex);
                return new RGB(_color.R * 255, _color.G * 255, _color.B * 255);
            }
        }
        /// <summary>
        /// Same scaling as ControlsBackgroundColorRGB, applied to the main text color.
        /// </summary>
        public static RGB ControlsTextColorRGB
        {
            get
            {
                var _color = Xamarin.Forms.Color.FromHex(MainTextColorHex);
                return new RGB(_color.R * 255, _color.G * 255, _color.B * 255);
            }
        }
        public static string SVGSelectedHex => Resx.AppTheme.SVGSelectedColorHex;
        /// <summary>
        /// These System.Drawing.Color properties take the Xamarin.Forms.Color from FromHex through
        /// an implicit conversion and are parsed again on every read.
        /// </summary>
        public static System.Drawing.Color TextColorStatic => Xamarin.Forms.Color.FromHex(MainTextColorHex);
        public static System.Drawing.Color SubtitleColorStatic => Xamarin.Forms.Color.FromHex(SubTitleColorHex);
        public static System.Drawing.Color MainBackgroundColorStatic => Xamarin.Forms.Color.FromHex(MainBackgroundColorHex);
        public static System.Drawing.Color MainMenuBackgroundColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.MainMenuBackgroundColorHex);
        public static System.Drawing.Color MenuTextColorStatic => Xamarin.Forms.Color.FromHex(MenuTextColorHex);
        public static System.Drawing.Color LoginButtonColorStatic => Xamarin.Forms.Color.FromHex(LoginButtonColorHex);
        public static System.Drawing.Color LoginBorderColorStatic => Xamarin.Forms.Color.FromHex(LoginBorderColorHex);
        public static System.Drawing.Color TitleColorStatic => Xamarin.Forms.Color.FromHex(TitleColorHex);
        public static System.Drawing.Color IrrigationColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex);
        public static System.Drawing.Color AlarmColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.AlarmColorHex);
        public static System.Drawing.Color WarningsColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.WarningsColorHex);
        /// <summary>
        /// A plain auto-property with no theme default, unlike the colors around it.
        /// </summary>
        public static System.Drawing.Color RowColor { get; set; }
        public static System.Drawing.Color PlaceholderColorStatic => Xamarin.Forms.Color.FromHex(PlaceholderColorHex);
        public static System.Drawing.Color ControlsBackgroundColorStatic => Xamarin.Forms.Color.FromHex(ControlsBackgroundColorHex);
        public static System.Drawing.Color SecondaryColorStatic => Xamarin.Forms.Color.FromHex(SecondaryColorHex);
        public static System.Drawing.Color PointerColorStatic => Xamarin.Forms.Color.FromHex(Resx.AppTheme.PointerColorHex);
        /// <summary>
        /// Integer copies of the AppThemeView sizes, with no TextReduction; the instance sizes
        /// further down subtract it.
        /// </summary>
        public static int TitleSizeStatic => IsPhone ? 20 : 24;
        public static int BigChartValueSizeStatic => 38;
        public static int LittleChartValueSizeStatic => 16;
        public static int SubTitleSizeStatic => IsPhone ? 16 : 20;
        public static int MenuItemSizeStatic => IsPhone ? 16 : 20;
        public static int TextSizeStatic => IsPhone ? 16 : 20;
        public static double TextSizeDouble => TextSizeStatic;

        public System.Drawing.Color TitleSetupBackGround => Xamarin.Forms.Color.FromHex(Resx.AppTheme.TitleSetupBackground);

        /// <summary>
        /// Instance colors repeat the static ones, so they are reachable as ordinary properties of
        /// a binding context.
        /// </summary>
        public System.Drawing.Color MainBackgroundColor => Xamarin.Forms.Color.FromHex(MainBackgroundColorHex);
        public System.Drawing.Color MainTextColor => Xamarin.Forms.Color.FromHex(MainTextColorHex);
        public System.Drawing.Color TextColor => MainTextColor;
        public System.Drawing.Color MenuTextColor => Xamarin.Forms.Color.FromHex(MenuTextColorHex);
        public System.Drawing.Color LoginButtonColor => Xamarin.Forms.Color.FromHex(LoginButtonColorHex);
        public System.Drawing.Color LoginBorderColor => Xamarin.Forms.Color.FromHex(LoginBorderColorHex);
        public System.Drawing.Color TitleColor => Xamarin.Forms.Color.FromHex(TitleColorHex);
        public System.Drawing.Color SubTitleColor => Xamarin.Forms.Color.FromHex(SubTitleColorHex);
        public System.Drawing.Color PlaceholderColor => Xamarin.Forms.Color.FromHex(PlaceholderColorHex);
        public System.Drawing.Color SecondaryColor => Xamarin.Forms.Color.FromHex(SecondaryColorHex);
        public System.Drawing.Color PointerColor => Xamarin.Forms.Color.FromHex(Resx.AppTheme.PointerColorHex);
        public System.Drawing.Color ControlsBackgroundColor => ControlsBackgroundColorStatic;
        /// <summary>
        /// Takes IrrigationBoxColorHex from the theme.
        /// </summary>
        public System.Drawing.Color BusyIndicatorColor => Xamarin.Forms.Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex);
        public string SVGUnselected => SVGUnselectedHex;
        public string SVGSelected => SVGSelectedHex;
        /// <summary>
        /// Equals the 40-unit minimum status-bar height.
        /// </summary>
        public int TextBoxSize => _MIN_BAR_HEIGHT;
        public static bool IsPhone => Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone;
        /// <summary>
        /// With the default TextReduction of 2, TitleSize is 18 on a phone and 22 otherwise, and
        /// TextSize is 14 or 18.
        /// </summary>
        public int TitleSize => (IsPhone ? 20 : 24) - TextReduction;
        public int BigChartValueSize => 38;
        public int LittleChartValueSize => 16;
        public int SubTitleSize => (IsPhone ? 16 : 20) - TextReduction;
        public int MenuItemSize => (IsPhone ? 16 : 20) - TextReduction;
        public int TextSize => (IsPhone ? 16 : 20) - TextReduction;
        public int TextSmall => (IsPhone ? 16 : 20) - TextReduction;
        /// <summary>
        /// TextReduction is taken off both inside TextSmall and again here: 16-2-2-2=10 on a phone
        /// and 20-2-2-2=14 otherwise.
        /// </summary>
        public int TextCombo => TextSmall - 2 - TextReduction;
        /// <summary>
        /// A public field per instance; changing it shifts every reduced size of that instance
        /// only.
        /// </summary>
        public int TextReduction = 2;
        public int SettingValueSize => TextSmall;
        /// <summary>
        /// Passes through to the static CurrentLanguage, so setting it on one instance changes the
        /// language that all instances see.
        /// </summary>
        public byte Language { get => CurrentLanguage; set => CurrentLanguage = value; }
        public static byte CurrentLanguage
        {
            // Backed by Lib.APIHelper.CurrentLanguage; when that nullable has no value, GB is
            // reported, but nothing is stored.
            get => Lib.APIHelper.CurrentLanguage.HasValue ? Lib.APIHelper.CurrentLanguage.Value : (byte)Lib.LanguageTypes.GB;
            set => Lib.APIHelper.CurrentLanguage = value;
        }
        /// <summary>
        /// Loads the stored language choice, or on first run derives one from the device culture
        /// and stores it.
        /// </summary>
        public static void SetCurrentDefaultDeviceLanguage()
        {
            // 255 is the default returned when the Language key is absent, so a stored 255 is
            // handled the same as no stored value.
            var _Default = Helpers.DatabaseHelper.GetEtcValue<byte>("Language", 255);
            if (_Default == 255)
            {
                // Only the two-letter name counts, so fr-CA and fr-FR both give F; any language
                // outside these five, such as pt, falls back to GB.
                switch (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "it": //italian
                        CurrentLanguage = (byte)Lib.LanguageTypes.I;
                        break;
                    case "en": //english
                        CurrentLanguage = (byte)Lib.LanguageTypes.GB;
                        break;
                    case "fr": //french
                        CurrentLanguage = (byte)Lib.LanguageTypes.F;
                        break;
                    case "es": //spanish
                        CurrentLanguage = (byte)Lib.LanguageTypes.E;
                        break;
                    case "de": //german
                        CurrentLanguage = (byte)Lib.LanguageTypes.D;
                        break;
                    default: //english
                        CurrentLanguage = (byte)Lib.LanguageTypes.GB;
                        break;
                }
                // Because the derived choice is stored, later starts take the else branch and keep
                // it even if the device culture changes.
                Helpers.DatabaseHelper.SetEtcValue("Language", CurrentLanguage);
            }
            else
                CurrentLanguage = _Default;
        }

        // User Map Type
        public static Xamarin.Forms.Maps.MapType UserMapType
        {
            get
            {
                try
                {
                    // The default text is the enum name Street, returned when the key is absent.
                    var _value = Helpers.DatabaseHelper.GetEtcValue("MapType", $"{Xamarin.Forms.Maps.MapType.Street}");
                    // Empty or unparsable stored text gives Street; Enum.TryParse also accepts
                    // numeric text, so a stored number is parsed as well.
                    if (!string.IsNullOrEmpty(_value) && Enum.TryParse(_value, out Xamarin.Forms.Maps.MapType _MapType))
                        return _MapType;
                    else
                        return Xamarin.Forms.Maps.MapType.Street;
                }
                catch
                {
                    // An exception while reading the store also gives Street instead of reaching
                    // the caller.
                    return Xamarin.Forms.Maps.MapType.Street;
                }
            }
            // Stores the enum name, the same form the getter parses back.
            set => Helpers.DatabaseHelper.SetEtcValue("MapType", $"{value}");
        }

        /// <summary>
        /// The build string from Xamarin.Essentials, with the prefix Rel.
        /// </summary>
        public string CurrentVersion => $"Rel. {Xamarin.Essentials.VersionTracking.CurrentBuild}";
        public System.Globalization.CultureInfo GetCultureInfo()
        {
            // GB maps to en-us, and any unknown byte also ends in en-us.
            switch (Language)
            {
                case (byte)Lib.LanguageTypes.I:
                    return new System.Globalization.CultureInfo("it-it");
                case (byte)Lib.LanguageTypes.GB:
                    return new System.Globalization.CultureInfo("en-us");
                case (byte)Lib.LanguageTypes.F:
                    return new System.Globalization.CultureInfo("fr-fr");
                case (byte)Lib.LanguageTypes.E:
                    return new System.Globalization.CultureInfo("es-es");
                case (byte)Lib.LanguageTypes.D:
                    return new System.Globalization.CultureInfo("de-de");
                default: //english
                    return new System.Globalization.CultureInfo("en-us");
            }
        }
        public void SetLanguage()
        {
            var culture = GetCultureInfo();
            // Only the UI culture of the calling thread changes, which drives resource lookup;
            // CurrentCulture, used for number and date formatting, stays as it was.
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
        }
        public AppViewModel()
        {
            byte _lang;
            // A user language that does not parse as a byte is ignored, leaving the shared
            // language and UI culture untouched; when it parses, every new instance applies it
            // again.
            if (CurrentUser != null && byte.TryParse(CurrentUser.Language, out _lang))
            {
                CurrentLanguage = _lang;
                SetLanguage();
            }
            // Only Android instances subscribe, so on other platforms VisibleFrame changes only
            // when it is set directly.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                ShowFrame += AppViewModel_ShowFrame;
                HideFrame += AppViewModel_HideFrame;
            }
        }

        /// <summary>
        /// One static raise reaches every subscribed instance, and each sets its own VisibleFrame.
        /// </summary>
        private void AppViewModel_HideFrame(object sender, EventArgs e)
        {
            VisibleFrame = false;
        }

        private void AppViewModel_ShowFrame(object sender, EventArgs e)
        {
            VisibleFrame = true;
        }
    }
}
