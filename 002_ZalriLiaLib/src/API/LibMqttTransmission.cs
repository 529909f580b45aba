/*
 * Base for MQTT payload objects, holding the topic, raw Buffer, declared Size, object and index
 * bytes and the firmware version bytes. Its IDynamicStructure members are explicit no-op
 * implementations. Code working through that interface sees no fields, gets null or default values
 * and adds nothing.
 */
namespace ZalriLia.Lib.API
{
    using System;
    using System.Collections.Generic;
    using ZalriLia.Lib.Models.MasterData;

    public class LibMqttTransmission : LibF2xp, IDynamicStructure
    {

        public LibMqttTopic MqttTopic
        {
            get; set;
        }

        public byte[] Buffer { get; set; }

        /// <summary>
        /// Size is stored separately and is not kept equal to Buffer.Length here.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Firmware number
        /// </summary>
        public byte Firmware { get; set; }

        /// <summary>
        /// Firmware hardware identification
        /// </summary>
        public byte Hardware { get; set; }

        /// <summary>
        /// Firmware build number
        /// </summary>
        public byte Build { get; set; }

        /// <summary>
        /// Firmware platform type
        /// </summary>
        public byte Platform { get; set; }

        /// <summary>
        /// An empty array rather than null, so callers can enumerate it directly.
        /// </summary>
        IEnumerable<IDataType> IDynamicStructure.DataTypes => new IDataType[0];

        IMqttTopic IDynamicStructure.MqttTopic => MqttTopic;

        public byte Obj
        {
            get; set;
        }

        public byte Idx
        {
            get; set;
        }

        public byte StructVersion { get; set; }

        void IDynamicStructure.AddDataType(IDataType dataType, IValuesCollection allowedData)
        {

        }

        int IDynamicStructure.AddDataType(IDataType[] dataTypes)
        {
            return 0;
        }

        object IDynamicStructure.GetValue(string dataName)
        {
            return null;
        }

        T IDynamicStructure.GetValue<T>(string dataName)
        {
            return default(T);
        }

        T IDynamicStructure.GetStructureValue<T>(string dataName)
        {
            return default(T);
        }

        void IDynamicStructure.SetDefaultData()
        {
        }
    }
}
