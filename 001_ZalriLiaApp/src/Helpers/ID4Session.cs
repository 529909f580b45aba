/*
 * Holds app-wide static state for devices and builds their settings screens from it. SetStructures
 * takes the structures for one key, indexes each one by its Obj byte and, for the OBJ_DATA
 * structure, also fills RunStructures and the per-key Alarms and StatusList tables.
 * GetSettingsForDevice looks up a device in Devices by serial. It then picks a layout from the
 * device's firmware byte and returns ordered ID4SettingsGroup lists for programs, configuration
 * and diagnostics, filtered by the requested SettingsType and gated by device flags or the current
 * user's operator role. ResetAllData unsubscribes every known device through MqttHelper, replaces
 * the device collections and clears the stored device list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLia.App.Enums.Devices;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views;
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Forms;

namespace ZalriLia.App.Helpers
{
    /// <summary>
    /// All members are static, so every caller in the process reads and writes the same
    /// dictionaries and collections. ResetAllData replaces only Devices and LightDevices; the
    /// structure, alarm and status tables keep their entries.
    /// </summary>
    public static class ID4Session
    {

        /// <summary>
        /// Global data structure
        /// </summary>
        internal static Dictionary<string, Dictionary<byte, LibMqttDataFromDevice>> GlobalStructures { get; set; } = new Dictionary<string, Dictionary<byte, LibMqttDataFromDevice>>();

        /// <summary>
        /// Device data structure
        /// key: serial
        /// value: Structure
        /// </summary>
        internal static Dictionary<string, LibMqttDataFromDevice> RunStructures { get; set; } = new Dictionary<string, LibMqttDataFromDevice>();

        /// <summary>
        /// Elenco status
        /// </summary>
        public static Dictionary<string, Dictionary<byte, LibDataValue>> StatusList { get; set; } = new Dictionary<string, Dictionary<byte, LibDataValue>>();

        /// <summary>
        /// Elenco allarmi
        /// </summary>
        public static Dictionary<string, Dictionary<byte, LibDataValue>> Alarms { get; set; } = new Dictionary<string, Dictionary<byte, LibDataValue>>();

        /// <summary>
        /// Elenco device
        /// </summary>
        public static ID4DevicesCollection Devices { get; set; } = new ID4DevicesCollection();

        /// <summary>
        /// Elenco device - light
        /// </summary>
        public static Dictionary<string, ID4LightDeviceViewModel> LightDevices { get; set; }
        /// <summary>
        /// Registers structures only the first time a key is seen. If GlobalStructures already
        /// holds the key, the whole call is ignored, even when the new array differs. Example:
        /// SetStructures("A", s1) and then SetStructures("A", s2) leaves only s1's structures under
        /// "A".
        /// </summary>
        public static void SetStructures(string key, LibMqttDataFromDevice[] structures)
        {
            // The empty catch swallows any exception. A failure partway through leaves the key's
            // dictionaries partly filled, and because the key is already in GlobalStructures,
            // later calls for it register nothing more.
            try
            {
                // A null array returns before the key is added, so a later call with a real array
                // for the same key can still register it.
                if (structures == null) return;
                // TryAdd both creates the per-key Obj dictionary and acts as the first-call gate;
                // the loop runs only when the key was new.
                if (GlobalStructures.TryAdd(key, new Dictionary<byte, LibMqttDataFromDevice>()))
                {
                    foreach (var structure in structures)
                    {
                        // Null entries inside the array are skipped, so one missing element does
                        // not stop the rest from being indexed.
                        if (structure is null) continue;
                        // Init runs on every non-null structure before it is offered to the
                        // dictionary. It also runs on one whose Obj turns out to be a duplicate
                        // and is then dropped by TryAdd.
                        structure.Init();
                        // Indexed by the Obj byte. If two structures share an Obj, the first one
                        // in the array is kept and the later one is not stored.
                        GlobalStructures[key].TryAdd(structure.Obj, structure);
                        // Only the OBJ_DATA structure feeds RunStructures, Alarms and StatusList.
                        // If no such structure is in the array, those three tables get no entry
                        // for this key.
                        if (structure.Obj == (byte)EnumMqttDefaultTopics.OBJ_DATA)
                        {
                            // If a second OBJ_DATA structure appears in the same array, these
                            // three TryAdd calls keep the first one's entries. The alarm and state
                            // loops below still run for it and merge in any codes not yet present.
                            RunStructures.TryAdd(key, structure);
                            Alarms.TryAdd(key, new Dictionary<byte, LibDataValue>());
                            StatusList.TryAdd(key, new Dictionary<byte, LibDataValue>());
                            // GetDataType may return null for either name; each lookup is checked
                            // separately, so a structure with only an alarm type still fills
                            // Alarms and leaves StatusList empty for the key.
                            var alarmType = structure.GetDataType("alarm");
                            var statusType = structure.GetDataType("state");
                            if (alarmType != null)
                                foreach (IDataValue d in alarmType.AllowedValuesList)
                                {
                                    // The table key is the first byte of each allowed value's
                                    // Value. Values sharing a first byte keep the first one
                                    // listed. An item that is not a LibDataValue is stored as null
                                    // by the as cast. An empty Value array throws, and the outer
                                    // catch ends the whole registration.
                                    Alarms[key].TryAdd(d.Value[0], d as LibDataValue);
                                }
                            if (statusType != null)
                                foreach (IDataValue d in statusType.AllowedValuesList)
                                {
                                    // Built the same way as the alarm table: keyed by the first
                                    // byte of each allowed state value, first entry wins, and an
                                    // empty Value ends registration through the outer catch.
                                    StatusList[key].TryAdd(d.Value[0], d as LibDataValue);
                                }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Gestione degli edit
        /// </summary>
        internal static List<ID4SettingsGroup> GroupsToRefresh { get; set; } = null;

        /// <summary>
        /// Returns groups in a fixed order: program groups, then user, advanced, manufacturer and
        /// panel, then the diagnostic group. Each section is included when type is All or matches
        /// it. A firmware byte that matches none of the four cases yields an empty list.
        /// </summary>
        public static List<ID4SettingsGroup> GetSettingsForDevice(string serial, SettingsType type = SettingsType.All)
        {
            ID4Device device = Devices[serial];
            var groups = new List<ID4SettingsGroup>();
            // The factory structure is fetched once and reused as the source of the paired data
            // types in the user, advanced, manufacturer and IRRIDRIVE program groups. Those groups
            // call structure.GetDataType without a null check, so the device must have an
            // OBJ_FACTORY structure whenever they are built.
            var structure = device.GetStructure(EnumMqttDefaultTopics.OBJ_FACTORY);
            // Firmware is a byte, so each case casts the enum member to byte for comparison.
            var firmware = device.Firmware;
            // The three NORROVAN firmware types share one layout. IRRIDRIVE has its own.
            switch (firmware)
            {
                case (byte)EnumMqttFirmwareType.NORROVAN_021:
                case (byte)EnumMqttFirmwareType.NORROVAN_022S:
                case (byte)EnumMqttFirmwareType.NORROVAN_024:
                    // Program groups are built only for All or Programs.
                    if (type == SettingsType.All || type == SettingsType.Programs)
                    {
                        // The flag is read first. AppViewModel.CurrentUser is touched only when
                        // ProgramSettings is false, and it must then be non-null. The same
                        // short-circuit order applies to every flag-or-operator check below.
                        if (device.ProgramSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // The crop-names group passes null as a third constructor argument.
                            // Its first entry is shown through StringEntryView; the N entries
                            // carry no paired data type or value.
                            var programName = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_CROP_NAMES, null);
                            programName.AddSetting<StringEntryView>(nameof(EnumMqttSpecificTopics.programName), null);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N08), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N04), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N03), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N07), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N06), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N09), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N10), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N11), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N12), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N15), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N13), null, null, ValuesType.ValueHide);
                            programName.AddSetting(nameof(EnumMqttSpecificTopics.N14), null, null, ValuesType.ValueHide);
                            // The crop-names group goes first in this local list, so it always
                            // precedes the program groups when the list is appended to the result.
                            var result = new List<ID4SettingsGroup>();
                            result.Add(programName);
                            // Builds the enum name from the index: i = 3 gives "OBJ_PROGRAM_3". If
                            // the enum lacks one of the four names, TryParse fails and that
                            // program is skipped without error.
                            for (byte i = 1; i <= 4; i++)
                            {
                                if (Enum.TryParse<EnumMqttDefaultTopics>($"OBJ_PROGRAM_{i}", out var topicName))
                                {
                                    // Uses the two-argument constructor, so no group name is
                                    // passed here, unlike the crop-names group.
                                    var group = new ID4SettingsGroup(device, topicName);
                                    var st = group.Structure;
                                    // A device without this program's structure gets no group for
                                    // it. For example, a device with only programs 1 and 2 returns
                                    // the crop-names group plus two program groups.
                                    if (st != null)
                                    {
                                        // Entries are added in the order written, with A07 before
                                        // A06 and A15 before A13. Reordering these lines changes
                                        // the order of the settings inside the group.
                                        group.AddSetting<StringEntryView>(nameof(EnumMqttSpecificTopics.programName), null);
                                        // A02 is added unpaired; A03 to A14 below are each paired
                                        // with A02's data type taken from this program's own
                                        // structure st, not from the factory structure.
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A02), null, null, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A03), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A04), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        // A05 is the only program entry paired with two values (0
                                        // and 1) instead of the single byte 0.
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A05), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), new byte[] { 0, 1 }, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A07), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A06), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A08), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A09), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A10), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A11), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A12), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A15), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A13), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting(nameof(EnumMqttSpecificTopics.A14), st.GetDataType(nameof(EnumMqttSpecificTopics.A02)), (byte)0, ValuesType.ValueHide);
                                        result.Add(group);
                                    }
                                }
                            }
                            // All program groups are appended only after the loop, so they land
                            // before any configuration group.
                            groups.AddRange(result);
                        }
                    }
                    // Configuration groups are built only for All or Configuration.
                    if (type == SettingsType.All || type == SettingsType.Configuration)
                    {
                        // Unlike the other groups in this model, the NORROVAN user group has no
                        // operator override. It appears only when the device enables user
                        // settings.
                        if (device.UserSettings)
                        {
                            // U01 and U02 pair with the factory M01 data type and value 0. U07
                            // pairs with M05 and value 3 and is the only user entry marked
                            // ValueShow. The rest are unpaired. All these types come from
                            // OBJ_FACTORY, not OBJ_USER.
                            var user = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_USER);
                            user.GroupName = AppResources.lblUser;
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U01), structure.GetDataType(nameof(EnumMqttSpecificTopics.M01)), (byte)0, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U02), structure.GetDataType(nameof(EnumMqttSpecificTopics.M01)), (byte)0, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U03), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U04), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U05), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U06), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U07), structure.GetDataType(nameof(EnumMqttSpecificTopics.M05)), (byte)3, ValuesType.ValueShow);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U08), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U09), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U10), null, null, ValuesType.ValueHide);
                            groups.Add(user);
                        }
                        if (device.AdvancedSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // E01 pairs with factory M05, value 1 and ValueShow. E03 to E08 pair
                            // with M03 and 0, E14 and E15 pair with M02 and 0, and the others are
                            // unpaired. No E10 or E11 entry is added, and E18 comes before E16.
                            var advanced = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_ADVANCED);
                            advanced.GroupName = AppResources.lblAdvanced;
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E01), structure.GetDataType(nameof(EnumMqttSpecificTopics.M05)), (byte)1, ValuesType.ValueShow);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E02), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E03), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E04), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E05), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E06), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E07), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E08), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E09), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E12), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E13), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E14), structure.GetDataType(nameof(EnumMqttSpecificTopics.M02)), (byte)0, ValuesType.ValueHide); // FILTER
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E15), structure.GetDataType(nameof(EnumMqttSpecificTopics.M02)), (byte)0, ValuesType.ValueHide);  //AFTERREMOVE
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E18), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E16), null, null, ValuesType.ValueHide);
                            groups.Add(advanced);
                        }
                        if (device.ManufacturerSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // This group edits OBJ_FACTORY itself, so its pairings point to fields
                            // of the same structure. M09, M10 and M16 pair with M04 and ValueShow;
                            // M12 and M13 with M11; M14 with M03; M17 to M23 with M06; all with
                            // value 0.
                            var manufacturer = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_FACTORY);
                            manufacturer.GroupName = AppResources.lblManufacturer;
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M01), null, null, ValuesType.ValueHide);      // DIAMPULLEY
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M02), null, null, ValuesType.ValueHide);      // DIAMTIRE
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M03), null, null, ValuesType.ValueHide);      //PULSEMETER
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M04), null, null, ValuesType.ValueHide);      //COMMIOR - ANALOG
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M05), null, null, ValuesType.ValueHide);      //DECIMALS
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M06), null, null, ValuesType.ValueHide);      //ANALOGTYPE
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M07), null, null, ValuesType.ValueHide);      //OPENINGTIME
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M08), null, null, ValuesType.ValueHide);      //CLOSURETIME
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M09), structure.GetDataType(nameof(EnumMqttSpecificTopics.M04)), (byte)0, ValuesType.ValueShow);  //COMLENGTH
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M10), structure.GetDataType(nameof(EnumMqttSpecificTopics.M04)), (byte)0, ValuesType.ValueShow);  //COMNUMBER
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M11), null, null, ValuesType.ValueHide);      //COMWPAN
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M12), structure.GetDataType(nameof(EnumMqttSpecificTopics.M11)), (byte)0, ValuesType.ValueHide);  //COMWPANPID
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M13), structure.GetDataType(nameof(EnumMqttSpecificTopics.M11)), (byte)0, ValuesType.ValueHide);  //COMWPANCH
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M14), structure.GetDataType(nameof(EnumMqttSpecificTopics.M03)), (byte)0, ValuesType.ValueHide); //HITTIME
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M15), null, null, ValuesType.ValueHide);          //HITPULSEENABLE
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M16), structure.GetDataType(nameof(EnumMqttSpecificTopics.M04)), (byte)0, ValuesType.ValueShow);  //ANALOGTYPE
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M17), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //RAINSTARTLO
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M18), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //RAINSTARTHI
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M19), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //RAINENDLO
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M20), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //RAINENDHI
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M21), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //LIGHTLO
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M22), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //LIGHTHI
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M23), structure.GetDataType(nameof(EnumMqttSpecificTopics.M06)), (byte)0, ValuesType.ValueHide);  //DARKHI
                            groups.Add(manufacturer);
                        }
                        if (device.PanelSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // All six panel entries are unpaired and added in the order P02, P06,
                            // P01, P07, P08, P09. The IRRIDRIVE panel group below uses the same
                            // list and order.
                            var panel = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_PANEL);
                            panel.GroupName = AppResources.Panel;
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P02), null, null, ValuesType.ValueHide);    // TIMEPANELOFF
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P06), null, null, ValuesType.ValueHide);    //TOLERANCE
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P01), null, null, ValuesType.ValueHide);     //LANGUAGE
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P07), null, null, ValuesType.ValueHide);    //AUTOLOCK
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P08), null, null, ValuesType.ValueHide);    //INVISIBLE PROGRAM
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P09), null, null, ValuesType.ValueHide);    //ENABLE DECIMALS
                            groups.Add(panel);
                        }
                    }
                    // The diagnostic group has no device flag or operator check; it is added
                    // whenever type is All or Diagnostic.
                    if (type == SettingsType.All || type == SettingsType.Diagnostic)
                    {
                        // Built from the device alone, with no topic or name argument. Each entry
                        // is an AddDiagnostic call keyed by a DiagnosticStructure byte.
                        var configuration = new ID4SettingsGroup(device); //Parametrizzazione
                        // On NORROVAN firmware, some diagnostics are paired with a factory data type
                        // and the value 0. WIFISTATUS pairs with M01, WIFISIGNAL with M02,
                        // WIFISSID with M10, MQTTCONNECTION with M09, ETHERNET with M11, LUX with
                        // M06 and TEMPERATURE with M04.
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WIFISTATUS, device.GetDataType(nameof(EnumMqttSpecificTopics.M01), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        // The paired lookups go through device.GetDataType with the OBJ_FACTORY
                        // topic instead of the local structure variable. Each also passes false
                        // before the value 0.
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WIFISIGNAL, device.GetDataType(nameof(EnumMqttSpecificTopics.M02), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WIFISSID, device.GetDataType(nameof(EnumMqttSpecificTopics.M10), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.MQTTCONNECTION, device.GetDataType(nameof(EnumMqttSpecificTopics.M09), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.ETHERNET, device.GetDataType(nameof(EnumMqttSpecificTopics.M11), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        // IOINPUT, BATTERYVOLTAGE, WPAN and the four entries from SIGFOX onward
                        // take only the diagnostic id, with no paired type or value.
                        configuration.AddDiagnostic((byte)DiagnosticStructure.IOINPUT);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.BATTERYVOLTAGE);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WPAN);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.LUX, device.GetDataType(nameof(EnumMqttSpecificTopics.M06), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.TEMPERATURE, device.GetDataType(nameof(EnumMqttSpecificTopics.M04), EnumMqttDefaultTopics.OBJ_FACTORY), false, (byte)0);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.SIGFOX);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.LORA);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.OUTPUT);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.OBSTACLESENSOR);
                        groups.Add(configuration);
                    }
                    // Ends the NORROVAN layout so control skips the IRRIDRIVE case.
                    break;
                case (byte)EnumMqttFirmwareType.IRRIDRIVE:
                    // lenPipe is read from the factory object before any section check, so it is
                    // read even for a Diagnostic-only request. It is used only as the maximum
                    // applied to the zone meter fields.
                    ushort lenPipe = device.GetValue<ushort>(nameof(EnumMqttSpecificTopics.lenPipe), EnumMqttDefaultTopics.OBJ_FACTORY);
                    // Program groups for IRRIDRIVE are built only for All or Programs, under the
                    // same flag-or-operator rule.
                    if (type == SettingsType.All || type == SettingsType.Programs)
                    {
                        if (device.ProgramSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            var groupList = new List<ID4SettingsGroup>();
                            // Iterates a one-element name list, so at most one program group,
                            // built on OBJ_MANUAL, is produced. If that name does not parse, no
                            // program group is added.
                            foreach (string p in new string[] { "OBJ_MANUAL" })
                            {
                                if (Enum.TryParse<EnumMqttDefaultTopics>(p, out var topicName))
                                {
                                    // The third argument passes AppResources.Program as the
                                    // group's name.
                                    var group = new ID4SettingsGroup(device, topicName, AppResources.Program);
                                    var st = group.Structure;
                                    // Without an OBJ_MANUAL structure on the device, the program
                                    // section adds nothing.
                                    if (st != null)
                                    {
                                        // Zones 1 to 3 are built in the loop. For i = 2, the
                                        // separator text is AppResources.Zone with "{-idx-}"
                                        // replaced by "2". It is followed by p_meters_2 and by
                                        // p_speed_2 and p_rainfall_2, which are paired with
                                        // p_meters_2's data type and value 0.
                                        for (byte i = 1; i < 4; i++)
                                        {
                                            // The maximum is set before the zone's settings are
                                            // added, once per zone 1 to 3, with the same lenPipe
                                            // value each time.
                                            device.SetMaxValue($"p_meters_{i}", lenPipe, EnumMqttDefaultTopics.OBJ_CROP_NAMES);
                                            group.AddSetting<GroupSeparatorView>(AppResources.Zone.Replace("{-idx-}", i.ToString()), null);
                                            group.AddSetting($"p_meters_{i}", null, null, ValuesType.ValueHide);
                                            group.AddSetting($"p_speed_{i}", st.GetDataType($"p_meters_{i}"), (byte)0, ValuesType.ValueHide);
                                            group.AddSetting($"p_rainfall_{i}", st.GetDataType($"p_meters_{i}"), (byte)0, ValuesType.ValueHide);
                                        }
                                        // Zone 4 is added outside the loop, and its meters field
                                        // gets no SetMaxValue call. Its speed and rainfall entries
                                        // pass null as the value, where zones 1 to 3 pass (byte)0.
                                        group.AddSetting<GroupSeparatorView>(AppResources.Zone.Replace("{-idx-}", "4"), null);
                                        group.AddSetting("p_meters_4", null, null, ValuesType.ValueHide);
                                        group.AddSetting("p_speed_4", st.GetDataType("p_meters_4"), null, ValuesType.ValueHide);
                                        group.AddSetting("p_rainfall_4", st.GetDataType("p_meters_4"), null, ValuesType.ValueHide);

                                        // Both sprinkler entries take tmOpenSprinkler's data type
                                        // from the factory structure, not from st, with value 0.
                                        group.AddSetting<GroupSeparatorView>(AppResources.OtherData, null);
                                        group.AddSetting("p_startPause", null, null, ValuesType.ValueHide);
                                        group.AddSetting("p_endPause", null, null, ValuesType.ValueHide);
                                        group.AddSetting("p_stopMeter", null, null, ValuesType.ValueHide);
                                        group.AddSetting("p_meterOpenSprinkler", structure.GetDataType("tmOpenSprinkler"), (byte)0, ValuesType.ValueHide);
                                        group.AddSetting("p_timeOpenSprinkler", structure.GetDataType("tmOpenSprinkler"), (byte)0, ValuesType.ValueHide);
                                        groupList.Add(group);
                                    }
                                }
                            }
                            // The single program group is appended before any configuration group.
                            groups.AddRange(groupList);
                        }
                    }
                    // Configuration groups for IRRIDRIVE are built only for All or Configuration.
                    if (type == SettingsType.All || type == SettingsType.Configuration)
                    {
                        // In IRRIDRIVE, unlike NORROVAN, operators also see the user group.
                        if (device.UserSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // All four user entries are unpaired.
                            var user = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_USER);
                            user.GroupName = AppResources.lblUser;
                            user.AddSetting(nameof(EnumMqttSpecificTopics.pressionCheck), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.startPressure), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.tolerance), null, null, ValuesType.ValueHide);
                            user.AddSetting(nameof(EnumMqttSpecificTopics.U10), null, null, ValuesType.ValueHide);
                            groups.Add(user);
                        }
                        if (device.AdvancedSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // All nine advanced entries are unpaired, unlike the NORROVAN advanced
                            // group.
                            var advanced = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_ADVANCED);
                            advanced.GroupName = AppResources.lblAdvanced;
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.rainfallEnable), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E16), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.filterSpeed), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E13), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.kReelFill), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.kLenPipe), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E04), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.E06), null, null, ValuesType.ValueHide);
                            advanced.AddSetting(nameof(EnumMqttSpecificTopics.maxSpeed), null, null, ValuesType.ValueHide);
                            groups.Add(advanced);
                        }
                        if (device.ManufacturerSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            // M11, rpmRatio_Irridrive, rpmStarter_Irridrive and
                            // literTank_Irridrive pair with typeMachine's data type, value 1 and
                            // ValueShow. All other factory entries are unpaired.
                            var manufacturer = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_FACTORY);
                            manufacturer.GroupName = AppResources.lblManufacturer;

                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.typeMachine), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.polEmergency), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.M11), structure.GetDataType(nameof(EnumMqttSpecificTopics.typeMachine)), (byte)1, ValuesType.ValueShow); //COMWPAN
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.diamPipe), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.numPulses), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.lenPipe), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.diamIntReel), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.withIntReel), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.rpmRatio_Irridrive), structure.GetDataType(nameof(EnumMqttSpecificTopics.typeMachine)), (byte)1, ValuesType.ValueShow);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.rpmStarter_Irridrive), structure.GetDataType(nameof(EnumMqttSpecificTopics.typeMachine)), (byte)1, ValuesType.ValueShow);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.literTank_Irridrive), structure.GetDataType(nameof(EnumMqttSpecificTopics.typeMachine)), (byte)1, ValuesType.ValueShow);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.tmOpenBypass), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.tmOpenHPress), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.tmOpenLPress), null, null, ValuesType.ValueHide);
                            manufacturer.AddSetting(nameof(EnumMqttSpecificTopics.tmOpenSprinkler), null, null, ValuesType.ValueHide);

                            groups.Add(manufacturer);
                        }
                        if (device.PanelSettings || AppViewModel.CurrentUser.IsOperator)
                        {
                            var panel = new ID4SettingsGroup(device, EnumMqttDefaultTopics.OBJ_PANEL);
                            panel.GroupName = AppResources.Panel;
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P02), null, null, ValuesType.ValueHide);    // TIMEPANELOFF
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P06), null, null, ValuesType.ValueHide);    //TOLERANCE
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P01), null, null, ValuesType.ValueHide);     //LANGUAGE
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P07), null, null, ValuesType.ValueHide);    //AUTOLOCK
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P08), null, null, ValuesType.ValueHide);    //INVISIBLE PROGRAM
                            panel.AddSetting(nameof(EnumMqttSpecificTopics.P09), null, null, ValuesType.ValueHide);    //ENABLE DECIMALS
                            groups.Add(panel);
                        }
                    }
                    // As in NORROVAN, the diagnostic group has no device flag or operator check
                    // and is added whenever type is All or Diagnostic.
                    if (type == SettingsType.All || type == SettingsType.Diagnostic)
                    {
                        // IRRIDRIVE diagnostics are the same entries as for NORROVAN, in the same
                        // order, but none of them is paired with a data type or value.
                        var configuration = new ID4SettingsGroup(device); //Parametrizzazione
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WIFISTATUS);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WIFISIGNAL);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WIFISSID);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.MQTTCONNECTION);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.ETHERNET);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.IOINPUT);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.BATTERYVOLTAGE);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.WPAN);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.LUX);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.TEMPERATURE);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.SIGFOX);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.LORA);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.OUTPUT);
                        configuration.AddDiagnostic((byte)DiagnosticStructure.OBSTACLESENSOR);
                        groups.Add(configuration);
                    }
                    // Ends the IRRIDRIVE layout; any other firmware byte falls through the switch
                    // with no groups added.
                    break;
            }
            // May be empty: for an unmatched firmware, or when every gate in the selected sections
            // fails and the section has no ungated group.
            return groups;
        }

        /// <summary>
        /// Does nothing when Devices is null, and LightDevices is then left as is. LightDevices has
        /// no initializer and is set only here in this file, so it stays null until this runs with
        /// a non-null Devices. GlobalStructures, RunStructures, Alarms and StatusList are not
        /// cleared, so SetStructures for a key seen before still registers nothing afterward.
        /// </summary>
        public static void ResetAllData()
        {
            if (Devices != null)
            {
                // Unsubscribing has to happen before Devices is replaced, because the serials are
                // read from the old collection and cannot be reached through Devices afterward.
                foreach (ID4Device device in Devices)
                {
                    // Each device has both its details and its device subscription removed, in
                    // that order.
                    MqttHelper.UnsubscribeDetails(device.Serial);
                    MqttHelper.UnsubscribeDevice(device.Serial);
                }
                // A new instance replaces the old one instead of clearing it, so code that still
                // holds the previous collection keeps seeing the old devices.
                Devices = new ID4DevicesCollection();
                LightDevices = new Dictionary<string, ID4LightDeviceViewModel>();
                // Stores null under the Devices key, so the persisted device list matches the
                // now-empty collection.
                DatabaseHelper.SetEtcValue<string>(nameof(EtcValues.Devices), null);
            }
        }

    }
}
