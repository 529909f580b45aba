/*
 * Abstract base for settings input views. Each view's binding context is an IBaseInputModel
 * supplied by the subclass through GetInputModel, and the view's Opacity is bound to the model's
 * Opacity. Optional LibDataType sources for the minimum and maximum are copied into the model's
 * DataType bounds, and copied again whenever those sources raise PropertyChanged. The full
 * constructor also builds an undo icon that is shown while the model reports ValueChanged and runs
 * its ResetCommand when tapped. Dispose hands cleanup to the overridable IsDisposing.
 */
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Forms;
using ZalriLia.App.Svg;
using ZalriLia.Lib.API;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public abstract class BaseInputView : ContentView
    {
        public string Parameter { get; protected set; }
        public LibMqttDataFromDevice Structure { get; protected set; }
        public byte Firmware { get; protected set; }
        public SvgImage UndoImage { get; private set; }

        /// <summary>
        /// Sources for the model's bounds; they stay null until SetMinDataType or SetMaxDataType is
        /// called, and while null the matching Set*Value call does nothing.
        /// </summary>
        private LibDataType minDataType = null;
        private LibDataType maxDataType = null;

        /// <summary>
        /// Subclasses return their model here; the constructors assign the result to
        /// BindingContext.
        /// </summary>
        protected abstract IBaseInputModel GetInputModel();

        public void SetMinDataType(LibDataType libDataType)
        {
            minDataType = libDataType;
            if (minDataType != null)
            {
                // Any property change on the source re-applies the minimum, not just a change to
                // its value.
                minDataType.PropertyChanged += MinDataType_PropertyChanged;
                SetMinValue();
            }
        }

        public void SetMinValue()
        {
            if (minDataType != null && BaseModel != null && BaseModel.DataType != null)
            {
                double minValue = minDataType.GetValue<double>();
                // The cast truncates toward zero, so a source value of 2.9 gives 2 and -2.9 gives
                // -2.
                BaseModel.DataType.MinValue = (int)minValue;
            }
        }

        public void SetMaxValue()
        {
            if (maxDataType != null && BaseModel != null && BaseModel.DataType != null)
            {
                double maxValue = maxDataType.GetValue<double>();
                BaseModel.DataType.MaxValue = (int)maxValue;
            }
        }

        void MinDataType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetMinValue();
        }

        public void SetMaxDataType(LibDataType libDataType)
        {
            maxDataType = libDataType;
            if (maxDataType != null)
            {
                maxDataType.PropertyChanged += MaxDataType_PropertyChanged;
                SetMaxValue();
            }
        }

        void MaxDataType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetMaxValue();
        }

        /// <summary>
        /// Null whenever the binding context is not an IBaseInputModel, and the firmware-only
        /// constructor never assigns one.
        /// </summary>
        public IBaseInputModel BaseModel => BindingContext as IBaseInputModel;

        public BaseInputView()
        {
            BindingContext = GetInputModel();
            SetBinding(OpacityProperty, new Binding(nameof(IBaseInputModel.Opacity)));
        }

        public BaseInputView(byte firmware)
        {
            Firmware = firmware;
            if (Structure == null)
            {
                // Falls back to the settings structure of the device currently shown, or null when
                // there is none.
                Structure = Views.Devices.V2.DeviceDetailPage.CurrentDevice?.GetStructure(EnumMqttDefaultTopics.Settings);
            }
            SetBinding(OpacityProperty, new Binding(nameof(IBaseInputModel.Opacity)));
        }

        public BaseInputView(string parameter, LibMqttDataFromDevice structure, byte firmware)
        {
            // The binding path is resolved against whichever BindingContext is assigned later.
            SetBinding(OpacityProperty, new Binding(nameof(IBaseInputModel.Opacity)));
            Parameter = parameter;
            Structure = structure;
            Firmware = firmware;
            // Parameter, Structure and Firmware are set first so that GetInputModel can read them.
            BindingContext = GetInputModel();
            // Without a model, UndoImage stays null.
            if (BindingContext != null)
            {
                UndoImage = new SvgImage();
                UndoImage.Source = "Resources.Icons.undo.svg";
                UndoImage.HeightRequest = 20;
                UndoImage.WidthRequest = 20;
                UndoImage.TintColor = Color.DarkOrange;
                UndoImage.HorizontalOptions = LayoutOptions.Start;
                UndoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IBaseInputModel.ValueChanged)));
                UndoImage.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    NumberOfTapsRequired = 1,
                    Command = BaseModel.ResetCommand
                });
            }
        }

        /// <summary>
        /// An override that does not call base skips disposing the model.
        /// </summary>
        protected virtual void IsDisposing()
        {
            BaseModel?.Dispose();
        }

        public void Dispose()
        {
            IsDisposing();
            Structure = null;
        }
    }
}
