/*
 * Customer profile model built on ID4BaseModel and marked Serializable. The contact, address, tax
 * and company fields keep private backing fields and write through the inherited SetProperty, so
 * any change handling it does applies to them. FullName, Language, OAuth, the role flags,
 * ElectronicInvoice and ProfileCheckSum are plain auto-properties that bypass it.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.MasterData.Customers
{
    /// <summary>
    /// Customer object
    /// </summary>
    [Serializable]
    public class Customer : ID4BaseModel
    {

        /// <summary>
        /// These are backing fields for the SetProperty properties. Each is passed by ref, so
        /// SetProperty can assign the field itself.
        /// </summary>
        private string _Email;
        private string _FirstName;
        private string _LastName;
        private string _CompanyName;
        private string _CountryId;
        private string _VAT;
        private string _Address;
        private string _ZipCode;
        private string _City;
        private string _State;
        private string _TaxCode;
        /// <summary>
        /// Defaults to false, so a new customer counts as not a company until IsCompany is set.
        /// </summary>
        private bool _IsCompany;
        private string _CountryPrefix;
        private string _Telephone;
        private string _SDI;
        private string _pecEmail;

        /// <summary>
        /// Full name
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Alphanumeric identifier
        /// </summary>
        public string Email
        {
            get { return _Email; }
            set
            {
                SetProperty(ref _Email, value);
            }
        }
        /// <summary>
        /// Name
        /// </summary>
        public string FirstName
        {
            get { return _FirstName; }
            set
            {
                SetProperty(ref _FirstName, value);
            }
        }
        public string LastName
        {
            get { return _LastName; }
            set
            {
                SetProperty(ref _LastName, value);
            }
        }
        /// <summary>
        /// Language
        /// </summary>
        public byte Language { get; set; }
        public string CompanyName
        {
            get { return _CompanyName; }
            set
            {
                SetProperty(ref _CompanyName, value);
            }
        }
        /// <summary>
        /// ISO code
        /// </summary>
        public string CountryId
        {
            get { return _CountryId; }
            set
            {
                SetProperty(ref _CountryId, value);
            }
        }
        /// <summary>
        /// VAT code
        /// </summary>
        public string VAT
        {
            get { return _VAT; }
            set
            {
                SetProperty(ref _VAT, value);
            }
        }
        public string Address
        {
            get { return _Address; }
            set
            {
                SetProperty(ref _Address, value);
            }
        }
        /// <summary>
        /// Zip Code
        /// </summary>
        public string ZipCode
        {
            get { return _ZipCode; }
            set
            {
                SetProperty(ref _ZipCode, value);
            }

        }
        public string City
        {
            get { return _City; }
            set
            {
                SetProperty(ref _City, value);
            }

        }
        public string State
        {
            get { return _State; }
            set
            {
                SetProperty(ref _State, value);
            }
        }
        public string TaxCode
        {
            get { return _TaxCode; }
            set
            {
                SetProperty(ref _TaxCode, value);
            }
        }
        public bool IsCompany
        {
            get { return _IsCompany; }
            set
            {
                SetProperty(ref _IsCompany, value);
            }
        }
        /// <summary>
        /// OAuth is an auto-property with no backing field, so assigning it does not go through
        /// SetProperty.
        /// </summary>
        public bool OAuth { get; set; }

        public string CountryPrefix
        {
            get { return _CountryPrefix; }
            set
            {
                SetProperty(ref _CountryPrefix, value);
            }

        }
        public string Telephone
        {
            get { return _Telephone; }
            set
            {
                SetProperty(ref _Telephone, value);
            }

        }
        /// <summary>
        /// The owner, profile-completed and operator flags are independent booleans, and nothing in
        /// this class keeps them consistent with each other or with IsCompany.
        /// </summary>
        public bool IsOwner { get; set; }
        public bool IsProfileCompleted { get; set; }

        public bool IsOperator { get; set; }


        /// <summary>
        /// ElectronicInvoice is a plain flag, and SDI and PecEmail below are stored whatever its
        /// value is.
        /// </summary>
        public bool ElectronicInvoice { get; set; }
        public string SDI
        {
            get { return _SDI; }
            set
            {
                SetProperty(ref _SDI, value);
            }

        }
        public string PecEmail
        {
            get { return _pecEmail; }
            set
            {
                SetProperty(ref _pecEmail, value);
            }

        }
        /// <summary>
        /// CRC
        /// </summary>
        public ushort ProfileCheckSum { get; set; }

    }
}
