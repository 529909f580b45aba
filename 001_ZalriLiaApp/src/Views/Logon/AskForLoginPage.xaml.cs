using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Logon;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.Lib;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace ZalriLia.App.Views.Logon
{
    /// <summary>
    /// Classe per la gestione della prima videata x utenti non loggati
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskForLoginPage : ContentPage
    {
        /// <summary>
        /// Dizionario nome visualizzato x lingue - chiave
        /// </summary>
        Dictionary<string, byte> languages = new Dictionary<string, byte>();

        /// <summary>
        /// Costruttore
        /// </summary>
        public AskForLoginPage()
        {
            // Shell
            NavigationPage.SetHasNavigationBar(this, false);

            // InitializeComponent
            InitializeComponent();

            // Binding Context
            this.BindingContext = new StartViewModel();

            // lingue
            this.languages.Add("Italiano", (byte)LanguageTypes.I);
            // Each entry is added in display order, and the picker lists the names in this order.
            this.languages.Add("English", (byte)LanguageTypes.GB);
            this.languages.Add("Français", (byte)LanguageTypes.F);
            this.languages.Add("Español", (byte)LanguageTypes.E);
            this.languages.Add("Deutsch", (byte)LanguageTypes.D);

            // Inserimento voci nella picker
            foreach (string key in this.languages.Keys)
                this.Language.Items.Add(key);

            // SelectedIndexChanged
            this.Language.SelectedIndexChanged += Language_SelectedIndexChanged;

            // SelectedIndex
            this.Language.SelectedIndex = AppViewModel.CurrentLanguage;
        }
        /// <summary>
        /// Scelta lingua
        /// </summary>
        private async void Language_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This is the StartViewModel created in the constructor, and the handler depends on it
            // being there.
            var model = base.BindingContext as StartViewModel;

            // Viene impostata la label del pulsante per Login
            await Device.InvokeOnMainThreadAsync(() =>
            {
                // The picker position is stored as the language code, so the order of entries
                // added above must match the numeric LanguageTypes values, starting from zero.
                model.Language = (byte)this.Language.SelectedIndex;
                model.SetLanguage();
                // The captions come from x:Static in the XAML, which is read only when the page
                // loads, so they are reassigned here after the language changes.
                btnLogin.Text = AppResources.lblLogin;
                btnRegister.Text = AppResources.lblRegister;
            });

            // Salvataggio lngua scelta x app
            await DatabaseHelper.SetEtcValueAsync("Language", model.Language);
        }
        /// <summary>
        /// Imposta se fare animazione di connessione perdura
        /// </summary>
        /// <returns></returns>
        bool _DoAnimation()
        {
            return false;
        }

        /// <summary>
        /// login da db o x la prima volta
        /// </summary>
        void btnLogin_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LoginPage(null));
        }
        /// <summary>
        /// Registrtazione da db o x la prima volta
        /// </summary>
        void btnRegister_Clicked(object sender, EventArgs e)
        {
            // The navigation task is not awaited, so the handler returns before the page is shown.
            Navigation.PushAsync(new RegistrationWizardPage());
        }
    }
}
