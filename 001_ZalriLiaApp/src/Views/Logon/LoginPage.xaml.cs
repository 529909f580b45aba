/*
 * Runs the login screen. Each time the page appears, it loads the stored credentials for the last
 * user and logs in automatically if both fields end up filled; otherwise the login button checks
 * the input and calls the same _DoLogin routine. A successful login through the IService
 * dependency returns a token in the result's Message, and _GoNext saves it with the last user and
 * the new credentials before replacing the application's main page. A standard login with a
 * password shorter than eight characters first opens a password-change popup, and navigation goes
 * ahead only if the popup reports a change. The page also offers registration, a reset-password
 * prompt and a password-visibility toggle.
 */
using Acr.UserDialogs;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.Storage;
using ZalriLia.App.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Logon
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Selects whose stored credentials SetData loads; only the constructor assigns it.
        /// </summary>
        String LastUser;
        /// <summary>
        /// Credentials record loaded by SetData; it stays null when nothing is stored for LastUser.
        /// </summary>
        public User cUser;
        /// <summary>
        /// True while the password is shown as plain text; ShowPassword flips it together with the
        /// icon and IsPassword.
        /// </summary>
        private bool eye;

        public LoginPage(String lastUser)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            LastUser = lastUser;

            // SetData and the automatic login run on every Appearing event, not only the first
            // one.
            this.Appearing += LoginPage_Appearing;
            this.BindingContext = new AppViewModel();
            HomePage.IsInitialized = false;
        }

        // Underlying Funcs -------------------------------------------------
        private async Task SetData()
        {
            // Set up data if available
            cUser = await DatabaseHelper.GetCredentialsAsync(LastUser);
            if (cUser != null)
            {
                txtEmail.Text = cUser.USR;
                // The password is filled in only when a token was stored, so the automatic login
                // in LoginPage_Appearing happens only for users who already received one; the
                // finally block in _DoLogin hides the loading overlay shown here.
                if (!String.IsNullOrEmpty(cUser.Token))
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Connecting);
                    txtPassword.Text = cUser.Password;
                }
            }
        }

        async void LoginPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            // Set up data if available
            await SetData();

            // Login if required
            if (!String.IsNullOrEmpty(txtEmail.Text) && !String.IsNullOrEmpty(txtPassword.Text))
            {
                // Do login
                await _DoLogin(txtEmail.Text, txtPassword.Text);
            }
        }

        void btnRegister_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Show Wizard
                Navigation.PushAsync(new RegistrationWizardPage());
            }
            catch (Exception ex)
            {
                LogHelper.ShowReportError(ex);
            }
        }

        async void btnLogin_Clicked(object sender, EventArgs e)
        {
            // Collecting info
            try
            {
                string usr = txtEmail.Text;
                string pwd = txtPassword.Text;
                // Stops before any network call, so no loading overlay is shown for empty input.
                if (String.IsNullOrEmpty(usr) || String.IsNullOrEmpty(pwd))
                {
                    await DisplayAlert(AppResources.AlertAttentionLabel, AppResources.LoginRequiredField, "OK");
                    return;
                }

                UserDialogs.Instance.ShowLoading(AppResources.Connecting);

                // Do login
                await _DoLogin(usr, pwd);
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                LogHelper.ShowReportError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async Task _DoLogin(string usr, string pwd)
        {
            // Do login
            try
            {
                String token = "";
                // A null result is reported as a connection error in the else branch.
                var result = await DependencyService.Get<IService>()?.LoginAsync(usr, pwd);
                if (result != null)
                {
                    if (!result.Success)
                    {
                        // The checks run in order, so the last match wins: a BadGateway code shows
                        // the server's own message, but a Message of exactly "503" always becomes
                        // ConnectionError, even when the code is BadGateway.
                        string message = AppResources.lblWrongLogin;  // Fallback
                        if (result.ResponseCode == Lib.EnumErrorCode.BadGateway) message = result.Message;
                        if (result.Message == "503") message = AppResources.ConnectionError;

                        await DisplayAlert(AppResources.AlertErrorLabel, message, "OK");
                        return;
                    }
                    // On success, Message carries the token rather than display text.
                    token = result.Message;

                    // _GoNext is async void and is not awaited, so _DoLogin returns while saving
                    // and any popup are still running; the overlay is hidden first so _GoNext's
                    // alerts are not covered.
                    UserDialogs.Instance.HideLoading();
                    _GoNext(usr, pwd, token, LoginMethod.Standard);
                }
                else
                {
                    await DisplayAlert(AppResources.AlertErrorLabel, AppResources.ConnectionError, "OK");
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert(AppResources.AlertErrorLabel, "_DoLogin ERROR: " + ex.Message, "OK");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void SocialIcon_Tapped(object sender, EventArgs e)
        {
        }

        private async Task<bool> forcePasswordChange(String pwd)
        {
            // Copies the page size into the shared UIHelper fields before the popup is built.
            UIHelper.ScreenHeight = this.Height;
            UIHelper.ScreenWidth = this.Width;
            Popup.PasswordChange popup = new Popup.PasswordChange(pwd);
            await PopupNavigation.Instance.PushAsync(popup, true);
            // Waits until the user closes the popup, so PasswordChanged is read only after that.
            await popup.PopupClosedTask;
            return popup.PasswordChanged;
        }
        private async void _GoNext(string usr, string pwd, string token, LoginMethod method)
        {
            // Validate token is returned
            if (String.IsNullOrEmpty(token))
            {
                await DisplayAlert(AppResources.AlertErrorLabel, AppResources.lblInvalidToken, "OK");
                return;
            }

            // Save LastUser
            await DatabaseHelper.SetEtcValueAsync("LastUser", usr);

            // Save new Credentials
            AppViewModel.CurrentUser = await DatabaseHelper.SaveCredentialAsync(usr, pwd, token, method, true, AppResources.LanguageId);
            if (AppViewModel.CurrentUser == null)
            {
                // The doubled braces give the literal text ERROR {01DB}.
                await DisplayAlert(AppResources.AlertErrorLabel, $"ERROR {{01DB}}", "OK");
                return;
            }

            // Undestand if user MUST change password
            bool goNext = true;
            // Only standard logins are checked: "abc1234" (7 characters) forces the popup, while
            // "abc12345" (8) goes straight to MainPage.
            if (!String.IsNullOrEmpty(pwd) && pwd.Length < 8 && method == LoginMethod.Standard)
            {
                goNext = await forcePasswordChange(pwd);
            }

            // ---- GOTO MAIN PAGE
            if (goNext)
            {
                // Replacing MainPage drops this page and its navigation stack; if the popup
                // returns false, the user stays on the login page.
                Application.Current.MainPage = new MainPage();
            }
        }

        private void btnForgot_Clicked(object sender, EventArgs e)
        {
            try
            {
                var config = new PromptConfig();
                config.CancelText = AppResources.lblDiscard;
                config.InputType = InputType.Email;
                config.Message = AppResources.lblResetMessage;
                config.OkText = "Reset";
                config.Placeholder = "E-Mail";
                config.Title = "Reset Password";
                config.Text = txtEmail.Text;
                // _PromptAction receives the result for both Reset and Discard; the prompt starts
                // with the email currently typed.
                config.OnAction = _PromptAction;

                UserDialogs.Instance.Prompt(config);
            }
            catch(Exception ex)
            {
                LogHelper.ShowReportError(ex);
            }
        }

        private async void _PromptAction(PromptResult obj)
        {
            // React to reset password functionality
            try
            {
                if (obj.Ok)
                {
                    String email = obj.Value;
                    // An empty confirmed value returns at once, with no loading overlay shown yet.
                    if (String.IsNullOrEmpty(email)) return;

                    UserDialogs.Instance.ShowLoading(AppResources.lblLoading);
                    bool res = false;
                    // ResetPwd is a blocking call, so it runs on a worker thread; res is read only
                    // after this await completes.
                    await Task.Run(() =>
                    {
                        var result = DependencyService.Get<IService>().ResetPwd(email);
                        res = result.Success;

                        if (!res)
                        {
                            var m = result.Message;
                            if (String.IsNullOrEmpty(m)) m = AppResources.lblWrongEmail;

                            // DisplayAlert has to run on the UI thread, so the failure alert is
                            // queued there from the worker thread.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert(AppResources.AlertErrorLabel, m, "OK");
                                // This return only ends the lambda; control still reaches the res
                                // check, which is false here.
                                return;
                            });
                        }
                    });

                    // Finish
                    if (res)
                    {
                        await DisplayAlert(AppResources.AlertDoneLabel, AppResources.lblResetMessageOk, "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ShowReportError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void ShowPassword(object sender, EventArgs e)
        {
            // The icon shows the action available next: hide_password.png while the text is
            // visible, show_password.png while it is masked.
            if (!this.eye)
            {
                this.show_pass_eye.Source = "hide_password.png";
                this.txtPassword.IsPassword = false;
                this.eye = true;
            }
            else
            {
                this.show_pass_eye.Source = "show_password.png";
                this.txtPassword.IsPassword = true;
                this.eye = false;
            }
        }

    }
}
