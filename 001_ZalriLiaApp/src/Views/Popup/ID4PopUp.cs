using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.PopUp;
using ZalriLia.App.Views.CView.Common;

namespace ZalriLia.App.Views.Popup
{
    /// <summary>
    /// Popup page that shows a BasePopUpView with its view model's title and an OK button.
    /// </summary>
    public class ID4PopUp : PopupPage
    {
        public ID4PopUp(BasePopUpView view)
        {
            BindingContext = view.PopUpViewModel;
            var title = new Label { FontSize = 18, TextColor = AppViewModel.TextColorStatic, HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, nameof(BasePopUpViewModel.Title));
            var ok = new Button { Text = "OK" };
            ok.SetBinding(Button.CommandProperty, nameof(BasePopUpViewModel.OkCommand));
            Content = new Frame
            {
                BackgroundColor = AppViewModel.MainBackgroundColorStatic,
                CornerRadius = 25,
                Margin = 30,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Children = { title, view, ok } }
            };
            // A view that follows something while shown lets go of it once the popup has closed.
            Disappearing += (s, e) => (view as IDisposable)?.Dispose();
        }
    }
}
