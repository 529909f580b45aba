using System;
using System.Collections.Generic;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// Interface per dati macchina recuperati da <see cref="DynamicStructure"/>
    /// </summary>
    public interface IDynamicStructure : IF2xp
    {
        /// <summary>
        /// Obj and Idx are bytes, so the object numbers used here go up to 255.
        /// </summary>
        byte Obj { get; }

        /// <summary>
        /// Idx relativo al dato passato
        /// </summary>
        byte Idx { get; }

        /// <summary>
        /// Topic di riferimento per il parametro
        /// </summary>
        IMqttTopic MqttTopic { get; }

        /// <summary>
        /// Buffer holds the raw structure bytes. Size is expected to match the total length of the
        /// contained data types.
        /// </summary>
        byte[] Buffer { get; }

        int Size { get; }

        byte Firmware { get; }
        byte Hardware { get; }
        byte Build { get; }
        byte StructVersion { get; }



        IEnumerable<IDataType> DataTypes { get; }

        void AddDataType(IDataType dataType, IValuesCollection allowedData = null);

        /// <summary>
        /// Returns an int count for the added data types.
        /// </summary>
        int AddDataType(IDataType[] dataTypes);

        dynamic GetValue(string dataName);

        T GetStructureValue<T>(string dataName);
        T GetValue<T>(string dataName);
        /// <summary>
        /// Resets the contained data types to their default values.
        /// </summary>
        void SetDefaultData();
    }
}
