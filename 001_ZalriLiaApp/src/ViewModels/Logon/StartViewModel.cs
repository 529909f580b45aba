/*
 * Adds no members to AppViewModel; it only gives the start page a view model type of its own.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZalriLia.Lib.Models;
using ZalriLia.App.Interfaces;

namespace ZalriLia.App.ViewModels.Logon
{
    public class StartViewModel : AppViewModel
    {
        public StartViewModel()
        {
        }

    }
}
