/*
 * Handles the login button: it builds a token from the typed user and password, checks it with
 * AuthService, and on success stores the session in the application's persisted properties before
 * handing control to the login manager.
 */
using Acr.UserDialogs;
using DorsaTia.Interfaces;
using DorsaTia.Service;
using DorsaTia.Service.CustomException;
using DorsaTia.Util;
using System;
using Xamarin.Forms;

namespace DorsaTia.View
{
    public partial class LoginView : ContentPage
    {
        private ILoginManager _loginManager;

        public LoginView(ILoginManager loginManager)
        {
            InitializeComponent();

            _loginManager = loginManager;
        }

        async void OnLoginClicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading("Entrando...", MaskType.Black);
            try
            {
                var token = new Authentication().GetAccessToken(userEntry.Text, passwordEntry.Text);
                var auth = await new AuthService(App.Current.DataContext, App.Current.AppVersion, token).Auth();
                UserDialogs.Instance.HideLoading();

                // A null result is shown as a connection failure and a nonzero code as the
                // server's own message; only code 0 logs in.
                if (auth == null)
                {
                    UserDialogs.Instance.ShowError("Não foi possível conectar ao servidor.", 4000);
                }
                else if (auth.code != 0)
                {
                    UserDialogs.Instance.ShowError(auth.message, 4000);
                }
                else
                {
                    App.Current.Properties["IsLoggedIn"] = true;
                    App.Current.Properties["UserToken"] = token;
                    App.Current.Properties["Token"] = auth.token;
                    App.Current.Properties["Account"] = auth.account;
                    // Later services receive this locally built token as AuthorizationToken, while
                    // the server's token and account are kept in Properties.
                    App.Current.AuthorizationToken = token;
                    await App.Current.SavePropertiesAsync();

                    _loginManager.ShowMainPage();
                }
            }
            catch (RestCommunicationException ex)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.ShowError(ex.Message, 4000);
            }
        }
    }
}
