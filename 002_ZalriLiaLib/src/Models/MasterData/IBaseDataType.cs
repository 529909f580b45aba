using ZalriLia.Lib.Models.Translations;
using System.Collections.Generic;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// Value holds raw device bytes. OrderType says how to read multi-byte values, with Motorola
    /// meaning big-endian and Intel meaning little-endian.
    /// </summary>
    public interface IBaseDataType: IConvertData
    {
        /// <summary>
        /// Return data value
        /// </summary>
        /// <value>The value.</value>
        byte[] Value { get; }

        /// <summary>
        /// Return data value
        /// </summary>
        /// <value>The value.</value>
        byte[] SendAlert { get; }

        /// <summary>
        /// Set value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        void SetAlert<T>(T value);

        // Extended interface
        EnumByteOrderType OrderType { get; }

        /// <summary>
        /// This returns the decoded value as an object. The generic overload below returns it
        /// typed.
        /// </summary>
        dynamic GetValue();

        T GetValue<T>();
        /// <summary>
        /// The firmware parameter is nullable so that a caller without a firmware version can still
        /// ask for a translation.
        /// </summary>
        ITranslation GetCurrentTranslation(byte? firmware);
        IEnumerable<ITranslation> Translations { get; }
    }

    public interface IConvertData
    {
        /// <summary>
        /// OffSet is a signed 16-bit offset applied with ConvertionRate when values pass between
        /// device and platform units.
        /// </summary>
        short OffSet { get; }

        /// <summary>
        /// Oggetto di conversione
        /// <para><b>Device ->  Multidrive</b> Numero per cui il valore dev'essere moltiplicato</para>
        /// <para>ESEMPIO: Dato  Dev =  2, Md = 20  Rate = 10 </para>
        /// <para><b>Multidrive ->  Device</b> Numero per cui il valore dev'essere diviso</para>
        /// <para>ESEMPIO: Dato  Dev =  20, Md = 2 Rate = 10</para>
        /// </summary>
        double ConvertionRate { get; }
        /// <summary>
        /// ParameterType and ValueDataType can differ, for example a device UInt16 shown as a
        /// Double after rate conversion.
        /// </summary>
        EnumDataTypes ParameterType { get; }
        EnumDataTypes ValueDataType { get; }
    }




}
