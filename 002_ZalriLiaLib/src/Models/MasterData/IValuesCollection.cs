/*
 * Collection of LibDataValue that also accepts IDataValue through Add, carrying conversion data
 * and lookup by value.
 */
using System.Collections.Generic;

namespace ZalriLia.Lib.Models.MasterData
{

    public interface IValuesCollection: ICollection<LibDataValue>, IF2xp, IConvertData
    {
        void Add(IDataValue value);

        EnumAllowedValuesType CollectionType { get; }
        IDataValue[] AllowedValues { get;  }

        IDataValue GetDataByValue<T>(T value);

    }
}
