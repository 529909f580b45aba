/*
 * Edits the signed-in user's profile. The constructor copies the current user's fields into a new
 * Customer, loads the country list and preselects the country whose Iso matches the customer's
 * CountryId. Save writes the selected country back, checks the token and sends the customer to the
 * server. If that succeeds, it replaces CurrentUser with the record returned by the local database
 * update. Save reports the outcome as a string: empty on success, otherwise the message of the
 * step that failed.
 */
using System;
using System.Threading.Tasks;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.Lib.Models;
using ZalriLia.Lib.Models.MasterData.Customers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.Logon
{
    public class ProfileViewModel : AppViewModel
    {
        public Customer Customer { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<ID4Country> Countries { get; set; }

        ID4Country _SelectedCountry;
        public ID4Country SelectedCountry
        {
            get => _SelectedCountry;
            set
            {
                SetProperty(ref _SelectedCountry, value);
                // DataVisible is a plain auto-property, so its change is announced by hand; it is
                // true only while a country is selected.
                DataVisible = (value == null ? false : true);
                OnPropertyChanged("DataVisible");
            }
        }

        public bool DataVisible { get; set; }

        public ProfileViewModel()
        {
            // FullName starts empty, and Language comes from CurrentLanguage rather than from the
            // user record.
            Customer = new Customer
            {
                Address = AppViewModel.CurrentUser?.Address,
                City = AppViewModel.CurrentUser?.City,
                CompanyName = AppViewModel.CurrentUser?.CompanyName,
                Email = AppViewModel.CurrentUser?.Email,
                CountryPrefix = AppViewModel.CurrentUser?.CountryPrefix,
                Telephone = AppViewModel.CurrentUser?.Telephone,
                CountryId = AppViewModel.CurrentUser?.CountryId,
                TaxCode = AppViewModel.CurrentUser?.TaxCode,
                Language = AppViewModel.CurrentLanguage,
                FullName = string.Empty,
                FirstName = AppViewModel.CurrentUser?.FirstName,
                LastName = AppViewModel.CurrentUser?.LastName,
                ZipCode = AppViewModel.CurrentUser?.ZipCode,
                VAT = CurrentUser.VAT,
                IsOwner = CurrentUser.IsOwner,
                IsProfileCompleted = CurrentUser.IsProfileCompleted,
                IsOperator = CurrentUser.IsOperator
            };

            Countries = ResourcesHelper.GetCountries();

            if (!string.IsNullOrEmpty(Customer.CountryId))
            {
                foreach (ID4Country c in Countries)
                {
                    // The match ignores case, so a CountryId of "it" selects a country whose Iso
                    // is "IT"; the first match ends the search.
                    if (string.Equals(Customer.CountryId, c.Iso, StringComparison.InvariantCultureIgnoreCase))
                    {
                        SelectedCountry = c;
                        break;
                    }
                }
            }

        }

        public async Task<string> Save()
        {
            try
            {
                // With no country selected, the CountryId copied from the user is sent unchanged.
                if (SelectedCountry != null)
                {
                    Customer.CountryId = SelectedCountry.Iso;
                }

                //Check Token
                var valTok = await FlowHelper.ValidateTokenAsync();
                if (!valTok.Success)
                    return valTok.Message;

                //Send to server
                var res = await DependencyService.Get<IService>().UpdateProfileAsync(CurrentUser.Token,Customer);
                if (!res.Success)
                {
                    return res.Message;
                }

                //update local database
                CurrentUser = await DatabaseHelper.UpdateCustomerDataAsync(Customer);

                return string.Empty;
            }
            catch (Exception ex)
            {

                // An exception from the token check, the server call or the database update is
                // returned as its message instead of being rethrown.
                return ex.Message;
            }


        }
    }
}
