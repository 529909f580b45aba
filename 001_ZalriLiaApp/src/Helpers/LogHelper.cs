/*
 * Reports an exception to App Center Crashes, then shows the error popup. Any failure in either
 * step is swallowed, and callers do not wait for it.
 */
using System;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;

namespace ZalriLia.App.Helpers
{
    class LogHelper
    {
        internal static async void ShowReportError(Exception err)
        {
            try
            {
                Crashes.TrackError(err);
                await PopupNavigation.Instance.PushAsync(new Views.Popup.ErrorPopup(), true);
            }
            catch { }
        }
    }
}
