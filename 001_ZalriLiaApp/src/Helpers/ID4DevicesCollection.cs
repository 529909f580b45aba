using ZalriLia.App.ViewModels.Devices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalriLia.App.Helpers
{
    /// <summary>
    /// A keyed list: the dictionary gives lookup by serial and the base list raises change
    /// notifications for the UI. Only the members here and Clear keep both in step; base Add or
    /// Remove calls change the list alone.
    /// </summary>
    public class ID4DevicesCollection : ObservableCollection<ID4Device>, IDictionary<string, ID4Device>
    {
        private Dictionary<string, ID4Device> _Devices;

        public ID4DevicesCollection()
        {
            _Devices = new Dictionary<string, ID4Device>();
        }

        public ID4Device this[string key]
        {
            get
            {
                // A missing key returns null instead of throwing.
                if (!_Devices.ContainsKey(key))
                {
                    return null;
                }
                return _Devices[key];
            }
            set
            {
                // The list entry of the key is replaced too, or the device appended for a new key,
                // so the observable list shows what the dictionary holds.
                if (_Devices.ContainsKey(key))
                {
                    base[IndexOf(_Devices[key])] = value;
                }
                else
                {
                    base.Add(value);
                }
                _Devices[key] = value;
            }
        }

        public ICollection<string> Keys => _Devices.Keys;

        public ICollection<ID4Device> Values => _Devices.Values;

        public bool IsReadOnly => false;

        /// <summary>
        /// A duplicate key leaves the dictionary entry and the list unchanged.
        /// </summary>
        public void Add(string key, ID4Device value)
        {
            if (!_Devices.ContainsKey(key))
            {
                _Devices.Add(key, value);
                base.Add(value);
            }
        }

        public void Add(KeyValuePair<string, ID4Device> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Matches on the key only; the value is ignored.
        /// </summary>
        public bool Contains(KeyValuePair<string, ID4Device> item)
        {
            return _Devices.ContainsKey(item.Key);
        }

        public bool ContainsKey(string key)
        {
            return _Devices.ContainsKey(key);
        }

        /// <summary>
        /// Removes the device stored under the key from both sides; on duplicates only the first
        /// equal list entry goes.
        /// </summary>
        public bool Remove(string key)
        {
            if (_Devices.ContainsKey(key))
            {
                base.Remove(_Devices[key]);
                return _Devices.Remove(key);
            }
            return false;
        }

        public bool TryGetValue(string key, out ID4Device value)
        {
            return _Devices.TryGetValue(key, out value);
        }

        /// <summary>
        /// Clear, also through the dictionary interface, empties the dictionary with the list.
        /// </summary>
        protected override void ClearItems()
        {
            _Devices.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Key/value enumeration reads the dictionary; plain enumeration reads the list, and the
        /// two may differ.
        /// </summary>
        IEnumerator<KeyValuePair<string, ID4Device>> IEnumerable<KeyValuePair<string, ID4Device>>.GetEnumerator()
        {
            return _Devices.GetEnumerator();
        }

        void ICollection<KeyValuePair<string, ID4Device>>.CopyTo(KeyValuePair<string, ID4Device>[] array, int arrayIndex)
        {
        }

        bool ICollection<KeyValuePair<string, ID4Device>>.Remove(KeyValuePair<string, ID4Device> item)
        {
            return Remove(item.Key);
        }
    }
}
