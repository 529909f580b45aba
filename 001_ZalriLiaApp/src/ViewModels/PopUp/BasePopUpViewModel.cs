/*
 * Base for popup view models. It keeps a popup type, a title and a list of items, and offers one
 * command per answer button: Ok, Cancel, Yes, No, Send and Start. Each command stores its answer
 * in ReturnValue and then pops the top popup through PopupNavigation, so ReturnValue holds the
 * chosen answer once the popup has closed.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalriLia.App.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.PopUp
{
    public abstract class BasePopUpViewModel : AppViewModel
    {
        public EnumPopUpType PopUpType { get; set; }

        /// <summary>
        /// The collection reports its own adds and removes; RefreshPopUpList raises PropertyChanged
        /// for the whole property, which those item notifications do not do.
        /// </summary>
        public ObservableCollection<IPopUpListItem> PopUpList { get; set; } = new ObservableCollection<IPopUpListItem>();
        private string _Title;
        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        /// <summary>
        /// A public field rather than a property: it raises no change notification and keeps the
        /// enum's default value until a command runs.
        /// </summary>
        public EnumPopUpAnswer ReturnValue;

        public BasePopUpViewModel(EnumPopUpType popType)
        {
            PopUpType = popType;
            OkCommand = new Command(async () =>
            {
                await ClosePopUp(EnumPopUpAnswer.Ok);
            });

            CancelCommand = new Command(async () =>
            {
                await ClosePopUp(EnumPopUpAnswer.Cancel);
            });

            YesCommand = new Command(async () =>
            {
                await ClosePopUp(EnumPopUpAnswer.Yes);
            });

            NoCommand = new Command(async () =>
            {
                await ClosePopUp(EnumPopUpAnswer.No);
            });

            SendCommand = new Command(async () =>
            {
                await ClosePopUp(EnumPopUpAnswer.Send);
            });

            StartCommand = new Command(async () =>
            {
                await ClosePopUp(EnumPopUpAnswer.Start);
            });
        }

        public void RefreshPopUpList()
        {
            OnPropertyChanged("PopUpList");
        }

        private async Task ClosePopUp(EnumPopUpAnswer outputType)
        {
            // The answer is stored before PopAsync, so it is already in place when the popup is
            // removed.
            ReturnValue = outputType;
            await PopupNavigation.Instance.PopAsync(true);
        }

        public ICommand OkCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }
        public ICommand YesCommand { get; protected set; }
        public ICommand NoCommand { get; protected set; }
        public ICommand SendCommand { get; protected set; }
        public ICommand StartCommand { get; protected set; }

    }
}
