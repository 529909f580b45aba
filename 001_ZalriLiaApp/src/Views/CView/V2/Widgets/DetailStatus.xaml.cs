/*
 * Content view whose tap handler pushes a warning popup onto the Rg.Plugins popup stack, but only
 * when its bound ID4Device has ShowWarningsInfo set.
 */
using System;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailStatus : ContentView
    { 
        public DetailStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler, so it is async void; the push is awaited here and not returned to the
        /// caller.
        /// </summary>
        private async void showInfo (object sender, EventArgs e)
        {
            // When the flag is false, nothing is shown.
            if ((BindingContext as ID4Device).ShowWarningsInfo)
                await PopupNavigation.Instance.PushAsync(new ID4PopUp(new WarningPopUpView()));
        }
    }
}
