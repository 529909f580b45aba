using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.Notifications;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.Devices
{
    public class ID4LightDeviceViewModel:AppViewModel, Lib.Models.Notifications.IDeviceNotifications
    {
        private string itemStatus;
        private string alarmName;
        private byte _Firmware;
        private bool _Connected;
        private bool _Shared;
        private byte? _FamilyId;
        private string deviceName;
        private double _Longitude;
        private bool hasLinks;
        private double _Latitude;
        private byte _StructVersion;
        private string _Group;
        private bool _IsTurbine;
        private bool _IsIdraulic;
        private bool _IsCombined;
        private DateTime _ExpiringDate;
        private string _Serial;
        private EnumDeviceStatus _Status;
        public Xamarin.Forms.INavigation Navigation { get; set; }
        public string Key { get => string.Format("{0}.{1}", FamilyId.Value, this.StructVersion);}

        #region "DeviceVars - SAME AS MOBILE APP"

        
        public byte[] RunData  { get; set; }
        public void SetPayload(byte[] payload)
        {
            this.RunData = payload;
            this.SetStatusText();
        }

        public double Opacity => 1d;

        public byte Firmware { get => _Firmware;
            set => SetProperty(ref _Firmware, value);
        }
        public ICommand TapCommand { get; set; }

        public void Test()
        {
            Console.WriteLine("OK");
        }

        public ID4LightDeviceViewModel(Lib.Models.Devices.IDevice other)
        {
            TapCommand = new Command(goToDetail);
            Serial = other.Serial;
            Firmware = other.Firmware;
             IsCombined = other.IsCombined;
            IsTurbine = other.IsTurbine;
            IsHydraulic = other.IsHydraulic;
            Latitude = other.Latitude;
            Longitude = other.Longitude;
            StructVersion = other.StructVersion;
            ExpiringDate = other.ExpiringDate;
            DeviceName = other.DeviceName;
            FamilyId = other.FamilyId;
            Group = other.Group;
            Connected = false;
            Status = EnumDeviceStatus.Unknown;
            Shared = other.Shared;
            InfoNotifications = other.InfoNotifications;
            AlarmNotifications = other.AlarmNotifications;
            WarningNotifications = other.WarningNotifications;

            if (string.IsNullOrEmpty(this.ItemStatus))
            {
                this.ItemStatus = AppResources.lblDisconnected;
            }

            if (this.StructVersion < (byte)Lib.Models.DataStructVersion.Ver_11_Uart)
            {
                this.StructVersion = (byte)Lib.Models.DataStructVersion.Ver_11_Uart;
            }
        }
        public event EventHandler DeviceConnected;
        public event EventHandler DeviceDisconnected;
        public bool Connected
        {
            get => _Connected;
            set
            {
                SetProperty(ref _Connected, value);
                if (value)
                {
                    DeviceConnected?.Invoke(this, new EventArgs());
                }
                else
                {
                    DeviceDisconnected?.Invoke(this, new EventArgs());
                }

            }
        }
        public bool Shared
        {
            get => _Shared;
            set => SetProperty(ref _Shared, value);
        }
        public byte? FamilyId
        {
            get => _FamilyId;
            set => SetProperty(ref _FamilyId, value);
        }
        public string DeviceName
        {
            get => deviceName;
            set => SetProperty(ref deviceName, value);
        }
        public double Longitude
        {
            get => _Longitude;
            set => SetProperty(ref _Longitude, value);
        }
        public bool HasLinks
        {
            get => hasLinks;
            set => SetProperty(ref hasLinks, value);
        }
        public double Latitude
        {
            get => _Latitude;
            set => SetProperty(ref _Latitude, value);
        }
        public byte StructVersion
        {
            get => _StructVersion;
            set => SetProperty(ref _StructVersion, value);
        }
        public string Group
        {
            get
            {
                if (string.IsNullOrEmpty(_Group))
                {
                    return AppResources.DefaultGroup;
                }

                return _Group;
            }

            set => SetProperty(ref _Group, value);
        }
        public bool IsTurbine
        {
            get => _IsTurbine || ((this.Firmware == (byte)ID4ProductFamily.PumpsDevice) && !this._IsCombined && !_IsIdraulic);
            set => SetProperty(ref _IsTurbine, value);
        }
        public bool IsHydraulic
        {
            get => _IsIdraulic;
            set => SetProperty(ref _IsIdraulic, value);
        }
        public bool IsCombined
        {
            get => _IsCombined;
            set => SetProperty(ref _IsCombined, value);
        }
        public DateTime ExpiringDate
        {
            get => _ExpiringDate;
            set => SetProperty(ref _ExpiringDate, value);
        }
        public string Serial
        {
            get => _Serial;
            set => SetProperty(ref _Serial, value);
        }
        public event EventHandler OnAlarmRaised;
        public event EventHandler OnStatusChanged;
        public bool StatusChangedHandled => OnStatusChanged != null;
        public virtual EnumDeviceStatus Status
        {
            get => this._Status;
            set
            {
                if (this.ExpiringDate != new DateTime(1990, 1, 1) && value != EnumDeviceStatus.OutOfService && DateTime.Today > this.ExpiringDate)
                {
                    value = EnumDeviceStatus.OutOfService;
                }
                _Status = value;

                if (_Status == EnumDeviceStatus.Unknown || value == EnumDeviceStatus.Offline || value == EnumDeviceStatus.OutOfService)
                {
                    WarningsCount = 0;
                    this.Warnings = false;
                }

                Connected = _Status != EnumDeviceStatus.Offline && _Status != EnumDeviceStatus.Unknown && _Status != EnumDeviceStatus.OutOfService;

                if (!ModeIsSet() && Connected)
                {
                    _Status = EnumDeviceStatus.Connected;
                }

                OnStatusChanged?.Invoke(this, new EventArgs());
                if (_Status != EnumDeviceStatus.OutOfService)
                {
                    switch (_Status)
                    {
                        case EnumDeviceStatus.StandBy:
                            StatusColor = Color.FromHex(AppTheme.StandByColorHex);
                            break;
                        case EnumDeviceStatus.OnAlarm:
                            StatusColor = Color.FromHex(AppTheme.AlarmColorHex);
                            break;
                        case EnumDeviceStatus.Running:
                        case EnumDeviceStatus.Connected:
                            StatusColor = Color.FromHex(AppTheme.BusyColorHex);
                            break;
                        case EnumDeviceStatus.FirmwareUpdating:
                            StatusColor = Color.FromHex(AppTheme.FirmwareUpdatingColorHex);
                            break;
                        case EnumDeviceStatus.WaitCall:
                            StatusColor = Color.FromHex(AppTheme.IrrigationBoxColorHex);
                            break;
                        default:
                            StatusColor = Color.FromHex(AppTheme.DefaultImageDisabledHex);
                            break;
                    }
                    if (Connected)
                    {
                        if (_Status == EnumDeviceStatus.Connected)
                        {
                            ShowIsConnected = true;
                            ShowDisconnected = ShowOnLine = ShowOutOfService = false;
                        }
                        else
                        {
                            ShowOnLine = true;
                            ShowDisconnected = ShowIsConnected = ShowOutOfService = false;
                        }
                    }
                    else
                    {
                        ShowDisconnected = true;
                        ShowOnLine = ShowIsConnected = ShowOutOfService = false;
                    }
                }
                else
                {
                    StatusColor = Color.Black;
                    ShowOutOfService = true;
                    ShowOnLine = ShowIsConnected = ShowDisconnected = false;
                }
                SetStatusText();
                CheckInfo(_Status);
                StatusColorBrush = new SolidColorBrush(StatusColor);
                if (this.Warnings)
                {
                    StatusSecondaryColorBursh = new SolidColorBrush(AppViewModel.WarningsColorStatic);
                }
                else
                {
                    StatusSecondaryColorBursh = StatusColorBrush;
                }

                OnPropertyChanged();
            }
        }

        protected virtual void CheckInfo(EnumDeviceStatus status)
        {
        }

        protected virtual bool ModeIsSet()
        {
            return true;
        }

        public Color StatusColor { get; set; }

        private Brush _StatusColorBursh;

        public Brush StatusColorBrush
        {
            get => _StatusColorBursh;
            set => SetProperty(ref _StatusColorBursh, value);

        }
        private Brush _StatusSecondaryColorBursh;
        public Brush StatusSecondaryColorBursh
        {
            get => _StatusSecondaryColorBursh;
            set => SetProperty(ref _StatusSecondaryColorBursh, value);

        }

        private string _ItemStatus;
        public string ItemStatus
        {
            get => this._ItemStatus;
            set
            {
                value = value?.Replace("*", " ");
                SetProperty(ref this._ItemStatus, value);
            }
        }

        private bool _Warnings;
        public virtual bool Warnings
        {
            get => this._Warnings;
            set => SetProperty(ref this._Warnings, value);
        }
        private int _WarningsCount;
        public int WarningsCount { get => this._WarningsCount; set => SetProperty(ref this._WarningsCount, value); }



        public string ResourceImageName => "Resources.Devices." + this.ImageName + ".svg";

        public string ImageName
        {
            get
            {
                switch (Firmware)
                {
                    case (byte)ID4ProductFamily.PumpsDevice:
                        if (IsCombined)
                            return "Combined";
                        else if (IsTurbine)
                            return "Turbine";
                        else if (IsHydraulic)
                            return "Hydraulics";
                        else
                            return "DieselPump";

                    case (byte)ID4ProductFamily.Generic1_PumpsDevice:
                    case (byte)ID4ProductFamily.Generic2_PumpsDevice:
                        return "ElectricPump";
                    default:
                        return "DieselPump";
                }
            }
            set { }
        }



        public virtual void SetStatusText()
        {

            switch (this.Status)
            {
                case EnumDeviceStatus.Connected:
                    this.ItemStatus = AppResources.Connected;
                    break;
                case EnumDeviceStatus.FirmwareUpdating:
                    ItemStatus = AppResources.FirmwareUpdating;
                    break;
                case EnumDeviceStatus.OnAlarm:

#if !BETA && !EMU

                    if (this.RunData != null && this.RunData.Length > 10)
                    {
                        if (ID4Session.Alarms.TryGetValue(this.Key, out var alarms))
                        {
                            if (alarms.TryGetValue(this.RunData[10], out LibDataValue? val))
                            {
                                this.alarmName = val.GetCurrentTranslation(this.Firmware)?.TranslationText;
                            }

                        }
                    }

#endif


                    this.ItemStatus = alarmName;
                    break;
                case EnumDeviceStatus.StandBy:
                case EnumDeviceStatus.Running:
                case EnumDeviceStatus.WaitCall:


                    if (this.RunData != null && this.RunData.Length > 9 && this.RunData.Length > 0)
                    {

#if !BETA && !EMU
                        if (ID4Session.StatusList.TryGetValue(Key, out var statuses))
                        {
                            if (statuses.TryGetValue(RunData[9], out LibDataValue? pv))
                            {
                                itemStatus = pv.GetCurrentTranslation(Firmware)?.TranslationText;

                            }
                        }
#endif


                    }

                    this.ItemStatus = itemStatus;
                    break;

                default:
                    this.ItemStatus = AppResources.lblDisconnected;
                    break;
            }
        }

        public bool InfoNotifications { get; set; }
        public bool WarningNotifications { get; set; }
        public bool AlarmNotifications { get; set; }

        private bool _ShowIsConnected;
        public bool ShowIsConnected
        {
            get => _ShowIsConnected;
            set => SetProperty(ref _ShowIsConnected, value);
        }
        private bool _ShowOutOfService;
        public bool ShowOutOfService
        {
            get => _ShowOutOfService;
            set => SetProperty(ref _ShowOutOfService, value);
        }
        private bool _ShowDisconnected;
        public bool ShowDisconnected
        {
            get => _ShowDisconnected;
            set => SetProperty(ref _ShowDisconnected, value);
        }
        private bool _ShowOnLine;
        public bool ShowOnLine
        {
            get => _ShowOnLine;
            set => SetProperty(ref _ShowOnLine, value);
        }

        #endregion

        private static bool isRunning = false;
        private async void goToDetail()
        {
            if (isRunning)
            {
                return;
            }
            isRunning = true;

            this.Clicked = true;
            DeviceDetailPage devicePage = new DeviceDetailPage(this);
            await devicePage.InitAsync(this);
            await (this.Navigation?.PushAsync(devicePage, true) ?? Task.CompletedTask);

            await Task.CompletedTask;

            this.Reset();
        }


        private bool _Clicked;
        public bool Clicked { get => _Clicked; set => SetProperty(ref _Clicked, value); }


        private async void Reset()
        {
            this.Clicked = false;

            await Task.Run(() => { isRunning = false; });
            this.OnPropertyChanged(nameof(Clicked));
        }


    }
}
