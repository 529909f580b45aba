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
    /// wire.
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


        /// <summary>Service Disabled</summary>
        ServiceDisabled = 158,

        /// <summary>Service Enabled</summary>
        ServiceEnabled = 159,

        /// <summary>Update death firmware</summary>
        FirmwareUpdate = 160,

        /// <summary>Link device to user for mqtt</summary>
        LinkDevice = 161             
    }
    /// <summary>
    /// Members without explicit values are numbered from 0 in order, so inserting one renumbers all
    /// later types. Dummy and Unknown sit at the int extremes so that they stay out of that range.
    /// </summary>
    public enum EnumDataTypes
    {
        ArrayOfBytes, Boolean, Byte, SByte, Char, Decimal, Double,
        Single, Int32, UInt32, Int64, UInt64, Int16, UInt16, String, PayloadToString, Switches, DateTime,
        DeviceStatus, Timer, Time, SystemTick,HHmm,MMss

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
        Unknown = 255
    }
    /// <summary>
    /// NAN is 0. ACK 0xAA and NAK 0x55 are bitwise complements of each other, so the two responses
    /// differ in every bit.
    /// </summary>
    public enum EnumDeviceResponse { NAN = 0, ACK = 0xAA, NAK = 0x55 }
    /// <summary>
    /// StandBy through SubscriptionExpired are implicitly 1 to 6, and FirmwareUpdate is implicitly
    /// 11. Connected starts a separate block at 10, and Disconnected is set apart at 99.
    /// </summary>
    public enum EnumDeviceStatus
    {
        Unknown = 0,
        StandBy,    Alarm,  Warnings, Busy,    Running,
        SubscriptionExpired
        ,
        Connected = 10,
        FirmwareUpdate,



        Disconnected = 99
    }
    /// <summary>
    /// The numeric values follow HTTP status codes. Unknow is -1 so that it stays outside that
    /// range.
    /// </summary>
    public enum EnumErrorCode
    {
        Ok = 200,
        Found = 303,
        BadRequest = 400,
        NotFound = 404,
        BadGateway = 502,

        // custom
        Unknow = -1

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
        UNKNOWN = -1
    }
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
}
