/*
 * Holds a numeric parameter's allowed range. The Set methods take the limits of the device's min
 * and max data types, scaled by their conversion rate, as defaults. The view model then follows
 * the live values and clamps each one back into the default range.
 */
namespace ZalriLia.App.ViewModels.V2
{
    using ZalriLia.Lib;
    using ZalriLia.Lib.Models.MasterData;
    using System.ComponentModel;

    public class MinMaxParameterViewModel : ParameterViewModel<double>
    {
        #region Propriedades

        public double DefaultMax { get; set; } = 100;

        public double DefaultMin { get; set; }

        public double Max { get; set; }

        public double Min { get; set; }

        public LibDataType MaxType { get; set; }

        public LibDataType MinType { get; set; }

        #endregion Propriedades

        #region Construtores

        public MinMaxParameterViewModel()
        {
            // DefaultMax's initializer runs before this body, so a new instance starts with Max
            // 100 and Min 0.
            Max = DefaultMax;
            Min = DefaultMin;
        }

        #endregion Construtores

        #region Métodos

        public void SetMinParameter(string parameterName, EnumMqttDefaultTopics topic = EnumMqttDefaultTopics.settings)
        {
            // With no device, or when the lookup returns null, nothing is subscribed and Min keeps
            // its current value.
            MinType = ID4Device?.GetDataType(parameterName, topic);
            if (MinType != null)
            {
                if (MinType.MinValue.HasValue)
                {
                    // The stored limit is scaled to display units; for example, a MinValue of 50
                    // with a conversion rate of 0.1 gives 5.
                    DefaultMin = MinType.MinValue.Value * MinType.ConvertionRate;
                    Min = DefaultMin;
                    OnPropertyChanged(nameof(Min));
                }
                MinType.PropertyChanged += MinType_PropertyChanged;
            }
        }

        public void SetMaxParameter(string parameterName, EnumMqttDefaultTopics topic = EnumMqttDefaultTopics.settings)
        {
            MaxType = ID4Device?.GetDataType(parameterName, topic);
            if (MaxType != null)
            {
                if (MaxType.MaxValue.HasValue)
                {
                    DefaultMax = MaxType.MaxValue.Value * MaxType.ConvertionRate;
                    Max = DefaultMax;
                    OnPropertyChanged(nameof(Max));
                }
                MaxType.PropertyChanged += MaxType_PropertyChanged;
            }
        }

        private void MaxType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Max = MaxType.GetValue<double>();
            // Zero counts as unset: with DefaultMax 100, a live value of 0 or 150 both give Max
            // 100, while 80 stays 80.
            if (Max == 0 || Max > DefaultMax)
            {
                Max = DefaultMax;
            }

            // Max and Min are plain auto-properties that raise no notification, so each update
            // announces itself explicitly.
            OnPropertyChanged(nameof(Max));
        }

        private void MinType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Min = MinType.GetValue<double>();
            if (Min < DefaultMin)
            {
                Min = DefaultMin;
            }
            OnPropertyChanged(nameof(Min));
        }

        #endregion Métodos
    }
}
