/*
 * Popup page that prompts the user to enter a code, filling its message and its accept and decline
 * button captions from localized resources when it is constructed.
 */
using ZalriLia.App.Resx;
using Rg.Plugins.Popup.Pages;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendCodePopUp : PopupPage
    {
        #region Commands and properties and fields
        public string Message { get; set; }

        public string AcceptButtonText { get; set; }

        public string DeclineButtonText { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public Command AcceptCommand { get; set; }

        public Command DeclineCommand { get; set; }

        #endregion

        public SendCodePopUp()
        {
            InitializeComponent();
            Message = AppResources.InsertCode;
            AcceptButtonText = AppResources.Send;
            DeclineButtonText = AppResources.Cancel;
        }
    }
}
