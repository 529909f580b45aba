/*
 * Hosts a settings accordion bound to a SettingsViewModel, loading each group's content as its
 * panel expands and unloading it after it collapses. The send handler collects every group with at
 * least one changed setting and asks for confirmation. It then sends each group's buffer to the
 * device in turn, stopping at the first failure. A busy flag drops taps while a send is running.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Settings;
using ZalriLia.App.Views.CView.Settings.Controls;
using Syncfusion.XForms.Accordion;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsContainerView : ContentView
    {
        private bool busy;
        private SettingsViewModel Model => BindingContext as SettingsViewModel;
        public SettingsContainerView(SettingsViewModel model)
        {
            // Assigned before InitializeComponent so the XAML bindings resolve against the model
            // as they are created.
            BindingContext = model;
            InitializeComponent();
            Accordion.Expanding += Accordion_Expanding;
            Accordion.Collapsed += Accordion_Collapsed;

        }

        private void Accordion_Collapsed(object sender, ExpandedAndCollapsedEventArgs e)
        {
            var p = Accordion.Items[e.Index].Content as SettingsGroupContainer;
            p.unload();
        }

        private void Accordion_Expanding(object sender, ExpandingAndCollapsingEventArgs e)
        {
            var p = Accordion.Items[e.Index].Content as SettingsGroupContainer;
            p.Load();
        }

        private async void mainSettingsSend_tapped(object sender, EventArgs e)
        {
            // Ignores a repeated tap while an earlier send is still awaiting.
            if (busy)
                return;
            try
            {
                busy = true;
                var msg = AppResources.ConfirmRequest;
                var toSend = new List<ID4SettingsGroup>();
                foreach (var i in Model.SettingsGroups)
                    foreach (var x in i.Settings)
                        if (x.BaseModel != null && x.BaseModel.ValueChanged)
                        {
                            toSend.Add(i);
                            // Leaves the inner loop so a group with several changed settings is
                            // added only once.
                            break;
                        }

                // DisplayAlert returns true for OK, so choosing Discard cancels. With nothing
                // changed there is no prompt, and the send loop below runs zero times.
                bool cancelled = toSend.Count > 0 ? !await Application.Current.MainPage.DisplayAlert(Model.Serial ?? "", msg, "OK", AppResources.lblDiscard) : false;
                if (cancelled)
                    return;

                foreach (var i in toSend)
                {
                    var buffer = i.GetBufferToSend();
                    // A false result stops the loop, so later groups are not sent.
                    if (!await FlowHelper.SetSettingsAsync(i.Structure.Obj, buffer, i.GroupName, Model.Device))
                        break;
                }
            }
            catch (Exception ee)
            {
                LogHelper.ShowReportError(ee);
            }
            finally
            {
                // Reset in finally so the flag clears after an exception, a cancel or an early
                // exit.
                busy = false;
            }
        }
    }
}
