/*
 * Shows a Syncfusion switch whose colours follow the app theme and sends each toggle to the
 * device. The constructor builds one settings object per switch state, attaches each to an "On" or
 * "Off" visual state on sfSwitch, and then subscribes to StateChanged. The handler forwards to the
 * view model only when the base model is a SwitchViewModel.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchView : BaseInputView
    {
        /// <summary>
        /// Yields null when BaseModel is missing or is another type, because it uses "as" rather
        /// than a cast.
        /// </summary>
        private SwitchViewModel _Model => BaseModel as SwitchViewModel;

        public SwitchView()
        {
            // Must run first so that sfSwitch exists before styles and the handler are attached to
            // it.
            InitializeComponent();

            // While on, the track and borders take the irrigation colour and the thumb takes the
            // text colour.
            Syncfusion.XForms.Buttons.DefaultSwitchSettings<OnState> defaultSwitchSettings = new DefaultSwitchSettings<OnState>()
            {
                ThumbBorderColor = AppThemeView.IrrigationColorStatic,
                ThumbColor = AppThemeView.TextColorStatic,
                TrackBorderColor = AppThemeView.IrrigationColorStatic,
                TrackColor = AppThemeView.IrrigationColorStatic,
                BusyIndicatorColor = AppThemeView.IrrigationColorStatic
            };
            Syncfusion.XForms.Buttons.DefaultSwitchSettings<OffState> defaultOffSwitchSettings = new DefaultSwitchSettings<OffState>()
            {
                ThumbBorderColor = AppThemeView.SecondaryColorStatic,
                ThumbColor = AppThemeView.TextColorStatic,
                TrackBorderColor = AppThemeView.SecondaryColorStatic,
                TrackColor = AppViewModel.SecondaryColorStatic,
                BusyIndicatorColor= AppViewModel.TextColorStatic
            };
            VisualStateGroupList visualStateGroups = new VisualStateGroupList();
            VisualStateGroup switchingStates = new VisualStateGroup();
            // These setters apply only when the switch enters a visual state with exactly this
            // name.
            VisualState checkedVisualState = new VisualState
            {
                Name = "On",
            };  
            checkedVisualState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = defaultSwitchSettings });
            VisualState uncheckedVisualState = new VisualState
            {
                Name = "Off"
            };
            uncheckedVisualState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = defaultOffSwitchSettings });
            switchingStates.States.Add(checkedVisualState);
            switchingStates.States.Add(uncheckedVisualState);
            visualStateGroups.Add(switchingStates);
            VisualStateManager.SetVisualStateGroups(sfSwitch, visualStateGroups);
            sfSwitch.StateChanged += SfSwitch_StateChanged;
        }

        /// <summary>
        /// Nothing is sent while _Model is null.
        /// </summary>
        private async void SfSwitch_StateChanged(object sender, SwitchStateChangedEventArgs e)
        {
            if (_Model != null)
                await _Model.SendDataToDeviceAsync();
        }

        /// <summary>
        /// Returns a new SwitchViewModel on each call rather than reusing one.
        /// </summary>
        protected override IBaseInputModel GetInputViewModel()
        {
            return new SwitchViewModel();
        }

    }
}
