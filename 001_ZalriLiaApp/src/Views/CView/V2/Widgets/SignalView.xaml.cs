/*
 * Content view whose layout is built from its XAML in the constructor.
 */
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    public partial class SignalView : ContentView
    {
        public SignalView()
        {
            InitializeComponent();
        }
    }
}
