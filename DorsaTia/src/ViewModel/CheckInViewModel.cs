/*
 * Runs a check-in screen for one event. Building it starts two asynchronous loads: the event's
 * registrations, and the event itself, from which the extra activities for the segmented control
 * are taken. A participant can be chosen by scanning a code, by typing a barcode, or by returning
 * a non-null result from the participant list page through CloseModal. Each of these leads to
 * SelectParticipant. SelectParticipant validates through CheckinManagement, confirms the check-in
 * when validation passes without a message, and reports the outcome through CheckinMessage and
 * CheckinMessageType. SelectIndex chooses between event check-in (0) and activity check-in (1).
 */
using Acr.UserDialogs;
using DorsaTia.CheckinService;
using DorsaTia.Enum;
using DorsaTia.Interfaces;
using DorsaTia.Model;
using DorsaTia.QRCode;
using DorsaTia.Service;
using DorsaTia.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorsaTia.ViewModel
{
    /// <summary>
    /// Implements IModalOpener so that a page pushed from here can hand a chosen registration back
    /// through CloseModal.
    /// </summary>
    public class CheckInViewModel : INotifyPropertyChanged, IModalOpener
    {
        Xamarin.Forms.INavigation _navigation;
        EventModel _eventModel;

        /// <summary>
        /// Stays null until the unawaited FillRegistrationList finishes, so a lookup made before
        /// then finds no participant, because the searches use the null-conditional operator.
        /// </summary>
        public List<EventRegistrationModel> RegistrationList { get; set; }

        ObservableCollection<EventActivityModel> _availableActivities;
        public ObservableCollection<EventActivityModel> AvailableActivities
        {
            get
            {
                return _availableActivities;
            }
            set
            {
                _availableActivities = value;
                OnPropertyChanged("AvailableActivities");
            }
        }

        /// <summary>
        /// The activity used for check-in whenever SelectIndex is not 0; Initialize sets it to the
        /// first extra activity, or leaves it null when there is none.
        /// </summary>
        EventActivityModel _selectedActivity;
        public EventActivityModel SelectedActivity
        {
            get
            {
                return _selectedActivity;
            }
            set
            {
                _selectedActivity = value;
                OnPropertyChanged("SelectedActivity");
            }
        }

        bool _isParticiantSelected;
        public bool IsParticiantSelected
        {
            get
            {
                return _isParticiantSelected;
            }
            set
            {
                _isParticiantSelected = value;
                OnPropertyChanged("IsParticiantSelected");
            }
        }

        bool _isVisibleCustomMessage;
        public bool IsVisibleCustomMessage
        {
            get
            {
                return _isVisibleCustomMessage;
            }
            set
            {
                _isVisibleCustomMessage = value;
                OnPropertyChanged("IsVisibleCustomMessage");
            }
        }

        DorsaTia.Enum.EMessageType _checkinMessageType;
        public DorsaTia.Enum.EMessageType CheckinMessageType
        {
            get
            {
                return _checkinMessageType;
            }
            set
            {
                _checkinMessageType = value;
                OnPropertyChanged("CheckinMessageType");
            }
        }

        string _checkinMessage;
        public string CheckinMessage
        {
            get
            {
                return _checkinMessage;
            }
            set
            {
                _checkinMessage = value;
                OnPropertyChanged("CheckinMessage");
            }
        }

        EventRegistrationModel _checkinParticipant;
        public EventRegistrationModel CheckinParticipant
        {
            get
            {
                return _checkinParticipant;
            }
            set
            {
                _checkinParticipant = value;
                OnPropertyChanged("CheckinParticipant");
            }
        }

        bool _isActivitySelectionVisible;
        public bool IsActivitySelectionVisible
        {
            get
            {
                return _isActivitySelectionVisible;
            }
            set
            {
                _isActivitySelectionVisible = value;
                OnPropertyChanged("IsActivitySelectionVisible");
            }
        }

        bool _isVisibleConfirmCheckin;
        public bool IsVisibleConfirmCheckin
        {
            get
            {
                return _isVisibleConfirmCheckin;
            }
            set
            {
                _isVisibleConfirmCheckin = value;
                OnPropertyChanged("IsVisibleConfirmCheckin");
            }
        }

        bool _isSelectingParticipant;
        public bool IsSelectingParticipant
        {
            get
            {
                return _isSelectingParticipant;
            }
            set
            {
                _isSelectingParticipant = value;
                OnPropertyChanged("IsSelectingParticipant");
            }
        }

        int _selectIndex;
        public int SelectIndex
        {
            get
            {
                return _selectIndex;
            }
            set
            {
                _selectIndex = value;
                OnPropertyChanged("SelectIndex");
                // Runs on every assignment, even one that repeats the current value, so the
                // activity picker's visibility always follows the latest index.
                SegmentedButtonClick();
            }
        }

        bool _segmentedActivityVisible;
        public bool SegmentedActivityVisible
        {
            get
            {
                return _segmentedActivityVisible;
            }
            set
            {
                _segmentedActivityVisible = value;
                OnPropertyChanged("SegmentedActivityVisible");
            }
        }

        int _segmentedActivityHeight;
        public int SegmentedActivityHeight
        {
            get
            {
                return _segmentedActivityHeight;
            }
            set
            {
                _segmentedActivityHeight = value;
                OnPropertyChanged("SegmentedActivityHeight");
            }
        }

        public EventManageViewModel ManagerViewModel { get; set; }

        DorsaTia.View.CheckInView _checkinView;

        /// <summary>
        /// Keeps the view so SegmentedButtonClick can call back into it. Initialize is async void,
        /// so the constructor returns before the event and registrations have loaded.
        /// </summary>
        public CheckInViewModel(Xamarin.Forms.INavigation navigation, EventModel eventModel, EventManageViewModel managerViewModel, DorsaTia.View.CheckInView checkinView)
        {
            _navigation = navigation;
            _eventModel = eventModel;
            ManagerViewModel = managerViewModel;
            _checkinView = checkinView;

            Initialize();
        }

        public void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        async void Initialize()
        {
            UserDialogs.Instance.ShowLoading("Carregando...", MaskType.Black);

            // The commands are assigned before the first await, so they exist once the constructor
            // returns; their setters raise no change notification.
            OnScanClick = new Command(ScanClick);
            OnParticipantListClick = new Command(ParticipantListClick);

            // Not awaited: the registration load runs alongside the event fetch below, and its
            // exceptions are not caught by this try block.
            FillRegistrationList();

            try
            {
                var eventService = new EventService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);
                var eventModel = await eventService.Get(_eventModel.id, _eventModel.token);

                if (eventModel.activities != null)
                {
                    // Keeps only activities whose extra flag is true; null counts as false. For
                    // flags true, null and false, only the first activity is kept.
                    AvailableActivities = new ObservableCollection<EventActivityModel>(eventModel.activities.Where(x => x.extra.GetValueOrDefault()));
                    SelectedActivity = AvailableActivities.FirstOrDefault();
                }

                // Computed even when activities is null; in that case AvailableActivities and
                // SelectedActivity keep their earlier values, which are null the first time.
                SegmentedActivityVisible = eventModel.activities != null && eventModel.activities.Any(x => x.extra.GetValueOrDefault());
                // Shows a 40-unit segment row, or collapses it to 1 when there are no extra
                // activities.
                SegmentedActivityHeight = SegmentedActivityVisible ? 40 : 1;

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                // The event could not be read from the local table.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.ShowError("Não foi possível carregar o evento.", 4000);
            }
        }

        async void FillRegistrationList()
        {
            var registrationService = new RegistrationService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);
            RegistrationList = await registrationService.GetAll(_eventModel.id, _eventModel.token);
        }

        /// <summary>
        /// Index 1 shows the activity picker and tells the view it was selected; any other index
        /// only hides the picker.
        /// </summary>
        void SegmentedButtonClick()
        {
            switch (SelectIndex)
            {
                case 1:
                    IsActivitySelectionVisible = true;
                    _checkinView.ActivitySegmentedButtonSelected();
                    break;
                default:
                    IsActivitySelectionVisible = false;
                    break;
            }
        }

        public ICommand OnScanClick { get; set; }
        public async void ScanClick()
        {
            try
            {
                var scanner = DependencyService.Get<IScanner>();
                var data = await scanner.Scan();
                // A code matches when it equals the event id padded to five digits followed by the
                // registration code; for example, id 42 and code AB12 give 00042AB12. When nothing
                // matches, SelectParticipant receives null and still validates.
                CheckinParticipant = RegistrationList?.FirstOrDefault(x => string.Format("{0:D5}{1}", _eventModel.id, x.RegistrationCode) == data);
                SelectParticipant(CheckinParticipant);
            }
            catch
            {
                // A failed scan clears the selection without validating, so no message is shown.
                CheckinParticipant = null;
                IsParticiantSelected = false;
            }
        }

        public void BarcodeEntryDone(string barcode)
        {
            try
            {
                // Only the typed value is upper-cased; the built string is compared as it is. A
                // null barcode throws here and ends in the catch below.
                CheckinParticipant = RegistrationList?.FirstOrDefault(x => string.Format("{0:D5}{1}", _eventModel.id, x.RegistrationCode) == barcode.ToUpper());
                SelectParticipant(CheckinParticipant);
            }
            catch
            {
                CheckinParticipant = null;
                IsParticiantSelected = false;
            }
        }

        public ICommand OnParticipantListClick { get; set; }
        public async void ParticipantListClick()
        {
            // Passes this view model as the opener so the list page can return its selection
            // through CloseModal.
            await _navigation.PushAsync(new ParticipantListView(this, _eventModel, ManagerViewModel));
        }

        public void CloseModal<T>(T returnObject)
        {
            // The pop is not awaited, so selection starts while the page is still closing. A
            // result that is not an EventRegistrationModel becomes null through the as cast and is
            // validated as no participant.
            _navigation.PopAsync();

            if (returnObject != null)
                SelectParticipant(returnObject as EventRegistrationModel);
        }

        public async void SelectParticipant(EventRegistrationModel participant)
        {
            IsVisibleCustomMessage = false;
            IsSelectingParticipant = true;

            // Index 0 means check-in to the event itself with no activity; any other index uses
            // the current SelectedActivity, which may be null.
            var selectedActivity = SelectIndex == 0 ? null : SelectedActivity;

            if (participant != null)
            {
                CheckinParticipant = participant;
                IsParticiantSelected = true;
            }
            else
            {
                CheckinParticipant = null;
                IsParticiantSelected = false;
            }

            // View-only mode stops before validation and shows a success-type message, even when
            // no registration matched.
            if (App.Current.AppConfiguration.ViewOnly)
            {
                CheckinMessage = "Somente visualização.";
                CheckinMessageType = EMessageType.Success;
                IsVisibleCustomMessage = true;
                IsSelectingParticipant = false;
                return;
            }

            // A new CheckinManagement is made for each selection, and the same instance is used
            // for both Validate and ConfirmCheckin.
            var checkinManagement = new CheckinManagement();
            // Validation receives CheckinParticipant, which is null when no registration matched.
            // A failure while validating (the refresh refused or lost) is shown as its message.
            Tuple<bool, string> validation;
            try
            {
                validation = await checkinManagement.Validate(CheckinParticipant, _eventModel, selectedActivity);
            }
            catch (Exception e)
            {
                validation = new Tuple<bool, string>(false, e.Message);
            }

            // Three outcomes: true with a null message confirms the check-in; true with a message
            // shows that message as an error; false shows its message as an error, including an
            // exception's text.
            if (validation.Item1)
            {
                if (validation.Item2 == null)
                {
                    // Uses the participant argument; when it is non-null, CheckinParticipant was
                    // just set to it, so both refer to the same registration.
                    var checkinResult = await checkinManagement.ConfirmCheckin(participant, selectedActivity, true);

                    if (checkinResult)
                    {
                        CheckinMessage = "Checkin realizado com sucesso.";
                        CheckinMessageType = EMessageType.Success;
                    }
                    else
                    {
                        CheckinMessage = "Não foi possível realizar o checkin.";
                        CheckinMessageType = EMessageType.Error;
                    }
                }
                else
                {
                    CheckinMessage = validation.Item2;
                    CheckinMessageType = EMessageType.Error;
                }
            }
            else
            {
                CheckinMessage = validation.Item2;
                CheckinMessageType = EMessageType.Error;
            }

            // Both flags are set on every path past view-only mode, so the message appears and the
            // selecting indicator clears even after a failed confirm.
            IsVisibleCustomMessage = true;
            IsSelectingParticipant = false;
        }
    }
}
