using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using ZalriLia.App.Views;
using ZalriLia.App.Views.Logon;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The start: which page the app opens with, by what the data folder holds.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class StartTests
    {
        [Fact]
        public async Task FirstStartAsksForLogin()
        {
            await using var run = await AppRun.StartAsync();
            await AppRun.PageAsync<AskForLoginPage>();
        }

        [Fact]
        public async Task StoredUserWithValidTokenOpensHomePageAndExpiredTokenAsksThatUsersLogin()
        {
            await using var run = await AppRun.StartAsync();
            await run.SignInAsync();
            await AppRun.PageAsync<HomePage>();
            await AppRun.WaitFor(() => HomePage.IsInitialized ? "" : null); // the profile's write of the user row is done

            await run.RestartAsync();
            var main = await AppRun.OnMain(() => Application.Current.MainPage as MainPage);
            Assert.IsType<HomePage>(((NavigationPage)main.Detail).CurrentPage);

            using (var db = new LinuxSQLite().GetConnection())
                db.Execute("UPDATE User SET TokenExpire = ?", DateTime.Now.AddHours(-1));
            await run.RestartAsync();
            var login = await AppRun.OnMain(() => ((NavigationPage)Application.Current.MainPage).CurrentPage as LoginPage);
            Assert.NotNull(login);
            await AppRun.WaitFor(() => login.FindByName<Entry>("txtEmail").Text == "owner@farm.example" ? login : null);
            // the page signs that user in by itself; the test ends once it has, or its sign-in would land in the next test's app
            await AppRun.PageAsync<HomePage>();
        }
    }
}
