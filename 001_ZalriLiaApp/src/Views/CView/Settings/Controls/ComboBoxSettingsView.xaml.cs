/*
 * Shows a setting as a label that turns into a Syncfusion combo box when tapped, and swaps back
 * once the drop-down closes. The base class gets the view model through GetInputModel, which also
 * keeps it for the event handlers below.
 */
using System;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComboBoxSettingsView : BaseInputView
    {
        /// <summary>
        /// Set only in GetInputModel, and the handlers read it, so they rely on that call having
        /// run first.
        /// </summary>
        ComboBoxViewModel _Model = null;

        public ComboBoxSettingsView(string parameter, LibMqttDataFromDevice structure, Byte firmware) : base(parameter, structure, firmware)
        {
            InitializeComponent();
            this.label.IsVisible = true;
            this.combobox.IsVisible = false;
            this.combobox.DropDownClosed += Combobox_DropDownClosed;
            // The undo image goes in column 0, row 1 of the grid.
            this.GridContainer.Children.Add(this.UndoImage, 0, 1);

        }

        protected override IBaseInputModel GetInputModel()
        {
            LibDataType selectedDataType = Structure.GetDataType(Parameter);
            // The structure's Obj field is cast to the default-topic enum the view model expects.
            _Model = new ComboBoxViewModel(selectedDataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, this.Structure);

            return _Model;

        }
        void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            ComboBoxItemView item = e.Value as ComboBoxItemView;
            _Model.Value = item.ItemValue;
        }
        private void Control_GetFocused(object sender, EventArgs e)
        {

            // When the setting is disabled, the read-only label stays in place.
            if (this._Model.Enabled)
            {
                this.combobox.IsVisible = true;
                this.combobox.IsFocused = true;
                this.label.IsVisible = false;
                // Opening the drop-down here lets a single tap both show the list and open it.
                this.combobox.IsDropDownOpen = true; 
            }
        }
        private void Combobox_DropDownClosed(object sender, EventArgs e)
        {
            this.combobox.IsVisible = false;
            this.label.IsVisible = true;
        }
    }
}
