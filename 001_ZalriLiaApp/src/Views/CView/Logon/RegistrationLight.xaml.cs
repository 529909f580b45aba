/*
 * A registration view that builds its own view model as binding context when constructed, and lets
 * callers hide the social sign-in button grid.
 */
using System;
using ZalriLia.App.ViewModels.Logon;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Logon
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationLight : ContentView
    {
        /// <summary>
        /// Yields null if the binding context is later replaced by an object of another type.
        /// </summary>
        public RegistrationLightViewModel Model => BindingContext as RegistrationLightViewModel;

        public RegistrationLight()
        {
            InitializeComponent();
            BindingContext = new RegistrationLightViewModel();
        }

        public void HideSocialButton()
        {
            gridSocialButton.IsVisible = false;
        }

        void SocialIcon_Tapped(object sender, EventArgs e)
        {
        }
    }
}
