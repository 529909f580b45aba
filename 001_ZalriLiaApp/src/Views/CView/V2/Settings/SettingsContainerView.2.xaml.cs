using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Settings;
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.Lib.Models.MasterData;
using Syncfusion.XForms.Accordion;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    public partial class SettingsContainerView : ContentView
    {
        /// <summary>
        /// A send already in progress makes further presses return at once until the finally block
        /// clears this flag.
        /// </summary>
        private bool busy;
        private SettingsViewModel Model => BindingContext as SettingsViewModel;
        public SettingsContainerView(SettingsViewModel model)
        {
            // Bindings in the XAML need the view model present when InitializeComponent builds
            // them.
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
            // Editors load on expand and unload on collapse, keeping only the open group's
            // controls alive.
            var p = Accordion.Items[e.Index].Content as SettingsGroupContainer;
            p.Load();
        }

        private async void mainSettingsSend_tapped(object sender, EventArgs e)
        {
            if (busy)
                return;
            try
            {
                busy = true;
                var msg = AppResources.ConfirmRequest;
                var toSend = new List<ID4SettingsGroup>();
                // Each group is added at most once, because the inner loop breaks at its first
                // changed setting.
                foreach (var i in Model.SettingsGroups)
                    foreach (var x in i.Settings)
                        if (x.BaseModel != null && x.BaseModel.ValueChanged)
                        {
                            toSend.Add(i);
                            break;
                        }

                // Tapping Discard cancels; when no group changed, no prompt is shown and nothing
                // is sent.
                bool cancelled = toSend.Count > 0 ? !await Application.Current.MainPage.DisplayAlert(Model.Serial ?? "", msg, "OK", AppResources.lblDiscard) : false;
                if (cancelled)
                    return;

                foreach (var i in toSend)
                {
                    var buffer = i.GetBufferToSend();
                    // The first failed group stops the remaining sends; any exception is swallowed
                    // and busy still resets.
                    if (!await FlowHelper.SetSettingsAsync(((LibDynamicStructure)i.Structure).Obj, buffer, i.GroupName, Model.Device))
                        break;
                }
            }
            catch
            {
            }
            finally
            {
                busy = false;
            }
        }
    }
}
