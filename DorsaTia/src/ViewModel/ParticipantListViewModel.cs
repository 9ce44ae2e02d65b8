/*
 * Initialize must run before SelectParticipant, since it stores the opener that SelectParticipant
 * calls. It reads the registrations with GetAll alone and makes no refresh call of its own.
 */
using DorsaTia.Interfaces;
using DorsaTia.Model;
using DorsaTia.Service;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DorsaTia.ViewModel
{
    /// <summary>
    /// The event's registrations to choose from; the chosen one goes back through the opener's
    /// CloseModal.
    /// </summary>
    public class ParticipantListViewModel : INotifyPropertyChanged
    {
        #region - Propriedades -

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private IModalOpener _opener;

        private ObservableCollection<EventRegistrationModel> _registrationItemsSource;
        public ObservableCollection<EventRegistrationModel> RegistrationItemsSource
        {
            get { return _registrationItemsSource; }
            set { _registrationItemsSource = value; OnPropertyChanged("RegistrationItemsSource"); }
        }

        #endregion

        public async Task Initialize(IModalOpener opener, EventModel eventModel)
        {
            _opener = opener;
            // Cleared before the await so that a reused instance does not show the previous
            // event's registrations while the new ones load.
            RegistrationItemsSource = null;

            var service = new RegistrationService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);
            // Assigned through the property so that PropertyChanged fires and the bound list shows
            // the new collection.
            RegistrationItemsSource = new ObservableCollection<EventRegistrationModel>(await service.GetAll(eventModel.id, eventModel.token));
        }

        public void SelectParticipant(EventRegistrationModel registration)
        {
            // _opener is null until Initialize has run, so calling this first throws
            // NullReferenceException.
            _opener.CloseModal(registration);
        }
    }
}
