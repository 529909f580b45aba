/*
 * Runs a registration step that blocks progress until the user accepts the terms. Tapping the
 * accept button flips a private flag and recolours the button to match. The continue handler reads
 * that flag and either opens the registration data page or shows an alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Resx;

namespace ZalriLia.App.Views.Logon
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationWizardPage : ContentPage
    {
        #region Attributes

        /// <summary>
        /// Starts false, so Continue is blocked until the accept button has been tapped an odd
        /// number of times.
        /// </summary>
        bool _CheckSelected;

        #endregion

        #region Constructors

        public RegistrationWizardPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            this.BindingContext = new AppViewModel();
        }

        #endregion

        #region Events

        void btnContinue_Clicked(System.Object sender, System.EventArgs e)
        {
            if (_CheckSelected)
            {
                this.Navigation.PushAsync(new RegistrationDataPage());
            }
            else
            {
                DisplayAlert(AppResources.AlertAttentionLabel, AppResources.lblTermsRequired, "OK");
            }
        }

        void btnAcceptPolicy_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Each tap inverts the flag, so a second tap withdraws acceptance.
                _CheckSelected = !_CheckSelected;
                if (_CheckSelected)
                {
                    btnAcceptPolicy.BackgroundColor = Color.FromHex("#44A3D4");
                }
                else
                {
                    btnAcceptPolicy.BackgroundColor = Color.Transparent;
                }
            }
            catch (Exception ex)
            {
                // Any exception is passed to LogHelper instead of leaving the event handler.
                LogHelper.ShowReportError(ex);
            }
        }

        #endregion

    }
}
