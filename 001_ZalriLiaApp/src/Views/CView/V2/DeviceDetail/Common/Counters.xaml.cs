/*
 * A ContentView whose content comes entirely from its paired XAML; the code-behind holds no state
 * or logic.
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
    
    
    public partial class Counters : ContentView
    {
        
        public Counters()
        {
            // Builds this view's element tree from the paired XAML.
            InitializeComponent();
        }
    }
}
