/*
 * Checks the login page against the server. A wrong password or a stopped server leaves the app on
 * the login navigation page with an error line in console output. A successful login is saved, so
 * a new App opens directly on the main page with the user token, account token and account number
 * restored.
 */
using DorsaTia.Util;
using DorsaTia.View;
using Xamarin.Forms;
using Xunit;

namespace DorsaTia.Tests
{
    public class LoginTests : Harness
    {
        [Fact]
        public void WrongPasswordStaysOnLoginPageAndRightOneSavesTheLogin()
        {
            var app = StartApp();
            EnterLogin(app, "ana", "errada");
            WaitFor(() => Output.ToString().Contains("[error] Usuário ou senha inválidos."));
            Assert.IsType<NavigationPage>(app.MainPage);

            LogIn();
            // LogIn's successful login has been saved, so this second App starts past the login
            // page.
            app = StartApp();
            Assert.IsType<MainPageView>(app.MainPage);
            Assert.Equal(new Authentication().GetAccessToken("ana", "senha123"), app.Properties["UserToken"]);
            Assert.Equal("tok-conta-1", app.LoggedUserToken);
            Assert.Equal(1, app.LoggedUserAccount);
        }

        [Fact]
        public void UnreachableServerSaysSo()
        {
            StopServer();
            var app = StartApp();
            EnterLogin(app, "ana", "senha123");
            WaitFor(() => Output.ToString().Contains("[error] Não foi possível conectar ao servidor."));
            Assert.IsType<NavigationPage>(app.MainPage);
        }
    }
}
