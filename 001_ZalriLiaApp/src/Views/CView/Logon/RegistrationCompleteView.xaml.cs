/*
 * Code-behind for a second Xamarin.Forms content view defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Logon
{
    public partial class RegistrationCompleteView : ContentView
    {
        public RegistrationCompleteView()
        {
            // Builds the controls declared in the XAML before the view is shown.
            InitializeComponent();
        }
    }
}
