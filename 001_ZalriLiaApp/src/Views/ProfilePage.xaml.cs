/*
 * Edits a customer profile through a ProfileViewModel that the page creates as its binding
 * context. Saving trims the prefix and phone, awaits the model's save and shows any returned
 * message, then goes to the Devices menu page. Picking a country in the combo box writes its ISO
 * code and the matching dial prefix to the customer; the first selection event after construction
 * is ignored through the onLoading flag. Leaving the VAT entry can fill in the company name from a
 * VAT lookup, and leaving the combo box with text that matches no country clears the selected
 * country.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Models;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Logon;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Syncfusion.XForms.ComboBox;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace ZalriLia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and cleared by the first SelectionChanged event, so that event
        /// changes nothing on the customer.
        /// </summary>
        bool onLoading;
        private MainPage RootPage => Application.Current.MainPage as MainPage;
        
        private ZalriLia.App.ViewModels.Logon.ProfileViewModel _Model => BindingContext as ZalriLia.App.ViewModels.Logon.ProfileViewModel;

        public ProfilePage()
        {
            InitializeComponent();
            BindingContext = new ProfileViewModel();
            onLoading = true;
        }

        //Add event in OnAppearing to avoid recursivity
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handler is attached here rather than in the constructor.
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }


        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.lblLoading);

                //Delete "_" and " " of phone and country prefix
                char[] charsToTrim = { '_', ' ' };

                // TrimEnd removes only trailing characters, so "612 345 ___" becomes "612 345"
                // while inner spaces stay.
                if (_Model.Customer.CountryPrefix != null)
                {
                    _Model.Customer.CountryPrefix = _Model.Customer.CountryPrefix.TrimEnd(charsToTrim);
                }

                if (_Model.Customer.Telephone != null)
                {
                    _Model.Customer.Telephone = _Model.Customer.Telephone.TrimEnd(charsToTrim);
                }
                
                //Save Model
                var result = await _Model.Save();

                // A non-empty result is shown as a warning, and the page still navigates once the
                // alert is closed.
                if (!string.IsNullOrEmpty(result))
                {
                    await DisplayAlert(AppResources.WarningTitle, result, "OK");
                }
            }
            finally
            {
                // Runs even when saving throws; in that case the navigation below is skipped
                // because the exception leaves the method.
                UserDialogs.Instance.HideLoading();
            }

            //Navigate
            await RootPage.NavigateFromMenu((int)MenuItemType.Devices);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (onLoading)
            {
                onLoading = false;
                return;
            }

            ZalriLia.App.Helpers.ID4Country country = e.Value as ZalriLia.App.Helpers.ID4Country;

            if(country != null)
            {
                 _Model.Customer.CountryId = country.Iso;             
            }

            //Prefix
            if (country != null && country.Iso != null)
            {
                // A non-matching entry resets the prefix to an empty string, and a match sets it
                // and returns. If no entry matches a non-empty list, the prefix ends up empty.
                // Matching compares against the upper-cased ISO code.
                foreach (ID4CountryPrefix prefix in ResourcesHelper.GetCountriesPrefix())
                {
                    if (prefix.ISO == country.Iso.ToUpper())
                    {
                        _Model.Customer.CountryPrefix = prefix.Prefix;
                        return;                        
                    }                    
                    _Model.Customer.CountryPrefix = "";                    
                }
            }
        }

        private async void btnDiscard_Clicked(object sender, EventArgs e)
        {
         //Navigate
         await RootPage.NavigateFromMenu((int)MenuItemType.Devices);
        }

        /// <summary>
        /// An empty VAT or no selected country skips the lookup. A company name is replaced only
        /// when the lookup returns a non-empty name.
        /// </summary>
        private async void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(_Model?.Customer?.VAT) && _Model.SelectedCountry != null)
            {
                UserDialogs.Instance.ShowLoading(AppResources.lblLoading);
                // The lookup uses the ISO code of the model's SelectedCountry rather than
                // Customer.CountryId.
                var name = await DependencyService.Get<IViesService>().CheckVat(_Model.SelectedCountry.Iso, _Model.Customer.VAT);
                if(!string.IsNullOrEmpty(name))
                {
                    _Model.Customer.CompanyName = name;
                }
                UserDialogs.Instance.HideLoading();                
            }
        }

        private void comboBox_Unfocused(object sender, FocusEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (comboBox.SelectedIndex == -1)
            {
                _Model.SelectedCountry = null;
            }
            else
            {
                // Typed text must equal a country's Name exactly for the selection to be kept. Any
                // other text clears SelectedCountry.
                foreach (var c in _Model.Countries)
                {
                    if (c.Name == comboBox.Text)
                    {
                        return;
                    }
                }
                _Model.SelectedCountry = null;                
            }
            
        }
    }
}
