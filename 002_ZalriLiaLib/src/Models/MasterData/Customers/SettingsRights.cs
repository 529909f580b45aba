/*
 * Per-device rights model with one flag each for User, Expert, Manufacturer, Panel, Working and
 * Program, plus a Settings aggregate. Settings is derived from Expert, User or Panel until it is
 * set explicitly. Setting it writes four of the flags directly on their fields, without
 * SetProperty, and then stores the explicit value. The copy constructor fills a new instance from
 * any ISettingsRights through APIHelper.CloneAny.
 */
using ZalriLia.Lib.Models.MasterData.Customers;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.MasterData.Customers
{
    /// <summary>
    /// Rights per Device
    /// </summary>
    public class SettingsRights : ID4BaseModel, ISettingsRights
    {
        public SettingsRights()
        {

        }
        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public SettingsRights(ISettingsRights other)
        {
            APIHelper.CloneAny(this, other);
        }
        /// <summary>
        /// Null means Settings has never been assigned, so the getter computes it instead. The
        /// field is public, so a caller can set it back to null to return to the computed value.
        /// </summary>
        public bool? _Settings = null;

        private bool _User;
        private bool _Expert;
        private bool _Manufacturer;
        private bool _Panel;
        private bool _Working;
        private bool _Program;


        /// <summary>
        /// Settings Global
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool Settings
        {
            get
            {
                // Example: with _Settings null, User false, Expert false and Panel true, Settings
                // reads true.
                if (_Settings == null)
                    return Expert || User || Panel;
                return _Settings ?? false;
            }
            set
            {
                // Manufacturer and Program are left untouched. After Settings = false they keep
                // their earlier values, and the other four flags change without going through
                // SetProperty.
                _Expert = _Panel = _Working = _User = value;
                SetProperty(ref _Settings, value);


            }

        }
        /// <summary>
        /// User name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Complete name
        /// </summary>
        public string CompleteName { get; set; }


        /// <summary>
        /// User Panel
        /// </summary>
        public bool User
        {
            get { return _User; }
            set
            {
                SetProperty(ref _User, value);
            }
        }

        /// <summary>
        ///  Expert Panel
        /// </summary>
        public bool Expert
        {
            get { return _Expert; }
            set
            {
                SetProperty(ref _Expert, value);
            }
        }

        /// <summary>
        /// Manufacturer Panel
        /// </summary>
        public bool Manufacturer
        {
            get { return _Manufacturer; }
            set
            {
                SetProperty(ref _Manufacturer, value);
            }
        }
        /// <summary>
        /// Panel
        /// </summary>
        public bool Panel
        {
            get { return _Panel; }
            set
            {
                SetProperty(ref _Panel, value);
            }
        }
        /// <summary>
        /// Working
        /// </summary>
        public bool Working
        {
            get { return _Working; }
            set
            {
                SetProperty(ref _Working, value);
            }
        }
        /// <summary>
        /// Program
        /// </summary>
        public bool Program
        {
            get { return _Program; }
            set
            {
                this.SetProperty(ref _Program, value);
            }
        }


    }
}
