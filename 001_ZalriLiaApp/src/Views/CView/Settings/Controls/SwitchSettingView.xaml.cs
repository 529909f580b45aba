/*
 * Settings row that edits one device parameter with a Syncfusion switch. The constructor builds
 * the layout, places the undo image and attaches On and Off visual states. These states swap the
 * switch's colors between the irrigation and secondary theme colors. GetInputModel creates the
 * SwitchViewModel from the parameter's data type, the structure's topic and the firmware.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public partial class SwitchSettingView : BaseInputView
    {
        private SwitchViewModel _Model;
        public SwitchSettingView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
        {
            InitializeComponent();
            // The undo image goes into column 0, row 1 of the grid, aligned to the start of that
            // cell.
            UndoImage.HorizontalOptions = LayoutOptions.Start;
            GridContainer.Children.Add(UndoImage, 0, 1);

            // The checked state uses the irrigation color. The thumb size follows the default text
            // size, and the track is 2 units taller than the thumb and 30 wide.
            var onStyle = new DefaultSwitchSettings<OnState>
            {
                ThumbBorderColor = AppThemeView.IrrigationColorStatic,
                ThumbColor = AppThemeView.TextColorStatic,
                TrackBorderColor = AppThemeView.IrrigationColorStatic,
                TrackColor = AppThemeView.IrrigationColorStatic,
                BusyIndicatorColor = AppThemeView.IrrigationColorStatic,
                ThumbHeightRequest = AppThemeView.DefaultTextSize,
                ThumbWidthRequest = AppThemeView.DefaultTextSize,
                TrackHeightRequest = AppThemeView.DefaultTextSize + 2,
                TrackWidthRequest = 30,
            };

            var offStyle = new DefaultSwitchSettings<OffState>
            {
                ThumbBorderColor = AppThemeView.SecondaryColorStatic,
                ThumbColor = AppThemeView.TextColorStatic,
                TrackBorderColor = AppThemeView.SecondaryColorStatic,
                TrackColor = AppViewModel.SecondaryColorStatic,
                BusyIndicatorColor = AppViewModel.TextColorStatic,
                ThumbHeightRequest = AppThemeView.DefaultTextSize,
                ThumbWidthRequest = AppThemeView.DefaultTextSize,
                TrackHeightRequest = AppThemeView.DefaultTextSize + 2,
                TrackWidthRequest = 30,
            };

            // SfSwitch takes the settings of whichever state it is in. The names On and Off must
            // match the switch's state names, or the setters never apply.
            var visualGroup = new VisualStateGroup
            {
                States =
                {
                    new VisualState
                    {
                        Name = "On",
                        Setters =
                        {
                            new Setter
                            {
                                Property = SfSwitch.SwitchSettingsProperty,
                                Value = onStyle
                            }
                        }
                    },
                    new VisualState
                    {
                        Name = "Off",
                        Setters =
                        {
                            new Setter
                            {
                                Property = SfSwitch.SwitchSettingsProperty,
                                Value = offStyle
                            }
                        }
                    },
                }
            };
            VisualStateManager.SetVisualStateGroups(sfSwitch, new VisualStateGroupList { visualGroup });
        }

        protected override IBaseInputModel GetInputModel()
        {
            // The model is also kept in _Model.
            var dataType = Structure.GetDataType(Parameter);
            // The topic passed to the model is Structure.Obj cast to EnumMqttDefaultTopics, and
            // the data type is the structure's entry for Parameter.
            _Model = new SwitchViewModel(dataType,
                (EnumMqttDefaultTopics)Structure.Obj,
                Firmware,
                Structure);
            return _Model;
        }
    }
}
