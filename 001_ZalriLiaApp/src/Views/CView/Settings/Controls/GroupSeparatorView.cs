/*
 * Draws a non-editable header row. The parameter string is shown as centred text on a 30-unit band
 * painted in the app's placeholder colour. The row has no input model, so GetInputModel returns
 * null.
 */
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.CView.Common;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class GroupSeparatorView : BaseInputView
    {
        public string Text { get; private set; }

        Grid container;

        public GroupSeparatorView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
        {
            // Text must be assigned before InitComponents, because the label copies it once
            // instead of binding to it.
            Text = parameter;
            InitComponents();
        }

        void InitComponents()
        {
            container = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // A single fixed-height row; the one implicit column stretches across the padded
            // width.
            container.RowDefinitions.Add(new RowDefinition
            {
                Height = 30
            });

            Label text = new Label
            {
                Text = Text,
                FontSize = AppViewModel.SubTitleSizeStatic,
                TextColor = AppViewModel.MainBackgroundColorStatic,
                BackgroundColor = AppViewModel.PlaceholderColorStatic,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            UIHelper.AddChild(container, text, 0, 0, 1, 1);

            Content = container;
        }

        /// <summary>
        /// Returns null because the separator holds no value to edit.
        /// </summary>
        protected override IBaseInputModel GetInputModel()
        {
            return null;
        }
    }
}
