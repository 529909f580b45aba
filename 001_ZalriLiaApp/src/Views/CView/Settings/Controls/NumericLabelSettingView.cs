/*
 * Shows one numeric setting as a read-only row: a title on the left and the model's ValueToShow on
 * the right, with no tap handling and no picker. GetInputModel builds a NumericViewModel whose
 * generic type matches the parameter's declared data type, and the constructor then reads that
 * model for colours, sizes and the title.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels.Devices.Settings;
using System;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Forms;
using ZalriLia.Lib.API;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class NumericLabelSettingView : BaseInputView
    {
        public Label EditControl;

        private INumericViewModel _Model;

        private Grid container;

        /// <summary>
        /// Exposes the model through its interface, since the concrete generic type is chosen at
        /// run time.
        /// </summary>
        public INumericViewModel NumericModel => _Model;

        public NumericLabelSettingView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
        {
            EditControl = new Label();
            // _Model is read here, so it must already be set before this constructor body runs.
            BackgroundColor = _Model.MainBackgroundColor;
            container = new Grid { Padding = new Thickness(10, 0, 10, 0), RowSpacing = 0, ColumnSpacing = 0 };
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(90, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = 1 });
            // There are two fixed rows of 30; the title spans both, and the value sits in column 1
            // of the second row.
            container.RowDefinitions.Add(new RowDefinition() { Height = 30 });
            container.RowDefinitions.Add(new RowDefinition() { Height = 30 });
            Label label = new Label { Text = _Model.Title, FontSize = _Model.TextSmall, LineBreakMode = LineBreakMode.WordWrap, TextColor = _Model.TextColor, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            UIHelper.AddChild(container, label, 0, 0, 1, 2);
            StackLayout stackLayout = new StackLayout { Padding = 0, Orientation = StackOrientation.Horizontal, Spacing = 3, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.End };
            stackLayout.BackgroundColor = _Model.MainBackgroundColor;
            Label labelWithNoChild = new Label { FontSize = _Model.TextSmall, TextColor = _Model.TextColor, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.EndAndExpand, BackgroundColor = Color.Transparent };
            // Like the entry view, the label keeps its own width while ScreenWidth is not known yet.
            if (UIHelper.ScreenWidth.HasValue && !_Model.IsComboBox)
            {
                labelWithNoChild.WidthRequest = UIHelper.ScreenWidth.Value / 2;
            }
            else if (UIHelper.ScreenWidth.HasValue)
            {
                labelWithNoChild.WidthRequest = UIHelper.ScreenWidth.Value * 0.8;
            }
            labelWithNoChild.TextColor = _Model.TextColor;
            labelWithNoChild.SetBinding(Label.TextProperty, new Binding("ValueToShow"));

            stackLayout.Children.Add(labelWithNoChild);
            stackLayout.BackgroundColor = Color.Transparent;
            container.Children.Add(stackLayout, 1, 1);
            Content = container;
        }

        /// <summary>
        /// Maps UINT8 to byte, UInt16 to ushort, Int8 to sbyte and Int16 to short, and maps the
        /// three floating types to double.
        /// </summary>
        protected override IBaseInputModel GetInputModel()
        {
            var dataType = Structure.GetDataType(Parameter);

            var t = dataType.ParameterType;
            if (t == EnumDataTypes.UINT8)
            {
                _Model = new NumericViewModel<byte>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
            }
            else if (t == EnumDataTypes.UInt16)
            {
                _Model = new NumericViewModel<ushort>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
            }
            else if (t == EnumDataTypes.Int8)
            {
                _Model = new NumericViewModel<sbyte>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
            }
            else if (t == EnumDataTypes.Int16)
            {
                _Model = new NumericViewModel<short>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
            }
            else if (t == EnumDataTypes.Float || t == EnumDataTypes.FloatPoint || t == EnumDataTypes.Double)
            {
                _Model = new NumericViewModel<double>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
            }

            // For any other data type no branch runs, so _Model is returned unchanged.
            return _Model;
        }
    }
}
