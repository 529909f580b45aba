/*
 * Shows one diagnostic row in code: a circular status indicator followed by a title label. Each
 * constructor stores its arguments and creates a DiagnostiViewModel from them. It then calls
 * GetInputModel, which subscribes to the model's icon-status event, builds the controls, marks the
 * model as shown and returns it as the binding context. When the model raises that event, the
 * indicator is refilled with the model's current IconColor. The title label copies the model's
 * Title once and does not follow later changes.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Common;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Syncfusion.SfPicker.XForms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class DiagnosticFieldView : BaseInputView
    {
        private LibDataType _settingParameter;
        private object[] _values;
        private bool _valuesEnable;
        private int _workingIdx;
        private DiagnostiViewModel _Model;

        //Controlli
        DiagnosticCircleView status;
        /// <summary>
        /// Builds the model from the index alone; the other constructor also hands the data type,
        /// the enable flag and the extra values to the model.
        /// </summary>
        public DiagnosticFieldView(int workingIdx, byte firmware) : base(firmware)
        {
            _workingIdx = workingIdx;
            _Model = new DiagnostiViewModel(_workingIdx);

            BindingContext = GetInputModel();
        }

        public DiagnosticFieldView(int workingIdx, LibDataType settingParameter, bool valuesEnable, byte firmware, params object[] values) : base(firmware)
        {
            _workingIdx = workingIdx;
            _settingParameter = settingParameter;
            _valuesEnable = valuesEnable;
            _values = values;

            // _Model has to exist before GetInputModel runs, because that method subscribes to it
            // and reads it while building the controls.
            _Model = new DiagnostiViewModel(_workingIdx, _settingParameter, _valuesEnable, _values);

            BindingContext = GetInputModel();
        }

        void InitComponents()
        {
            status = new DiagnosticCircleView(30, AppViewModel.SecondaryColorStatic, AppViewModel.SecondaryColorStatic, 4)
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            StackLayout container = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal
            };

            container.Children.Add(status);

            Label text = new Label
            {
                Text = _Model.Title,
                FontSize = _Model.TextSmall,
                TextColor = _Model.TextColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            container.Children.Add(text);

            Content = container;
        }

        protected override IBaseInputModel GetInputModel()
        {
            _Model.OnIconStatusChangedEvent += Model_OnIconStatusChangedEvent;

            // The indicator is created here, after the subscription, and the handler refills it
            // through the status field.
            InitComponents();

            // Set only after the controls exist, so the row is complete when the model is marked
            // as shown.
            _Model.IsShowed = true;

            return _Model;
        }

        /// <summary>
        /// Recolours only the indicator; the title keeps the text and colour it was given at build
        /// time.
        /// </summary>
        private void Model_OnIconStatusChangedEvent(object sender, EventArgs e)
        {
            status.SetFillingColor(_Model.IconColor); 
        }

    }
}
