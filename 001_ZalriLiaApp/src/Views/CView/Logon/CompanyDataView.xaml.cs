/*
 * A logon form section holds company, city, address and VAT values bound from its XAML, and
 * reports whether any of them is still blank.
 */
using ZalriLia.App.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Logon
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyDataView : ContentView
    {
        public string Company { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string VAT { get; set; }

        public CompanyDataView()
        {
            InitializeComponent();
            // Binding to itself lets the XAML bind straight to the four properties.
            BindingContext = this;
        }

        public bool FieldIsMissing()
        {
            // Whitespace-only text counts as filled, since only null or empty is checked.
            if (String.IsNullOrEmpty(this.Company) ||
                String.IsNullOrEmpty(this.City) ||
                String.IsNullOrEmpty(this.Address) ||
                String.IsNullOrEmpty(this.VAT))
            {
                return true;
            }
            return false;
        }
    }
}
