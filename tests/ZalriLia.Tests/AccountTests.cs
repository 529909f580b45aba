using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views;
using ZalriLia.App.Views.Logon;
using ZalriLia.App.Views.Popup;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The account jobs (#9): language, sign-in, password reset and change, registration, log-out, token renewal.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class AccountTests
    {
        /// <summary>Waits for the alert with that message and answers it.</summary>
        private static async Task AnswerAlertAsync(string message)
        {
            // The lambda gives null until an open alert has exactly this message, so WaitFor keeps
            // polling; the list is read under its own lock because this code is not on the main
            // thread.
            await AppRun.WaitFor(() => { lock (LinuxPlatform.OpenAlerts) return LinuxPlatform.OpenAlerts.FirstOrDefault(a => a.Message == message); });
            LinuxPlatform.AnswerAlert(true);
        }

        /// <summary>Signs in and waits until the device list shows.</summary>
        private static async Task SignedInAsync(AppRun run)
        {
            await run.SignInAsync();
            await AppRun.WaitFor(() => Screen.Top is HomePage home && Screen.Describe(home).Contains("20000001") ? home : null);
        }

        /// <summary>Fills the visible entries in order with all but the last, then clicks the button named last.</summary>
        private static Task Act(params string[] entries) => AppRun.OnMain(() =>
        {
            // Act("a", "b", "Login") types "a" into entry 1 and "b" into entry 2, then clicks
            // "Login"; Act("x") types nothing and just clicks "x".
            for (var n = 1; n < entries.Length; n++)
                Screen.Enter(n, entries[n - 1]);
            Screen.Click(entries.Last());
        });

        /// <summary>
        /// Backdates the token expiry of every stored User row by an hour, then restarts, so the
        /// new app instance finds only an expired token and must sign in again with the stored
        /// credentials.
        /// </summary>
        private static async Task ExpireAndRestartAsync(AppRun run)
        {
            // LinuxSQLite opens a fresh connection on each call, and the using block closes it
            // before the restart.
            using (var db = new LinuxSQLite().GetConnection())
                db.Execute("UPDATE User SET TokenExpire = ?", DateTime.Now.AddHours(-1));
            await run.RestartAsync();
        }

        [Fact]
        public async Task ChosenLanguageIsSavedAndTheTextsFollowIt()
        {
            await using var run = await AppRun.StartAsync();
            await AppRun.PageAsync<AskForLoginPage>();
            await AppRun.OnMain(() => Screen.Pick("Deutsch"));
            // With no stored Language row the default 255 keeps the wait going; it ends once 4 is
            // saved.
            await AppRun.WaitFor(() => DatabaseHelper.GetEtcValue<byte>("Language", 255) == 4 ? AppResources.LanguageId : null);
            Assert.Equal("4", await AppRun.OnMain(() => AppResources.LanguageId));
            await AppRun.ShowsAsync("Anmelden");

            // After a restart the language has to come back from the database: the picker, the
            // button text and CurrentLanguage all reflect it.
            await run.RestartAsync();
            var page = await AppRun.PageAsync<AskForLoginPage>();
            Assert.Equal("Deutsch", page.FindByName<Picker>("Language").SelectedItem);
            Assert.Equal("Anmelden", page.FindByName<Button>("btnLogin").Text);
            Assert.Equal(4, AppViewModel.CurrentLanguage);
        }

        [Fact]
        public async Task SignInRefusesEmptyFieldsAndAWrongPasswordThenSignsInAndLaterByItself()
        {
            await using var run = await AppRun.StartAsync();
            await run.SignInAsync(password: "Wrong2025");
            await AnswerAlertAsync(AppResources.lblWrongLogin);
            // Two empty entries and a click on sign-in must give the required-field alert and
            // leave the user on LoginPage.
            await Act("", "", AppResources.lblLogin);
            await AnswerAlertAsync(AppResources.LoginRequiredField);
            await AppRun.PageAsync<LoginPage>();

            await Act("owner@farm.example", "Irrigate25", AppResources.lblLogin);
            await AppRun.PageAsync<HomePage>();
            // Reaching HomePage again with an expired token shows the app signed in by itself.
            await ExpireAndRestartAsync(run);
            await AppRun.PageAsync<HomePage>();
        }

        [Fact]
        public async Task SignInWithNoServiceReachedShowsTheConnectionError()
        {
            await using var run = await AppRun.StartAsync();
            ConstantHelper.ServiceBaseUrl = "http://127.0.0.1:1"; // the head started with an address where nothing listens
            await run.RestartAsync();
            await run.SignInAsync();
            await AnswerAlertAsync(AppResources.ConnectionError);
            await AppRun.PageAsync<LoginPage>();
        }

        [Fact]
        public async Task ResetPasswordMailsATemporaryOneThatMustBeChangedAtSignIn()
        {
            await using var run = await AppRun.StartAsync();
            await AppRun.PageAsync<AskForLoginPage>();
            await Act(AppResources.lblLogin);
            await AppRun.PageAsync<LoginPage>();
            // The unknown address must give the wrong-email alert and the known one the success
            // alert, each through the same forgot-password prompt.
            foreach (var (email, message) in new[] { ("nobody@farm.example", AppResources.lblWrongEmail), ("owner@farm.example", AppResources.lblResetMessageOk) })
            {
                await Act(AppResources.lblForgotPwd);
                await AppRun.WaitFor(() => UserDialogs.Instance.Current as PromptConfig);
                UserDialogs.Instance.Answer(true, email);
                await AnswerAlertAsync(message);
            }

            await Act("owner@farm.example", run.Cloud.Mailbox["owner@farm.example"], AppResources.lblLogin);
            var popup = await AppRun.PageAsync<PasswordChange>();
            // Mismatched new passwords must leave the popup open, with the mismatch message in its
            // text.
            await Act("Harvest2025", "Harvest2026", AppResources.lblSave);
            Assert.Contains(AppResources.PasswordsNotMatch, await AppRun.OnMain(() => Screen.Describe(popup)));
            await Act("Harvest2025", "Harvest2025", AppResources.lblSave);
            await AppRun.PageAsync<HomePage>();
            // Once the change is saved, the stored credentials hold the new password.
            Assert.Equal("Harvest2025", DatabaseHelper.GetCredentials("owner@farm.example").Password);
        }

        [Fact]
        public async Task RegisteredAccountSignsInWithTheMailedPassword()
        {
            await using var run = await AppRun.StartAsync();
            await AppRun.PageAsync<AskForLoginPage>();
            await Act(AppResources.lblRegister);
            await AppRun.PageAsync<RegistrationWizardPage>();
            await Act(AppResources.lblContinue);
            await AnswerAlertAsync(AppResources.lblTermsRequired);
            // Clicks the first visible button without text, before Continue is pressed a second
            // time.
            await Act("");
            await Act(AppResources.lblContinue);
            await AppRun.PageAsync<RegistrationDataPage>();
            // The third entry is left empty, so the required-fields alert must appear.
            await Act("Anna", "Rossi", "", AppResources.lblContinue);
            await AnswerAlertAsync(AppResources.lblRequiredFields);
            await Act("Anna", "Rossi", "anna@farm.example", AppResources.lblContinue);
            // The lambda gives "" as a non-null value to end the wait, and null to keep polling.
            await AppRun.WaitFor(() => Screen.Describe(Screen.Top).Contains(AppResources.lblGetStarted) ? "" : null);
            await Act(AppResources.lblGetStarted);
            await AppRun.PageAsync<LoginPage>();

            await Act("anna@farm.example", run.Cloud.Mailbox["anna@farm.example"], AppResources.lblLogin);
            await AppRun.PageAsync<PasswordChange>();
        }

        [Fact]
        public async Task ChangePasswordFromTheMenuTakesTheCurrentOneAndTheNewOneSignsIn()
        {
            await using var run = await AppRun.StartAsync();
            await SignedInAsync(run);
            await AppRun.MenuAsync(AppResources.PasswordChange);
            var popup = await AppRun.PageAsync<PasswordChange>();
            // "Irrigate2" is not the current password ("Irrigate25"), so the popup must show the
            // wrong-old-password message.
            await Act("Irrigate2", "Harvest2025", "Harvest2025", AppResources.lblSave);
            await AppRun.WaitFor(() => Screen.Describe(popup).Contains(AppResources.OldPasswordWrong) ? "" : null);
            await Act("Irrigate25", "Harvest2025", "Harvest2025", AppResources.lblSave);
            await AppRun.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 ? "" : null);

            // Calling the service directly confirms the old password no longer signs in.
            Assert.False((await DependencyService.Get<IService>().LoginAsync("owner@farm.example", "Irrigate25")).Success);
            // The automatic sign-in after the restart can only succeed with the new stored
            // password.
            await ExpireAndRestartAsync(run);
            await AppRun.PageAsync<HomePage>();
        }

        [Fact]
        public async Task LogOutClearsTheStoredUserAndDevices()
        {
            await using var run = await AppRun.StartAsync();
            await SignedInAsync(run);
            await AppRun.MenuAsync(AppResources.lblLogout);
            await AnswerAlertAsync(AppResources.LogOut);
            await AppRun.PageAsync<LoginPage>();
            // LastUser is kept as an empty string, not removed, whereas Devices is gone and the
            // token is blanked.
            Assert.Empty(DatabaseHelper.GetEtcValue<string>("LastUser", null));
            Assert.Null(DatabaseHelper.GetEtcValue<string>("Devices", null));
            Assert.Equal("", DatabaseHelper.GetCredentials("owner@farm.example").Token);

            // With the stored user cleared, a restart starts at the sign-in choice instead of
            // signing in.
            await run.RestartAsync();
            await AppRun.PageAsync<AskForLoginPage>();
        }

        [Fact]
        public async Task ExpiredTokenIsRenewedBeforeTheCallThatNeedsIt()
        {
            await using var run = await AppRun.StartAsync();
            await SignedInAsync(run);
            // The cloud rejects the old token, and the local copy is marked expired, so the
            // profile save must renew the token before its call succeeds.
            run.Cloud.ExpireTokens();
            AppViewModel.CurrentUser.TokenExpire = DateTime.Now.AddHours(-1);

            await AppRun.MenuAsync(AppResources.lblProfile);
            await AppRun.PageAsync<ProfilePage>();
            await Act(AppResources.lblSave);
            await AppRun.PageAsync<HomePage>();
            Assert.False(AppViewModel.CurrentUser.TokenExpired());
        }
    }
}
