/*
 * Shows one text setting as a row with a separator line, a title label, a tappable value label and
 * an undo image, bound to a StringViewModel created in GetInputModel. Tapping the value opens an
 * Acr.UserDialogs prompt filled with the current value. A confirmed, non-empty answer is
 * upper-cased, written back to the model and followed by CheckChanges.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class StringEntryView : BaseInputView
    {
        private void SetFocus()
        {
            // Disabled settings ignore the tap, so no prompt appears.
            if (_Model.Enabled)
            {
                var config = new Acr.UserDialogs.PromptConfig();
                config.CancelText = Resx.AppResources.Cancel;
                config.InputType = Acr.UserDialogs.InputType.Name;
                // The prompt limits input to the model's Lenght.
                config.MaxLength = _Model.Lenght;
                config.Message = _Model.Title;
                config.SetText(_Model.Value);
                config.OkText = "OK";
                config.Placeholder = _Model.Value;
                config.Title = Resx.AppResources.ChangeProgramName;

                config.OnAction = _PromptAction;
                Acr.UserDialogs.UserDialogs.Instance.Prompt(config);
            }
        }

        private void _PromptAction(Acr.UserDialogs.PromptResult obj)
        {
            // Cancel or an empty entry leaves the model untouched; confirming "abc" stores "ABC".
            if (obj.Ok && !string.IsNullOrEmpty(obj.Value))
            {
                var stringaupper = (obj.Value ?? "").ToUpper();
                if (!string.IsNullOrEmpty(stringaupper))
                {
                    _Model.Value = stringaupper;
                    _Model.CheckChanges();
                }

            }
        }

        /// <summary>
        /// The constructor, the prompt setup and the prompt callback all read this instance.
        /// </summary>
        private ZalriLia.App.ViewModels.Devices.Settings.StringViewModel _Model;

        protected override IBaseInputModel GetInputModel()
        {
            var type = Structure.GetDataType(Parameter);
            // Takes the data type for Parameter from Structure and casts Structure.Obj to the
            // topic enum before building the model.
            _Model = new ViewModels.Devices.Settings.StringViewModel(type, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure);
            return _Model;
        }

        public Command SetFocusCommand;

        Grid container;

        /// <summary>
        /// The body reads _Model without assigning it, so GetInputModel must already have run by
        /// the time this code executes.
        /// </summary>
        public StringEntryView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
        {
            container = new Grid() { Padding = new Thickness(10, 4, 10, 2), RowSpacing = 0 };
            SetFocusCommand = new Command(() => { SetFocus(); });
            // One auto-sized column, then 90 and 60 star shares that split the remaining width 3:2
            // (300 left gives 180 and 120), then a fixed 40-wide column.
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(90, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            // A 2-high row for the separator line sits above the 35-high content row.
            container.RowDefinitions.Add(new RowDefinition() { Height = 2 });
            container.RowDefinitions.Add(new RowDefinition() { Height = 35 });
            BoxView line = new BoxView() { BackgroundColor = AppThemeView.LinesColor };
            UIHelper.AddChild(container, line, 0, 0, 1, 4);
            line.SetBinding(BoxView.IsVisibleProperty, "LineVisible");
            Label lbl = new Label();
            lbl.Text = _Model.Title;
            lbl.FontSize = AppThemeView.SmallTextSize;
            lbl.TextColor = AppThemeView.SecondaryColorStatic;
            lbl.HorizontalTextAlignment = TextAlignment.Start;
            lbl.VerticalTextAlignment = TextAlignment.Center;
            UIHelper.AddChild(container, lbl, 1, 1, 1, 1);
            Label lblvalue = new Label();
            lblvalue.FontSize = _Model.SettingValueSize;
            lblvalue.HorizontalTextAlignment = TextAlignment.End;
            lblvalue.VerticalTextAlignment = TextAlignment.Center;
            lblvalue.HorizontalOptions = LayoutOptions.EndAndExpand;
            lblvalue.BackgroundColor = Color.Transparent;
            // The value label takes half the screen width, or 80 percent for combo boxes, so a
            // 400-wide screen gives 200 or 320; no width is requested when ScreenWidth is unknown.
            if (UIHelper.ScreenWidth != null && !_Model.IsComboBox)
                lblvalue.WidthRequest = UIHelper.ScreenWidth.Value / 2;
            else if (UIHelper.ScreenWidth != null)
                lblvalue.WidthRequest = UIHelper.ScreenWidth.Value * 0.8;
            lblvalue.TextColor = AppThemeView.TextColorStatic;
            lblvalue.SetBinding(Label.TextProperty, "Value");
            // A single tap runs SetFocusCommand, which opens the edit prompt.
            lblvalue.GestureRecognizers.Add(new TapGestureRecognizer() { NumberOfTapsRequired = 1, BindingContext = this, Command = SetFocusCommand });
            UIHelper.AddChild(container, lblvalue, 1, 2, 1, 1);
            UIHelper.AddChild(container, UndoImage, 1, 0, 1, 1);
            Content = container;
        }
    }
}
