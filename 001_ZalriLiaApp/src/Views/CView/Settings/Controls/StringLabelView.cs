/*
 * Builds one read-only row of a device settings screen: a grid holding a thin separator line, a
 * title label and a label that shows the parameter's current value. GetInputModel creates a
 * StringViewModel and stores it in _Model. The constructor body then reads that model's title,
 * font size and colour, so _Model must already be set by the time the body runs. The separator's
 * visibility and the value text are bound by property name, so they track whatever object is the
 * view's binding context.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
	public class StringLabelView: BaseInputView
	{
		protected override IBaseInputModel GetInputModel()
		{
			// The data type is looked up for this view's parameter and passed into the model,
			// along with the structure's Obj cast to the topic enum.
			var dataType = Structure.GetDataType(Parameter);
			this._Model = new StringViewModel(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure);
			return this._Model;
		}

		/// <summary>
		/// Set only in GetInputModel; the constructor dereferences it for Title, TextSmall and
		/// SecondaryColor.
		/// </summary>
		StringViewModel _Model;
		private Grid container;


		public StringLabelView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
		{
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
			// The columns are Auto, 90 star, 40 star and a fixed 40. The two star columns split
			// whatever width is left in a 90:40 ratio, so 260 units left gives 180 and 80.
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
			// The binding path is just the string "LineVisible", so it resolves against the
			// binding context and not against _Model directly.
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


			{
				var bindingLayout = new StackLayout()
				{
					Padding = 0,
					Orientation = StackOrientation.Horizontal,
					Spacing = 3,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.End,
				};

				// This label is sized two units below the title, so with a TextSmall of 14 the
				// value shows at 12.
				var editControl = new Label()
				{
					FontSize = this._Model.TextSmall - 2,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					BackgroundColor = Color.Transparent,
				};
				// The value text is bound rather than copied, so it updates when Value changes.
				editControl.SetBinding(Label.TextProperty, nameof(_Model.Value));
				bindingLayout.Children.Add(editControl);
				bindingLayout.BackgroundColor = Color.Transparent;

				this.container.Children.Add(bindingLayout, 1, 2);
			}

			this.Content = this.container;

		}


	}
}
