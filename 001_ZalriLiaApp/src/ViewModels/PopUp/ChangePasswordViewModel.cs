/*
 * Sends a password change for the current user through IService, showing a loading dialog on the
 * main thread while the call runs. ChangePasswordAsync returns true only when the service reports
 * success. A call made while another is running, an exception or a failed reply all return false.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZalriLia.Lib.Models;
using ZalriLia.App.Interfaces;

namespace ZalriLia.App.ViewModels.PopUp
{
    public class ChangePasswordViewModel : DisplayAlertViewModel
    {

        /// <summary>
        /// A private guard separate from IsBusy; finally clears it, so the next call can run even
        /// after an exception.
        /// </summary>
        bool isBusy;

        public async Task<bool> ChangePasswordAsync(string oldPwd, string newPwd)
        {
            if (isBusy)
                return false;

            try
            {
                isBusy = true;
                Device.BeginInvokeOnMainThread(() => {
                    UserDialogs.Instance.ShowLoading(Resx.AppResources.lblLoading);
                });
                return (await DependencyService.Get<IService>().ChangePassword(oldPwd, newPwd, CurrentUser?.Token)).Success;
            }
            catch
            {
                return false;
            }
            finally
            {
                isBusy = false;
                Device.BeginInvokeOnMainThread(() => {
                    UserDialogs.Instance.HideLoading();
                });
            }
        }


    }
}
