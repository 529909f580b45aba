/*
 * Keeps an ordered list of LibDataValue items together with a dictionary that maps each item's
 * double key, taken from APIHelper.GetStructureValue, to the item, so values can be reached by
 * position or by value. Add, Remove, Clear and the AllowedValues setter each update both stores,
 * and Add and Remove give each item its list position as Index. The explicit IConvertData members
 * pass DataType's settings through, with neutral defaults when it is null.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.MasterData
{
    public abstract class LibBaseValuesCollection : IValuesCollection, ICollection<LibDataValue>, IEnumerable<LibDataValue>, IEnumerable, IF2xp, IConvertData
    {
        protected string Name;

        [XmlIgnore]
        [JsonIgnore]
        public LibDataType DataType { get; set; }

        public LibBaseValuesCollection()
        {
            // Only this constructor creates the lookup up front. The one taking a collection type
            // leaves it null until AddToKeyValue creates it, so GetDataByValue returns null before
            // the first item.
            _keyValuePairs = new Dictionary<double, IDataValue>();
        }

        void AddToKeyValue(IDataValue value)
        {
            var key = APIHelper.GetStructureValue<double>(value);
            if(_keyValuePairs == null)
            {
                _keyValuePairs = new Dictionary<double, IDataValue>();
            }
            // Items whose keys collide share one entry: the one added later replaces the earlier
            // in the lookup, while both stay in the list.
            if (!_keyValuePairs.ContainsKey(key))
            {
                _keyValuePairs.Add(key, value);
            }
            else
            {
                _keyValuePairs[key] = value;
            }
        }


        void IValuesCollection.Add(IDataValue value)
        {
            Add(value as LibDataValue);
        }

        private List<LibDataValue> data = new List<LibDataValue>();

        public LibBaseValuesCollection(EnumAllowedValuesType collectionType)
        {
            CollectionType = collectionType;
        }

        /// <summary>
        /// An index at or past the item count returns false with allowedValue null. Each call
        /// copies the list through the AllowedValues getter.
        /// </summary>
        public bool TryGetAllowedValueByIdx(int idx, out LibDataValue allowedValue)
        {
            allowedValue = null;
            if (AllowedValues != null)
            {
                if (idx < AllowedValues.Length)
                {
                    allowedValue = AllowedValues[idx];
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Matches only the first byte of each item's Value and returns the first match in list
        /// order; items with a null or empty Value are skipped.
        /// </summary>
        public bool TryGetAllowedValueByValue(byte value, out LibDataValue allowedValue)
        {
            allowedValue = null;
            if (AllowedValues != null)
            {
                foreach (LibDataValue v in AllowedValues)
                {
                    if (v.Value != null && v.Value.Length > 0 && v.Value[0] == value)
                    {
                        allowedValue = v;
                        return true;
                    }
                }
            }
            return false;
        }




        public EnumAllowedValuesType CollectionType { get; set; }

        /// <summary>
        /// The getter returns a fresh array copy, so changing that array leaves the collection as
        /// it is.
        /// </summary>
        public LibDataValue[] AllowedValues
        {
            get
            {
                if (data == null)
                {
                    data = new List<LibDataValue>();
                }
                return data.ToArray();
            }
            // Unlike Add, the setter leaves each item's ValuesCollection and Index as they were.
            // It starts a new lookup so that keys of replaced items do not linger.
            set
            {
                data = new List<LibDataValue>(value);
                _keyValuePairs = new Dictionary<double, IDataValue>();
                if (value != null)
                {
                    foreach(var v in value)
                    {
                        AddToKeyValue(v);
                    }
                }
            }
        }



        /// <summary>
        /// Keeps the order of indices, repeats items for repeated indices and skips indices out of
        /// range: with three items, {2, 0, 9} yields items 2 and 0.
        /// </summary>
        public IDataValue[] GetByIndices(int[] indices)
        {
            List<IDataValue> ret = new List<IDataValue>();
            if (indices != null)
            {
                if (data != null)
                {
                    foreach (int i in indices)
                    {
                        if (i >= 0 && i < data.Count)
                        {
                            ret.Add(data[i]);
                        }
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Position i set to true picks item i, and positions past the item count are ignored, so
        /// {true, false, true} yields items 0 and 2.
        /// </summary>
        public IDataValue[] GetByBooleans(bool[] indices)
        {
            List<IDataValue> ret = new List<IDataValue>();
            if (indices != null)
            {
                if (data != null)
                {
                    for (int i = 0; i < indices.Length; i++)
                    {
                        if (indices[i] && i < data.Count)
                        {
                            ret.Add(data[i]);
                        }
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Enumerates a snapshot array, so adding or removing items during a loop does not disturb
        /// it. The generic LibDataValue enumerator further down walks the live list instead.
        /// </summary>
        public IEnumerator<IDataValue> GetEnumerator()
        {
            foreach(var v in AllowedValues)
            {
                yield return v;
            }
        }


        public void Add(LibDataValue value)
        {
            if (data == null)
            {
                data = new List<LibDataValue>();
            }
            value.ValuesCollection = this;
            // Index is the item's list position, taken before the item is appended.
            value.Index = data.Count;
            data.Add(value);
            AddToKeyValue(value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Clear()
        {
            if (data == null)
            {
                data = new List<LibDataValue>();
            }
            data.Clear();
            // A new empty lookup makes GetDataByValue find nothing after clearing.
            _keyValuePairs = new Dictionary<double, IDataValue>();
        }

        public bool Contains(LibDataValue item)
        {
            if (data == null)
            {
                data = new List<LibDataValue>();
            }
            return data.Contains(item);
        }

        public void CopyTo(LibDataValue[] array, int arrayIndex)
        {
            if (data == null)
            {
                data = new List<LibDataValue>();
            }
            data.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Like Clear, Remove rebuilds the lookup, so a removed item is no longer reached through
        /// GetDataByValue, and each value left takes its position as Index, as Add gives it.
        /// </summary>
        public bool Remove(LibDataValue item)
        {
            if (data == null)
            {
                data = new List<LibDataValue>();
            }
            // Only the first equal item is removed. When none is found, the Index values and the
            // lookup stay as they were.
            if (!data.Remove(item))
            {
                return false;
            }
            _keyValuePairs = new Dictionary<double, IDataValue>();
            for (int i = 0; i < data.Count; i++)
            {
                data[i].Index = i;
                AddToKeyValue(data[i]);
            }
            return true;
        }

        IEnumerator<LibDataValue> IEnumerable<LibDataValue>.GetEnumerator()
        {
            if (data == null)
            {
                data = new List<LibDataValue>();
            }
            return data.GetEnumerator();
        }

        private Dictionary<double, IDataValue> _keyValuePairs = null;

        public IDataValue GetDataByValue<T>(T value)
        {
            if (value == null)
            {
                return null;
            }
            if(_keyValuePairs == null)
            {
                return null;
            }
            // The argument is converted to double to match the lookup keys, so a byte 3 and an int
            // 3 both look up key 3.0.
            double key = (double)Convert.ChangeType(value, typeof(double));
            if(_keyValuePairs.TryGetValue(key, out var result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Builds another copy, typed as IDataValue, from the AllowedValues getter.
        /// </summary>
        IDataValue[] IValuesCollection.AllowedValues => new List<IDataValue>(AllowedValues).ToArray();

        Guid IF2xp.F2XpOid => Guid.Empty;

        /// <summary>
        /// Reachable only through IConvertData; this forwards the parameter type from DataType.
        /// </summary>
        EnumDataTypes IConvertData.ParameterType
        {
            get
            {
                if (DataType != null)
                {
                    return DataType.ParameterType;
                }
                else
                {
                    return EnumDataTypes.Unknown;
                }
            }
        }

        EnumDataTypes IConvertData.ValueDataType
        {
            get
            {
                if (DataType != null)
                {
                    return DataType.ValueDataType;
                }
                else
                {
                    return EnumDataTypes.Unknown;
                }
            }
        }

        double IConvertData.ConvertionRate
        {
            get
            {
                if (DataType != null)
                {
                    return DataType.ConvertionRate;
                }
                return 1;
            }
        }

        public int Count => data.Count;

        public bool IsReadOnly => false;
        short IConvertData.OffSet
        {
            get
            {
                if (DataType != null)
                {
                    return DataType.OffSet;
                }
                // When DataType is null the offset defaults to 0 and the conversion rate to 1,
                // which leave a value as it is, and the types to Unknown.
                return 0;
            }
        }
    }
}
