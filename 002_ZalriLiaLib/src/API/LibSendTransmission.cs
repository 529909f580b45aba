/*
 * Outgoing message carrying an object byte, a raw buffer and an optional client id, usable
 * wherever IDynamicStructure is expected. Its interface members report zero sizes and versions, a
 * null DataTypes and a new light topic, and ignore added data types.
 */
namespace ZalriLia.Lib.API
{
    using System;
    using System.Collections.Generic;
    using ZalriLia.Lib.Models.MasterData;


    public class LibSendTransmission : LibF2xp, IDynamicStructure
    {
        public LibSendTransmission()
        {
            // The default instance uses object 0 and an empty buffer.
            Obj = 0;
            Buffer = new byte[0];
        }

        public LibSendTransmission(EnumMqttDefaultTopics obj, byte[] buffer, byte? clientId = null)
        {
            Obj = (byte)obj;
            // The caller's array is kept, not copied, so later changes to it alter this message.
            Buffer = buffer;
            ClientId = clientId;
        }

        public byte? ClientId { get; set; }
        public byte Obj { get; set; } 

        public byte Idx { get; set; } 

        /// <summary>
        /// A new topic instance is created on each access.
        /// </summary>
        IMqttTopic IDynamicStructure.MqttTopic => new LibMqttTopicLight();

        public byte[] Buffer { get; set; }

        int IDynamicStructure.Size => 0;

        byte IDynamicStructure.Firmware => 0;

        byte IDynamicStructure.Hardware => 0;

        byte IDynamicStructure.Build => 0;

        byte IDynamicStructure.StructVersion => 0;

        /// <summary>
        /// Unlike LibMqttTransmission, this returns null, so enumerating callers need a null check.
        /// </summary>
        IEnumerable<IDataType> IDynamicStructure.DataTypes => null;

        void IDynamicStructure.AddDataType(IDataType dataType, IValuesCollection allowedData)
        {
        }

        int IDynamicStructure.AddDataType(IDataType[] dataTypes)
        {
            return 0;
        }

        T IDynamicStructure.GetStructureValue<T>(string dataName)
        {
            return default(T);
        }

        object IDynamicStructure.GetValue(string dataName)
        {
            return null;
        }

        T IDynamicStructure.GetValue<T>(string dataName)
        {
            return default(T);
        }

        void IDynamicStructure.SetDefaultData()
        {
        }
    }
}
