/*
 * Popup that checks a new password locally and asks ChangePasswordViewModel to change it on the
 * server. On success it stores the new password in the local database and on the current user
 * before closing. Callers await PopupClosedTask, which completes when the popup disappears and
 * carries PasswordChanged, so a cancel or any other close yields false.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.PopUp;

namespace ZalriLia.App.Views.Popup
{
    /// <summary>
    /// Changes the signed-in user's password. Given the current password (a temporary one after
    /// sign-in) it asks only for the new one; given null it asks for the current one too.
    /// </summary>
    public class PasswordChange : PopupPage
    {
        public Task<bool> PopupClosedTask => _taskCompletionSource.Task;
        public bool PasswordChanged { get; private set; }

        /// <summary>
        /// Completed from OnDisappearing; TrySetResult keeps a second disappearance from throwing.
        /// </summary>
        readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        readonly Entry _OldPassword;
        readonly Entry _NewPassword = new Entry { Placeholder = AppResources.NewPassword, IsPassword = true };
        readonly Entry _PasswordConfirm = new Entry { Placeholder = AppResources.PasswordConfirm, IsPassword = true };
        readonly Label _Error = new Label { TextColor = AppViewModel.AlarmColorStatic };

        /// <summary>
        /// Valid only because the constructor sets BindingContext to a ChangePasswordViewModel
        /// first; any other context would make the cast throw.
        /// </summary>
        ChangePasswordViewModel _Model => (ChangePasswordViewModel)BindingContext;

        public PasswordChange(string currentPassword)
        {
            BindingContext = new ChangePasswordViewModel();
            // When a current password is given, the field stays hidden but keeps that password as
            // Text, so Save sends it unchanged.
            _OldPassword = new Entry { Placeholder = AppResources.CurrentPassword, IsPassword = true, Text = currentPassword, IsVisible = currentPassword == null };

            var cancel = new Button { Text = AppResources.Cancel };
            cancel.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();
            var save = new Button { Text = AppResources.lblSave };
            save.Clicked += Save_Clicked;

            Content = new Frame
            {
                BackgroundColor = AppViewModel.MainBackgroundColorStatic,
                CornerRadius = 25,
                Margin = 30,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label { Text = AppResources.PasswordChange, FontSize = 18, TextColor = AppViewModel.TextColorStatic },
                        new Label { Text = AppResources.PasswordLength, TextColor = AppViewModel.SubtitleColorStatic, IsVisible = currentPassword != null },
                        _OldPassword, _NewPassword, _PasswordConfirm, _Error,
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, save } }
                    }
                }
            };
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            // The checks run in order and stop at the first failure, so the server is asked only
            // once the new password has at least 8 characters and matches the confirmation;
            // "abc1234", with 7 characters, fails here.
            if (string.IsNullOrEmpty(_NewPassword.Text) || _NewPassword.Text.Length < 8)
                _Error.Text = AppResources.WrongLengthPassword;
            else if (_NewPassword.Text != _PasswordConfirm.Text)
                _Error.Text = AppResources.PasswordsNotMatch;
            else if (!await _Model.ChangePasswordAsync(_OldPassword.Text, _NewPassword.Text))
                _Error.Text = AppResources.OldPasswordWrong;
            else
            {
                // The stored password follows, since the silent re-login uses it.
                await DatabaseHelper.UpdateUserPassword(AppViewModel.CurrentUser.USR, _NewPassword.Text);
                AppViewModel.CurrentUser.Password = _NewPassword.Text;
                // Set before the pop, since popping raises OnDisappearing, which reads it into the
                // task's result.
                PasswordChanged = true;
                await PopupNavigation.Instance.PopAsync();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Closing by Cancel and closing by Save both pass through here, releasing whoever
            // awaits PopupClosedTask.
            _taskCompletionSource.TrySetResult(PasswordChanged);
        }
    }
}
