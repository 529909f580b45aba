/*
 * Base for models that raise PropertyChanged through SetProperty and that can be read or written
 * by property name through reflection.
 */
using ZalriLia.Lib.Models.MasterData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalriLia.Lib.Models
{
    public class ID4BaseModel : LibF2xp, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ID4BaseModel()
        {

        }

        /// <summary>
        /// When the value equals the stored one by the default comparer, this returns false and
        /// raises nothing. Otherwise it stores the value, runs onChanged, then raises
        /// PropertyChanged with the caller's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            if (onChanged != null)
                onChanged();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unknown or read-only names are ignored without error. GetValue likewise returns null for
        /// unknown or unreadable names, so null does not tell a missing property from a null value.
        /// </summary>
        public void SetMember(string name, object value)
        {
            var prop = GetType().GetProperty(name);
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(this, value);
            }
        }

        public object GetValue(string name)
        {
            var prop = GetType().GetProperty(name);
            if (prop != null && prop.CanRead)
            {
                return prop.GetValue(this);
            }
            return null;
        }
    }
}
