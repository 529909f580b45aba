/*
 * A ContentView defined by its paired XAML, with no code-behind behavior beyond loading that
 * markup on construction.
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
    
    
    public partial class Disconnected : ContentView
    {
        
        public Disconnected()
        {
            // Must run first; any named XAML elements stay null until it returns.
            this.InitializeComponent();
        }
    }
}
