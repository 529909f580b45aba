/*
 * A navigation page whose bar takes the static colors on AppViewModel, and which can be told to
 * skip size allocation.
 */
using ZalriLia.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage()
        {
            InitializeComponent();

            // Colors are read only at construction.
            BarBackgroundColor = AppViewModel.MainBackgroundColorStatic;
            BarTextColor = AppViewModel.TextColorStatic;
        }
        public CustomNavigationPage(Page root) : base(root)
        {
            InitializeComponent();

            BarBackgroundColor = AppViewModel.MainBackgroundColorStatic;
            BarTextColor = AppViewModel.TextColorStatic;
        }

        public bool IgnoreLayoutChange { get; set; }

        protected override void OnSizeAllocated(double width, double height)
        {
            // While IgnoreLayoutChange is true, the base handling and the child layout it drives
            // are skipped for the new size.
            if (!IgnoreLayoutChange)
            {
                base.OnSizeAllocated(width, height);
            }
        }
    }
}
