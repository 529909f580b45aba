/*
 * Code-behind for a Xamarin.Forms content view laid out in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Logon
{
    public partial class PrivacyPolicyView : ContentView
    {
        public PrivacyPolicyView()
        {
            // Loads the view's layout from its paired XAML markup.
            InitializeComponent();
        }
    }
}
