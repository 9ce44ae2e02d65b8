/*
 * Feeds the events screen and opens an event: Initialize reads the account's events into
 * EventItemsSource, and OpenEvent pushes CheckInView onto the stored navigation stack. Each call
 * builds new services from the session held in App.Current, and both refresh from the server first
 * only when WorkOffline is off. Neither throws: any exception becomes a four-second error dialog.
 */
using Acr.UserDialogs;
using DorsaTia.Model;
using DorsaTia.Service;
using DorsaTia.View;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorsaTia.ViewModel
{
    /// <summary>
    /// The logged account's events; choosing one opens its check-in screen.
    /// </summary>
    public class EventManageViewModel : INotifyPropertyChanged
    {
        #region - Construtores -
        public EventManageViewModel(INavigation navigation)
        {
            _navigation = navigation;
        }
        #endregion

        #region - Propriedades -

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private INavigation _navigation;

        private ObservableCollection<EventModel> _eventItemsSource;
        public ObservableCollection<EventModel> EventItemsSource
        {
            get { return _eventItemsSource; }
            // Replacing the whole collection rather than editing it is what raises
            // PropertyChanged, so the bound list picks up each reload.
            set { _eventItemsSource = value; OnPropertyChanged("EventItemsSource"); }
        }

        #endregion

        public async Task Initialize()
        {
            try
            {
                var service = new EventService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);

                // With WorkOffline set, no refresh call is made and GetAll returns whatever is
                // already stored locally.
                if (!App.Current.AppConfiguration.WorkOffline)
                {
                    await service.RefreshLocalTable(App.Current.LoggedUserAccount, App.Current.LoggedUserToken);
                }

                EventItemsSource = new ObservableCollection<EventModel>(await service.GetAll(App.Current.LoggedUserAccount, App.Current.LoggedUserToken));
            }
            catch (Exception e)
            {
                // On failure EventItemsSource keeps its previous value, which is null on the first
                // call, and the exception is not rethrown.
                UserDialogs.Instance.ShowError(e.Message, 4000);
            }
        }

        /// <summary>
        /// The check-in screen reads the event's detail and registrations from the local tables, so
        /// they are refreshed first unless working offline.
        /// </summary>
        public async Task OpenEvent(EventModel eventModel)
        {
            UserDialogs.Instance.ShowLoading("Carregando...", MaskType.Black);
            try
            {
                if (!App.Current.AppConfiguration.WorkOffline)
                {
                    await new EventService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken).RefreshEventDetailLocalTable(eventModel.id, eventModel.token);
                    await new RegistrationService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken).RefreshLocalTable(eventModel.id, eventModel.token, null, CancellationToken.None);
                }

                // Hidden before the push so the dialog does not cover the check-in page; the catch
                // hides it as well, since an exception skips this line.
                UserDialogs.Instance.HideLoading();
                await _navigation.PushAsync(new CheckInView(eventModel, this));
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.ShowError(e.Message, 4000);
            }
        }
    }
}
