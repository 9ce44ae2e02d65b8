/*
 * Starts the app through Program.Main and StartApp and checks that properties saved by SendSleep
 * decide, on the next start, both the first page and the app settings. Console output reports
 * which page was shown.
 */
using DorsaTia.Host;
using DorsaTia.Model;
using DorsaTia.View;
using Xamarin.Forms;
using Xunit;

namespace DorsaTia.Tests
{
    public class StartTests : Harness
    {
        [Fact]
        public void StartShowsLoginPageThenMainPageOnceALoginIsSaved()
        {
            Program.Main();
            Assert.Contains("Página: LoginView Login", Output.ToString());

            // These four properties together with SendSleep make the next Main open the main page
            // with the account token and number restored.
            App.Current.Properties["IsLoggedIn"] = true;
            App.Current.Properties["UserToken"] = "user-token";
            App.Current.Properties["Token"] = "tok-conta-1";
            App.Current.Properties["Account"] = 1;
            App.Current.SendSleep();

            Program.Main();
            Assert.Contains("Página: MainPageView", Output.ToString());
            Assert.Equal("tok-conta-1", App.Current.LoggedUserToken);
            Assert.Equal(1, App.Current.LoggedUserAccount);
        }

        [Fact]
        public void SettingsAreKeptAcrossStarts()
        {
            var app = StartApp();
            // A fresh install requires check-in confirmation and is not view-only. Changed values
            // survive SendSleep and reappear in a new App.
            Assert.True(app.RequireCheckinConfirmation);
            Assert.False(app.AppConfiguration.ViewOnly);
            app.AppConfiguration = new AppConfiguration { ViewOnly = true, WorkOffline = true };
            app.RequireCheckinConfirmation = false;
            app.SendSleep();

            app = StartApp();
            Assert.True(app.AppConfiguration.ViewOnly);
            Assert.True(app.AppConfiguration.WorkOffline);
            Assert.False(app.RequireCheckinConfirmation);
        }
    }
}
