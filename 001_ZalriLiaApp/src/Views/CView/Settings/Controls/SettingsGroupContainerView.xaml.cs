/*
 * Hosts one settings group bound to the model passed in, and sends that group's values to the
 * device when the send control is tapped. The tap handler looks through the group's input views
 * for pending edits and asks for confirmation only if it finds one. It then builds the buffer from
 * the model and passes it to FlowHelper with the group's object, name and device.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsGroupContainerView : ContentView
    {
        #region Properties and commands

        ID4SettingsGroup Model => BindingContext as ID4SettingsGroup;
        /// <summary>
        /// Set while a send is running, so repeated taps are ignored until the finally block clears
        /// it.
        /// </summary>
        bool busy = false;
        #endregion

        #region Constructor

        public SettingsGroupContainerView (ID4SettingsGroup model)
        {
            BindingContext = model;
            InitializeComponent ();
        }

        #endregion

        #region utility

        async void mainSettingsSend_tapped (object sender, EventArgs e)
        {
            if (busy)
                return;
            try
            {
                busy = true;
                string confirmRequest = AppResources.ConfirmRequest;

                bool someChanges = false;
                // Stops at the first input view whose model reports a changed value; views without
                // a model are skipped.
                foreach (BaseInputView set in Model.Settings)
                {
                    if (set.BaseModel != null && set.BaseModel.ValueChanged)
                    {
                        someChanges = true;
                        break;
                    }
                }
                // Choosing the discard button makes DisplayAlert return false and cancels the
                // send; with no pending changes the send goes ahead without asking.
                if (someChanges && !await Application.Current.MainPage.DisplayAlert(Model.ID4Device.Serial ?? "", confirmRequest, "OK", AppResources.lblDiscard))
                    return;
                var buff = Model.GetBufferToSend();
                await FlowHelper.SetSettingsAsync(Model.Structure.Obj, buff, Model.GroupName, Model.ID4Device);
            }
            catch
            {
                // Any failure is swallowed here, and finally still resets busy so later taps work.
                return;
            }
            finally
            {
                busy = false;
            }
        }
        #endregion



    }
}
