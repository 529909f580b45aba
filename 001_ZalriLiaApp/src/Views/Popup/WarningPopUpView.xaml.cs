/*
 * Popup listing the warnings of the device shown on DeviceDetailPage. Building the view model
 * fills the list from WarningsList and subscribes to that device's run payload event. Each payload
 * refills the list and runs OkCommand once the device reports no warnings. Dispose detaches the
 * handler.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.PopUp;
using ZalriLia.App.Views.CView.Common;
using ZalriLia.App.Views.Devices.V2;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ZalriLia.App.Views.Popup
{
    public partial class WarningPopUpView : BasePopUpView, IDisposable
    {
        #region Constructors 

        public WarningPopUpView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        protected override BasePopUpViewModel GetViewModel()
        {
            var result = new DisplayPopUpViewModel
            {
                Title = Resx.AppResources.WarningTitle,
            };
            // A subscription is added each time the view model is built; Dispose removes one.
            DeviceDetailPage.CurrentDevice.RunPayloadReceivedEvent += CurrentDevice_RunPayloadReceivedEvent;
            result.PopUpList = new ObservableCollection<IPopUpListItem>();
            foreach (var item in DeviceDetailPage.CurrentDevice.WarningsList)
            {
                result.PopUpList.Add(item);
            }

            return result;
        }

        private void CurrentDevice_RunPayloadReceivedEvent(object sender, EventArgs e)
        {
            var device = sender as ID4Device;
            if (device != null)
            {
                // When Warnings is false the popup is confirmed through OkCommand, but the list
                // below is still rebuilt.
                if (!device.Warnings)// There is no wanning
                {
                    PopUpViewModel.OkCommand?.Execute(null);
                }

                PopUpViewModel.PopUpList = new ObservableCollection<IPopUpListItem>();
                // The list is read from DeviceDetailPage.CurrentDevice, not from sender.
                foreach (var item in DeviceDetailPage.CurrentDevice.WarningsList)
                {
                    PopUpViewModel.PopUpList.Add(item);
                }
                // The collection is replaced rather than edited, so RefreshPopUpList is called
                // after it is filled.
                PopUpViewModel.RefreshPopUpList();
            }
        }

        /// <summary>
        /// Called once the popup has closed: the closed popup no longer follows the device.
        /// </summary>
        public void Dispose()
        {
            if (DeviceDetailPage.CurrentDevice != null)
                DeviceDetailPage.CurrentDevice.RunPayloadReceivedEvent -= CurrentDevice_RunPayloadReceivedEvent;
        }
        #endregion

    }
}
