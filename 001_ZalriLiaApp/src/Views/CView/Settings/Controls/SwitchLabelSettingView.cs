/*
 * Builds a settings row that shows an on/off parameter as text: a separator line, a title label,
 * and a label reading the localized Enabled or Disabled string. GetInputModel creates a
 * SwitchViewModel and stores it in _Model. The constructor reads that model for the title, the
 * colours and the starting Value, so _Model must exist before the constructor body runs. After
 * construction, _Model_PropertyChanged rewrites the label whenever the model raises a change.
 */
using System;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using SkiaSharp;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
	public class SwitchLabelSettingView : BaseInputView
	{
		/// <summary>
		/// Assigned by GetInputModel, then read by both the constructor and the change handler.
		/// </summary>
		private SwitchViewModel _Model;
		public Label EditControl;
		private Grid container;


		public SwitchLabelSettingView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
		{
			EditControl = new Label();
			this.BackgroundColor = Color.Transparent;
			this.container = new Grid()
			{
				Padding = new Thickness(10, 4, 10, 2),
				RowSpacing = 0,
			};
			this.container.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(0, GridUnitType.Auto)
			});
			this.container.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(90, GridUnitType.Star)
			});
			this.container.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(40, GridUnitType.Star)
			});
			this.container.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(40, GridUnitType.Absolute)
			});
			// Both rows have fixed heights of 2 and 30 with no row spacing. Adding the padding of
			// 4 on top and 2 on the bottom makes the row 38 units tall.
			this.container.RowDefinitions.Add(new RowDefinition
			{
				Height = 2
			});
			this.container.RowDefinitions.Add(new RowDefinition
			{
				Height = 30
			});

			var separatorView = new BoxView()
			{
				BackgroundColor = AppThemeView.LinesColor,
			};
			UIHelper.AddChild(this.container, separatorView, 0, 0, 1, 4);
			separatorView.SetBinding(BoxView.IsVisibleProperty, nameof(_Model.LineVisible));

			var titleLabel = new Label()
			{
				Text = this._Model.Title,
				FontSize = this._Model.TextSmall,
				TextColor = this._Model.SecondaryColor,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			UIHelper.AddChild(this.container, titleLabel, 1, 1, 1, 1);



			EditControl = new Label()
			{
				FontSize = this._Model.TextSmall - 2,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				BackgroundColor = Color.Transparent,
                TextColor = _Model.TextColor
			};

            // The initial text is taken from Value once, at construction. If the resource string
            // is null, the ?. operator leaves Text null instead of throwing.
            if (this._Model.Value)
            {
                EditControl.Text = AppResources.Enabled?.ToUpper();
            }
            else
            {
                EditControl.Text = AppResources.Disabled?.ToUpper();
            }

			UIHelper.AddChild(this.container, EditControl, 1, 1, 1, 2);



            // The view subscribes to the model's changes here and never unsubscribes.
            _Model.PropertyChanged += _Model_PropertyChanged;

			this.Content = this.container;

		}

        /// <summary>
        /// This handler fires for every property the model reports, not only Value, and re-reads
        /// Value each time. The label is updated inside InvokeOnMainThreadAsync because the change
        /// may be raised off the UI thread.
        /// </summary>
        private async void _Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			await Device.InvokeOnMainThreadAsync(() => {
                if (_Model.Value)
                {
                    EditControl.Text = AppResources.Enabled;
                }
                else
                {
                    EditControl.Text = AppResources.Disabled;
                }
			});
        }

        /// <summary>
        /// Looks up the data type for Parameter and casts Structure.Obj to the topic enum. The new
        /// model is kept in _Model for the constructor and the handler to use.
        /// </summary>
        protected override IBaseInputModel GetInputModel()
		{
			var dataType = Structure.GetDataType(Parameter);
			this._Model = new SwitchViewModel(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure);
			return this._Model;
		}

	}
}
