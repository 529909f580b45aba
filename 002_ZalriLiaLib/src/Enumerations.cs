namespace ZalriLia.Lib
{
    /// <summary>
    /// The values are the polynomials in bit-reversed form, for a right-shifting CRC loop. For
    /// example, 0x8005 reversed is 0xA001. The underlying type is ushort, so the value can be cast
    /// straight into 16-bit arithmetic.
    /// </summary>
    public enum Crc16Mode : ushort
    {
        /// <summary>Standard CRC16 using Polynom [0x8005] and Initial value [0x0000]</summary>
        Standard = 0xA001, // 1010 0000 0000 0001

        /// <summary>CCITT Kermit CRC16 using Polynom [0x8408] and Initial value [0x0000]</summary>
        CcittKermit = 0x8408  // 1000 0100 0000 1000
    }
    /// <summary>
    /// Bits of the run structure's workingState word that the diagnostic rows show, in this order
    /// (0 to 13).
    /// </summary>
    public enum DiagnosticStructure
    {
        WIFISTATUS, WIFISIGNAL, WIFISSID, MQTTCONNECTION, ETHERNET, IOINPUT, BATTERYVOLTAGE, WPAN,
        LUX, TEMPERATURE, SIGFOX, LORA, OUTPUT, OBSTACLESENSOR
    }
    public enum EnumAllowedValuesType { Default, MinMax, List, CheckBox, Radio, Combo, Switches, SelectedValue }
    public enum EnumByteOrderType { Motorola, Intel }
    /// <summary>
    /// Values run consecutively from 161: PullInSpeed is 162 and WorkingPressure is 172. Inserting
    /// or reordering members shifts every later code sent to devices.
    /// </summary>
    public enum EnumCMDCommand : int
    {
        AlarmReset = 161,
        PullInSpeed,
        IrrigationTime,
        StartProgram,
        IrrigationStop,
        IrrigationStart,
        OperatingMode,
        DelayAtStart,
        DelayAtEnd,
        StopAtMeters,
        RainfallIndex,
        WorkingPressure
    }
    /// <summary>
    /// None is int.MinValue so that it can never collide with a real command index sent on the
    /// wire. The App's names alias the command they mean; the commands new to it take the free
    /// bytes after MachineStart and after LinkDevice.
    /// </summary>
    public enum EnumCMDIndex : int
    {
        /// <summary>No command</summary>
        None = int.MinValue,

        /// <summary>Reset Alarm</summary>
        AlarmReset = 0x1,

        /// <summary>Stop Machine</summary>
        MachineStop = 0x2,

        /// <summary>Start Machine</summary>
        MachineStart = 0x3,

        /// <summary>Work (work button)</summary>
        CMD_WORK = 0x4,

        /// <summary>Emergency stop (work button)</summary>
        CMD_EMERGENCY = 0x5,

        /// <summary>Reset the device after an alarm (work button)</summary>
        CMD_DEVICE_RESET = 0x6,

        /// <summary>Service Disabled</summary>
        ServiceDisabled = 158,

        /// <summary>Service Enabled</summary>
        ServiceEnabled = 159,

        /// <summary>Update death firmware</summary>
        FirmwareUpdate = 160,

        /// <summary>Link device to user for mqtt</summary>
        LinkDevice = 161,

        /// <summary>Connection test</summary>
        CONNECTION_TEST = 162,

        NONE = None,
        ALARM_RESET = AlarmReset,
        OPTION_STOP = MachineStop,
        OPTION_START = MachineStart,
        INIT_DISTRIBUTOR = LinkDevice
    }
    /// <summary>
    /// Members without explicit values are numbered from 0 in order, so inserting one renumbers all
    /// later types. Dummy and Unknown sit at the int extremes so that they stay out of that range.
    /// The App's names are aliases of the type that decodes the way the App reads the value.
    /// </summary>
    public enum EnumDataTypes
    {
        ArrayOfBytes, Boolean, Byte, SByte, Char, Decimal, Double,
        Single, Int32, UInt32, Int64, UInt64, Int16, UInt16, String, PayloadToString, Switches, DateTime,
        DeviceStatus, Timer, Time, SystemTick,HHmm,MMss

        ,

        Bit = Boolean, ParameterStatus = Boolean,
        UINT8 = Byte, Uint8Palette = Byte, Int8 = SByte, Int8Palette = SByte,
        INT16 = Int16, Short = Int16, Int16Palette = Int16,
        UINT16 = UInt16, Ushort = UInt16, Uint16Palette = UInt16,
        INT32 = Int32, Int = Int32, UINT32 = UInt32,
        Float = Single, FloatPoint = Decimal, GenericPalette = Decimal, GenericRange = Double,
        Pass = PayloadToString, ENUM = Switches,
        Date_time = SystemTick, P_SETTINGS_DATE = SystemTick,
        TIME_12_UINT = HHmm, P_SETTINGS_TIME = HHmm, TIMING = MMss

        ,

        Dummy = int.MinValue

        ,
        Unknown = int.MaxValue
    }
    /// <summary>
    /// These numbers identify firmware families. 255 is the largest byte value, so Unknown still
    /// fits when the model is carried as a byte.
    /// </summary>
    public enum EnumDefaultFirmwares
    {
        ElectronicSprinkler = 0,
        IdroMOP = 1,
        IrriMOP = 2,
        Fox = 3,
        Variodrive = 4,
        Irridrive = 5,
        Elephant = 6,
        SAM = 7,
        Unknown = 255,
        UNKNOWN = Unknown
    }
    /// <summary>
    /// NAN is 0. ACK 0xAA and NAK 0x55 are bitwise complements of each other, so the two responses
    /// differ in every bit. Acknowledge (NAN) is the interim answer the App waits past;
    /// REQ_NOT_ACCEPTED is NAK, and ACK is the positive answer.
    /// </summary>
    public enum EnumDeviceResponse { NAN = 0, ACK = 0xAA, NAK = 0x55, Acknowledge = NAN, REQ_NOT_ACCEPTED = NAK }
    /// <summary>
    /// StandBy through Restoring are implicitly 1 to 9, and FirmwareUpdate and Connected_Unlock are
    /// implicitly 11 and 12. Connected starts a separate block at 10, the App's STATUS_ states that
    /// have no Lib status start one at 20, and Disconnected is set apart at 99.
    /// The App's other names alias the status they mean. The work button's Working and Alarmed are
    /// Running and Alarm, so a running or alarmed controller gets a command.
    /// </summary>
    public enum EnumDeviceStatus
    {
        Unknown = 0,
        StandBy,    Alarm,  Warnings, Busy,    Running,
        SubscriptionExpired
        ,
        WaitCall, Alarming, Restoring,
        Connected = 10,
        FirmwareUpdate,
        Connected_Unlock,

        STATUS_PROGRAMMING = 20, STATUS_NOT_PAIRED, STATUS_STOCK,

        Disconnected = 99,

        STATUS_UNKNOWN = Unknown,
        STATUS_READY = StandBy, Ready = StandBy,
        OnAlarm = Alarm, StatusAlarm = Alarm, Alarmed = Alarm,
        STATUS_WARMING = Busy, Warmup = Busy,
        STATUS_RUNNING = Running, Irrigation = Running, Irrigating = Running, Working = Running,
        OutOfService = SubscriptionExpired, Expired = SubscriptionExpired,
        ONLINE = Connected,
        FirmwareUpdating = FirmwareUpdate,
        Offline = Disconnected
    }
    /// <summary>
    /// The numeric values follow HTTP status codes. Unknow is -1 and CANT_SEND (nothing could be
    /// sent) -2 so that they stay outside that range.
    /// </summary>
    public enum EnumErrorCode
    {
        Ok = 200,
        Found = 303,
        BadRequest = 400,
        NotFound = 404,
        BadGateway = 502,

        // custom
        Unknow = -1,
        CANT_SEND = -2,

        OK = Ok
    }
    /// <summary>
    /// The values are grouped in blocks: 0 to 3 for state, 10 to 13 for irrigation, and 30 to 32
    /// for setup changes. Implicit members count up from each block start.
    /// </summary>
    public enum EnumEventId : int
    {
        AlarmReset,
        Alarm,
        Warning,
        Running,
        IrrigationStart = 10,
        IrrigationPause,
        IrrigationZone,
        IrrigationEnd,
        // 30 ----------------------------------
        ProgramChanged = 30,
        ManufacturerSetupChanged,
        ExpertSetupChanged
        ,
        Unknown = int.MaxValue

    }
    public enum EnumFamilyGroups { FirePrevention, Pumps, IrrigationMachines }
    /// <summary>
    /// The numeric gap means values compare as Beta &lt; Release.
    /// </summary>
    public enum EnumFirmwareStatus
    {
        Beta = 10,
        Release = 100
    }
    public enum EnumFirmwareUploadStatus
    {
        Pending,
        OnLoading,
        Loaded,
        Failed
    }
    public enum EnumMailTypes
    {
        PasswordReset,
        NewSubscriptionClassic,
        NewSubscriptionWithLink,
        NewSubscriptionWithSocial,
        LinkDevice,
        DeviceAlreadyAssigned,
        NewFirmwareAvailable,
        Alarm,
        Order,
        OrderToAdmin
    }
    /// <summary>
    /// OBJ_* values are object numbers within a device's messages. The obsolete 2000-range members
    /// are kept only so that older structures still map.
    /// </summary>
    public enum EnumMobileOs { Android, IOs }
    /// <summary>
    ///     Rappresenta i tipi di messaggi pubblicati su Mqtt per ogni device.
    ///     <para/>Il tipo di messaggio definisce la composizione del Topic.
    /// </summary>
    public enum EnumMqttDefaultTopics
    {
        /// <summary>Messaggi con dati di condizione del device</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        RUN = 2002,
        /// <summary>Messaggi di presentazione del device</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        DVC = 2003,
        /// <summary>Messaggi di dati di setup Utente</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        STP_USR = 2008,
        /// <summary>Messaggi di dati di setup Pannello</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        STP_PRT = 2009,
        /// <summary>Messaggi di dati di setup Manuale</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        STP_MAN = 2010,
        /// <summary>Messaggi di dati di setup Settaggi macchina</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        STP_SET = 2011,
        /// <summary>Messaggi di dati di setup Programma selezionato</summary>
        [System.Obsolete("Valido per vecchie strutture")]
        STP_PRG = 2012,


        /// <summary>Object All</summary>
        OBJ_ALL = 256,

        /// <summary>No Object</summary>
        OBJ_NONE = 0,

        /// <summary>Object Server Time</summary>
        OBJ_SERVER_TIME = 1,

        /// <summary>Object RunTime</summary>
        OBJ_RUNTIME = 2,

        /// <summary>Object Device Service Informations
        /// <para>
        /// Device Topic registration or other informations
        /// </para>
        /// </summary>
        OBJ_DEVICE_REGISTRATION = 3,

        /// <summary>Object Device Service Informations
        /// <para>
        /// Device Model, Firmware and build releated to machine model
        /// </para>
        /// </summary>
        OBJ_DEVICE_INFO = 4,

        /// <summary>Object Device Gps
        /// <para>
        /// Device position
        /// </para>
        /// </summary>
        OBJ_DEVICE_GPS = 5,

        /// <summary>Object Device Web
        /// <para>
        /// Device connection state and "IP Address"
        /// </para>
        /// </summary>
        OBJ_DEVICE_WEB = 6,

        /// <summary>Object Setup Machine</summary>
        OBJ_SETUP_MACHINE = 7,

        /// <summary>Object Setup User</summary>
        OBJ_SETUP_USER = 8,

        /// <summary>Object Setup Expert</summary>
        OBJ_SETUP_EXPERT = 9,

        /// <summary>Object Setup manuId</summary>
        OBJ_SETUP_MANU = 10,

        /// <summary>Object Setup Panel</summary>
        OBJ_SETUP_PANEL = 11,

        /// <summary>Object Setup Manual</summary>
        OBJ_MANUAL = 12,

        /// <summary>Object Setup Program #1</summary>
        OBJ_PROGRAM_1 = 13,

        /// <summary>Object Setup Program #2</summary>
        OBJ_PROGRAM_2 = 14,

        /// <summary>Object Setup Program #3</summary>
        OBJ_PROGRAM_3 = 15,

        /// <summary>Object Setup Program #4</summary>
        OBJ_PROGRAM_4 = 16,

        /// <summary>Object Diagnostics</summary>
        OBJ_SIMPLE_DIAGNOSTICS = 17,



        ///////////////////////////////// NOT INCLUDED IN PAYLOAD DATA /////////////////////////////////

        /// <summary>Object Machine</summary>
        OBJ_MACHINE = 128,

        ///////////////////////////////// NOT USED ANYMORE /////////////////////////////////

        /// <summary>Manage command to device [INITIALIZING]</summary>
        OBJ_JOIN_CODE = 254,
        /// <summary>Device Hardware configuration</summary>
        OBJ_SETUP_BOARD = 255,

        ///////////////////////////////// NON USATE DALLE PIATTAFORME /////////////////////////////////

        /// <summary>Storico eventi del device</summary>
        OBJ_HISTORY = 255,

        /// <summary>
        /// -1 is outside every object number used above, so it cannot be mistaken for a real
        /// object.
        /// </summary>
        UNKNOWN = -1,

        ///////////////////////////////// NAMES USED BY THE APP /////////////////////////////////

        // The run structure arrives raw on APP/{serial}/RUN, so every name the App reads live values
        // from is the runtime object.
        Run = OBJ_RUNTIME, OBJ_RUN = OBJ_RUNTIME, OBJ_DATA = OBJ_RUNTIME, Dash = OBJ_RUNTIME,
        STATUS = OBJ_RUNTIME, Status = OBJ_RUNTIME, Data = OBJ_RUNTIME, Alarms = OBJ_RUNTIME,
        Parameters = OBJ_RUNTIME, DataFromCommand = OBJ_RUNTIME, DataMachinery = OBJ_RUNTIME,
        StatedTokFull = OBJ_RUNTIME, Counters = OBJ_RUNTIME, D02 = OBJ_RUNTIME,
        device_status = OBJ_RUNTIME, WRITABLE_FROM_DEVICE = OBJ_RUNTIME,

        // Settings go to the setup object that holds the field: mode, autoProgram and the pressures
        // in the machine setup, E08/E09 and maxSpeed in the expert setup, M01..M23 and typeMachine
        // in the manufacturer setup, programName in the manual and program objects
        // (SET_MODE_0_PROG_NAME + 1..4 are OBJ_PROGRAM_1..4).
        D07 = OBJ_SETUP_MACHINE, DataFromSetting = OBJ_SETUP_MACHINE, Settings = OBJ_SETUP_MACHINE,
        settings = OBJ_SETUP_MACHINE, Root = OBJ_SETUP_MACHINE, SET_AUTO_PROGRAM = OBJ_SETUP_MACHINE,
        CONFIGURATION_1 = OBJ_SETUP_MACHINE, PROGRAM = OBJ_SETUP_MACHINE,
        OBJ_USER = OBJ_SETUP_USER, DeviceCalibration = OBJ_SETUP_USER,
        D09 = OBJ_SETUP_EXPERT, DataFromEngineSetting = OBJ_SETUP_EXPERT, Limits = OBJ_SETUP_EXPERT,
        OBJ_ADVANCED = OBJ_SETUP_EXPERT, ManufacturerCalibration = OBJ_SETUP_EXPERT,
        OBJ_FACTORY = OBJ_SETUP_MANU, DeviceType = OBJ_SETUP_MANU, OBJ_SIMPLE_SETUP = OBJ_SETUP_MANU,
        M03 = OBJ_SETUP_MANU, LocalSettings = OBJ_SETUP_MANU,
        OBJ_PANEL = OBJ_SETUP_PANEL, Panel = OBJ_SETUP_PANEL,
        OBJ_CROP_NAMES = OBJ_MANUAL, ProgramManual = OBJ_MANUAL, SET_MODE_0_PROG_NAME = OBJ_MANUAL,
        programs = OBJ_MANUAL,
        Program1 = OBJ_PROGRAM_1, programs1 = OBJ_PROGRAM_1, Program2 = OBJ_PROGRAM_2,
        programs2 = OBJ_PROGRAM_2, Program3 = OBJ_PROGRAM_3, programs3 = OBJ_PROGRAM_3,
        Program4 = OBJ_PROGRAM_4, programs4 = OBJ_PROGRAM_4,
        BoardCalibration = OBJ_SETUP_BOARD, Diagnostic = OBJ_SIMPLE_DIAGNOSTICS,

        None = OBJ_NONE, Unknown = UNKNOWN, UNDEFINED = UNKNOWN
    }
    /// <summary>
    /// Firmware codes (IDevice.Firmware) with settings pages: the pump controllers 2, 5 and 6 share
    /// one layout, the irrigation machine 3 (as GetModel's Irridrive) has its own.
    /// </summary>
    public enum EnumMqttFirmwareType { NORROVAN_021 = 2, IRRIDRIVE = 3, NORROVAN_022S = 5, NORROVAN_024 = 6 }
    /// <summary>
    /// The ordinals 0 to 7 are implicit, so this member order is the runtime index order.
    /// </summary>
    public enum EnumMqttRuntimeIdx
    {
        /// <summary>RunTime non definito</summary>
        IDX_RUNT_UNKNOWN,

        /// <summary>RunTime per cambiamento tipo di evento</summary>
        IDX_RUNT_EVENT,

        /// <summary>RunTime per cambiamento dati macchina</summary>
        IDX_RUNT_MACHINE,

        /// <summary>RunTime per cambiamento dati irrigazione</summary>
        IDX_RUNT_IRRIGATION,

        /// <summary>RunTime per cambiamento dati macchina</summary>
        IDX_RUNT_DATA,

        /// <summary>RunTime per cambiamento dati irrigazione</summary>
        IDX_RUNT_STAGEV,

        /// <summary>RunTime per cambiamento dati Inverter</summary>
        IDX_RUNT_INVERTER,

        /// <summary>RunTime per cambiamento dati motore pompa</summary>
        IDX_RUNT_ENGINE
    }
    /// <summary>
    /// Field names in the setup structures, used through nameof; the values mean nothing.
    /// </summary>
    public enum EnumMqttSpecificTopics
    {
        A02, A03, A04, A05, A06, A07, A08, A09, A10, A11, A12, A13, A14, A15,
        E01, E02, E03, E04, E05, E06, E07, E08, E09, E12, E13, E14, E15, E16, E18,
        M01, M02, M03, M04, M05, M06, M07, M08, M09, M10, M11, M12, M13, M14, M15, M16, M17, M18,
        M19, M20, M21, M22, M23,
        N03, N04, N06, N07, N08, N09, N10, N11, N12, N13, N14, N15,
        P01, P02, P06, P07, P08, P09,
        U01, U02, U03, U04, U05, U06, U07, U08, U09, U10,
        diamIntReel, diamPipe, filterSpeed, kLenPipe, kReelFill, lenPipe, literTank_Irridrive,
        maxSpeed, numPulses, polEmergency, pressionCheck, programName, rainfallEnable,
        rpmRatio_Irridrive, rpmStarter_Irridrive, startPressure, tmOpenBypass, tmOpenHPress,
        tmOpenLPress, tmOpenSprinkler, tolerance, typeMachine, withIntReel
    }
    public enum EnumMqttTopicDirection { Send, Receive }
    public enum EnumNotificationType { Info,Warning,Alarm }
    /// <summary>
    /// The values are command bytes: 0x5x for XModem transfer and 0xAx for write/read.
    /// </summary>
    public enum EnumPayloadType
    {
        XModemTransmission = 0x50,
        XModemConnection = 0x51,
        Write = 0xA0,
        Read = 0xA1
    }
    public enum EnumPlatform
    {
        ZalriLia = 0,
        ID4Multidrive = 1
    }
    /// <summary>
    /// The ordinals 0, 1 and 2 match the MQTT QoS levels.
    /// </summary>
    public enum EnumQoS { AtMostOnce, AtLeastOnce, ExactlyOnce }
    /// <summary>
    /// Compared with a picker's object number: -1 is the picker's default object
    /// (EnumMqttDefaultTopics.Unknown), so a picker whose object is not set yet gets the empty model.
    /// </summary>
    public enum EnumStructureType { ST_RECIPE_NEEBO = -1 }
    public enum EnumSystemResponse { Nothing, Accepted, Refused }
    /// <summary>
    /// The numeric values 0 to 4 are explicit, so reordering the members does not change them.
    /// </summary>
    public enum EnumTopicType
    {
        /// <summary>Used only for frimware update</summary>
        Initializing = 0,

        /// <summary>Esprime un'informazione di lettura cella di memoria</summary>
        Running = 1,

        /// <summary>Esprime un'informazione di scrittura cella di memoria</summary>
        Service = 2,

        /// <summary>Esprime l'asserzione del Device in ricezione di un Service</summary>
        Acknowledge = 3,

        /// <summary>Esprime un'informazione di scrittura di un comando specifico</summary>
        Command = 4
    }
    /// <summary>
    /// Product families by firmware code, as LibDVCStatus's images: 2 diesel pump, 5 electric pump,
    /// 6 inverter pump.
    /// </summary>
    public enum ID4ProductFamily
    {
        PumpsDevice = EnumMqttFirmwareType.NORROVAN_021,
        Generic1_PumpsDevice = EnumMqttFirmwareType.NORROVAN_022S,
        Generic2_PumpsDevice = EnumMqttFirmwareType.NORROVAN_024
    }
    /// <summary>
    /// The app's language ids (AppViewModel.CurrentLanguage, the structures' TranslationId), in
    /// picker order from 0.
    /// </summary>
    public enum LanguageTypes { I, GB, F, E, D }
}
namespace ZalriLia.Lib.Models
{
    public enum DataStructVersion { Ver_11_Uart = 11 }
}
namespace ZalriLia.Lib.Translations
{
    /// <summary>
    /// Language ids as byte constants, so that they serve as case labels of a byte switch.
    /// </summary>
    public static class Language
    {
        public const byte IT = (byte)LanguageTypes.I;
        public const byte FR = (byte)LanguageTypes.F;
        public const byte ES = (byte)LanguageTypes.E;
        public const byte DE = (byte)LanguageTypes.D;
    }
}
