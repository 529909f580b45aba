/*
 * A ContentView built from its paired XAML markup; construction only loads that markup and adds no
 * further state.
 */
namespace ZalriLia.App.Views.CView.V2.DeviceDetail.Common
{
    using ZalriLia.App.Resx;
    using ZalriLia.App.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.CodeDom.Compiler;
    using Xamarin.Forms.Xaml.Diagnostics;
    using Xamarin.Forms.Internals;
    
    
    public partial class Expired : ContentView
    {
        
        public Expired()
        {
            // Creates the child elements declared in the XAML.
            this.InitializeComponent();
        }
    }
}
