/*
 * Shows an error popup asking the user whether to send an error log, with its text and two
 * commands bound to the page itself. A one-shot timer opens the inner layout after construction.
 * Either command dismisses that layout and then pops the page from the popup stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPopup : PopupPage
    {
        public string Message { get; set; }
        public string AcceptButtonText { get; set; }
        public string DeclineButtonText { get; set; }

        public Command AcceptCommand { get; set; }
        public Command DeclineCommand { get; set; }

        public ErrorPopup()
        {
            InitializeComponent();
            AcceptCommand = new Command(async () =>
            {
                await SendReport();
            });

            DeclineCommand = new Command(async () =>
            {
                await ClosePopup();
            });

            AcceptButtonText = Resx.AppResources.AlertErrorLogSendLabel;
            DeclineButtonText = Resx.AppResources.AlertErrorLogIgnoreLabel;
            Message = Resx.AppResources.AlertErrorLogMessage;
            // Bound after the properties are filled, because they raise no change notifications
            // and later assignments would not reach the view.
            BindingContext = this;

            // Defers opening the layout by a tenth of a second instead of doing it inside the
            // constructor.
            Device.StartTimer(TimeSpan.FromSeconds(0.1), _ShowPopup);
        }

        private bool _ShowPopup()
        {
            popUpLayout.StaysOpen = true;
            popUpLayout.Show(false);
            // Returning false stops the timer, so the layout is opened only once.
            return false;
        }

        private async Task ClosePopup()
        {
            popUpLayout.Dismiss();
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async Task SendReport()
        {
            popUpLayout.Dismiss();
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            popUpLayout.Dismiss();
            // The layout is dismissed before the back press is handled further.
            return false;
        }
    }
}
