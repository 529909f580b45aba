/*
 * Lets the user choose the app's display language and apply it. Changing the picker only records
 * the new index. Save compares it with the language in effect when the page opened; if it differs,
 * Save stores it, asks for confirmation, switches cultures and restarts at a login page. Otherwise
 * Save, like Discard, returns to the Devices page.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.Logon;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.UserData
{
    public partial class AppConfig : ContentPage
    {
        private AppViewModel _Model => BindingContext as AppViewModel;
        MainPage RootPage => Application.Current.MainPage as MainPage;

        Dictionary<string, byte> languages = new Dictionary<string, byte>();
        byte NewLang;
        byte OldLang;
        public AppConfig()
        {
            InitializeComponent();
            BindingContext = new AppViewModel();

            languages.Add("Italiano", (byte)Lib.LanguageTypes.I);
            languages.Add("English", (byte)Lib.LanguageTypes.GB);
            languages.Add("Français", (byte)Lib.LanguageTypes.F);
            languages.Add("Español", (byte)Lib.LanguageTypes.E);
            languages.Add("Deutsch", (byte)Lib.LanguageTypes.D);

            // Picker items follow the dictionary's insertion order, so the picker index, not the
            // dictionary value, is what gets tracked and saved.
            foreach (var key in languages.Keys) { Language.Items.Add(key); }
            // The handler is attached after this assignment, so setting the initial selection does
            // not fire it.
            Language.SelectedIndex = AppViewModel.CurrentLanguage;
            Language.SelectedIndexChanged += Language_SelectedIndexChanged;

            NewLang = AppViewModel.CurrentLanguage;
            OldLang = AppViewModel.CurrentLanguage;
        }

        private async System.Threading.Tasks.Task btnDiscard_ClickedAsync(object sender, EventArgs e)
        {
            await RootPage.NavigateFromMenu((int)Models.MenuItemType.Devices);
        }

        private void Language_SelectedIndexChanged(object sender, EventArgs e)
        {
            NewLang = (byte)Language.SelectedIndex;
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            if (NewLang != OldLang)
            {
                // The setting is stored before the prompt, so choosing Discard keeps it stored but
                // leaves the current culture and page as they are.
                await DatabaseHelper.SetEtcValueAsync("Language", (byte)Language.SelectedIndex);
                var change = await DisplayAlert(AppResources.WarningTitle, AppResources.AppRestart, "OK", AppResources.lblDiscard);
                if (change)
                {
                    AppViewModel.SetCurrentDefaultDeviceLanguage();
                    // The same culture goes to the UI thread, both resource classes and the
                    // persisted "Lang" property as its two-letter name.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = _Model.GetCultureInfo(); 
                    AppResources.Culture = _Model.GetCultureInfo();
                    EDCLabels.Culture = _Model.GetCultureInfo();
                    Application.Current.Properties["Lang"] = _Model.GetCultureInfo().TwoLetterISOLanguageName;
                    // it's easier to log off the user when changing language, than forcing to refresh all 
                    Application.Current.MainPage = new CustomNavigationPage(new LoginPage(AppViewModel.CurrentUser.Email));
                }
            }
            else { await RootPage.NavigateFromMenu((int)Models.MenuItemType.Devices); }
        }

        /// <summary>
        /// Leaves without saving.
        /// </summary>
        private async void btnDiscard_Clicked(object sender, EventArgs e)
        {
            await RootPage.NavigateFromMenu((int)Models.MenuItemType.Devices);
        }
    }
}
