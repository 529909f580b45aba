namespace ZalriLia.Lib.Models.MasterData
{

    /// <summary>
    /// This is one permitted value of a parameter. DataValue holds its raw bytes, used when
    /// matching device data.
    /// </summary>
    public interface IDataValue : IF2xp, IBaseDataType, IConvertData
    {
        int Index { get; }

        string Name { get; }

        /// <summary>
        /// Immagine associata
        /// </summary>
        string ImageName { get; }

        /// <summary>
        /// Stato di un device se associato
        /// </summary>
        EnumDeviceStatus? State { get; }

        /// <summary>
        /// This holds the raw bytes compared against a device value.
        /// </summary>
        byte[] DataValue { get; }
    }
}
