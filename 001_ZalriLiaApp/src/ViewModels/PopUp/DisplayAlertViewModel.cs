/*
 * Backs a yes/cancel popup. YesCommand records true and CancelCommand records false in
 * ReturnValue, and then each pops the top popup.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.PopUp
{
    public class DisplayAlertViewModel : AppViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        public ICommand YesCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }

        public bool ReturnValue;

        public DisplayAlertViewModel()
        {
            YesCommand = new Command(async () =>
            {
                await ClosePopUp(true);
            });

            CancelCommand = new Command(async () =>
            {
                await ClosePopUp(false);
            });
        }

        /// <summary>
        /// ReturnValue is written before PopAsync; it stays false until a command has run, so
        /// closing the popup any other way reads as false.
        /// </summary>
        private async Task ClosePopUp(bool outputType)
        {
            ReturnValue = outputType;
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
