/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in XAML and compiled at build time.
 */
using ZalriLia.App.Views.CView.V2.Widgets;
using ZalriLia.Lib;
using ZalriLia.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F5
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Inverter : ContentView
	{
		public Inverter ()
		{
			// Loads the paired XAML layout, so it must run before any element named in that XAML
			// is used.
			InitializeComponent ();
		}
	}
}
