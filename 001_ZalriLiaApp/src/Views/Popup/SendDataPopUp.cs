/*
 * Popup page that hosts a SendView, sized to 70% of the screen width and a fixed 120 units high,
 * and passes the view's timer start and its ongoing state through to callers.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Views.CView.Common;
using Rg.Plugins.Popup.Pages;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SendDataPopUp : PopupPage
    {
        private SendView sendView;

        /// <summary>
        /// Example: on a screen 400 units wide, this gives 280.
        /// </summary>
        public double PopUpWidth => UIHelper.ScreenWidth.Value * 0.7;

        public double PopUpHeight => 120;

        public async Task<bool> StartTimerAsync()
        {
            // With no view, this returns false without awaiting anything.
            if (sendView == null)
                return false;
            return await sendView.StartAsync();
        }

        /// <summary>
        /// False when there is no view; otherwise this is the view's own flag.
        /// </summary>
        public bool OnGoing => sendView != null && sendView.OnGoing;


        public SendDataPopUp(string title = null)
        {
            WidthRequest = PopUpWidth;
            HeightRequest = PopUpHeight;

            StackLayout stackLayout = new StackLayout();

            sendView = new SendView(title);
            stackLayout.Children.Add(sendView);

            Content = sendView;
        }
    }
}
