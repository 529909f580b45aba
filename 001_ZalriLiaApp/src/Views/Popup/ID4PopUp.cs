using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.CView.Common;

namespace ZalriLia.App.Views.Popup
{
    /// <summary>
    /// Popup page that shows a BasePopUpView over its own view model; a tap on the frame closes it.
    /// </summary>
    public class ID4PopUp : PopupPage
    {
        public ID4PopUp(BasePopUpView view)
        {
            BindingContext = view.PopUpViewModel;
            var frame = new Frame
            {
                BackgroundColor = AppViewModel.MainBackgroundColorStatic,
                BorderColor = Color.White,
                CornerRadius = 25,
                Margin = 30,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label { FontSize = 18, TextColor = AppViewModel.TextColorStatic, HorizontalTextAlignment = TextAlignment.Center },
                        view
                    }
                }
            };
            ((Label)((StackLayout)frame.Content).Children[0]).SetBinding(Label.TextProperty, nameof(view.PopUpViewModel.Title));
            frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = view.PopUpViewModel.OkCommand });
            Content = frame;
        }
    }
}
