/*
 * View model for the check-in history page that loads participation history from a service into a
 * bound collection and offers a sync command. The command runs CheckinManagement.DoSync under a
 * loading dialog, and only after a successful sync does it reload the history through Initialize
 * and then show success. Initialize replaces the whole collection, so the setter's change notice
 * is what refreshes the bound list.
 */
using DorsaTia.CheckinService;
using DorsaTia.Model;
using DorsaTia.Service;
using DorsaTia.View;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorsaTia.ViewModel
{
    public class CheckinHistoryViewModel : INotifyPropertyChanged
    {
        #region - Construtores -
        public CheckinHistoryViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // On a failed or throwing sync, the current list is left as it was.
            OnSyncCommand = new Command(async () =>
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Sincronizando...");
                try
                {
                    var checkinManagement = new CheckinManagement();
                    var result = await checkinManagement.DoSync();
                    // The dialog is hidden before either outcome, so the reload in Initialize runs
                    // without the spinner.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    if (!result)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.ShowError("Não foi possível sincronizar os dados com o servidor. Certifique-se que você não está trabalhando offline.", 4000);
                    }
                    else
                    {
                        // The reload finishes before the success message, so the list is current
                        // when it shows; a throw here goes to the catch below.
                        await Initialize();
                        Acr.UserDialogs.UserDialogs.Instance.ShowSuccess("Sincronização completa.", 4000);
                    }
                }
                catch (Exception)
                {
                    // This catch handles throws from both DoSync and Initialize, and hiding here
                    // is needed when DoSync throws while the dialog is still up.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    Acr.UserDialogs.UserDialogs.Instance.ShowError("Não foi possível sincronizar os dados com o servidor.", 4000);
                }
            });
        }
        #endregion

        #region - Propriedades -

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private INavigation _navigation;

        public ICommand OnSyncCommand { get; set; }

        private ObservableCollection<EventParticipationHistoryModel> _checkinHistoryItemsSource;
        public ObservableCollection<EventParticipationHistoryModel> CheckinHistoryItemsSource
        {
            get { return _checkinHistoryItemsSource; }
            set { _checkinHistoryItemsSource = value; OnPropertyChanged("CheckinHistoryItemsSource"); }
        }

        #endregion

        public async Task Initialize()
        {
            // A new service is built on each call from App.Current's data context, app version and
            // authorization token.
            var service = new ParticipationHistoryService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);

            CheckinHistoryItemsSource = new ObservableCollection<EventParticipationHistoryModel>(await service.GetParticipantHistory());
        }
    }
}
