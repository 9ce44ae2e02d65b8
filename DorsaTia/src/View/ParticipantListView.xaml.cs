/*
 * Sets up the participant picker: its view model comes from ViewModelLocator and is initialized
 * with the opener and event. A tapped registration is passed on to it, and a null selection, as
 * raised when the selection clears, is ignored.
 */
using DorsaTia.Interfaces;
using DorsaTia.Model;
using DorsaTia.ViewModel;
using Xamarin.Forms;

namespace DorsaTia.View
{
    public partial class ParticipantListView : ContentPage
    {
        public ParticipantListView(IModalOpener opener, EventModel eventModel, EventManageViewModel managerViewModel)
        {
            InitializeComponent();

            var viewModel = ViewModelLocator.ParticipantListViewModel;
            viewModel.Initialize(opener, eventModel);
            this.BindingContext = viewModel;
        }

        void OnParticipantSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ((ParticipantListViewModel)BindingContext).SelectParticipant((EventRegistrationModel)e.SelectedItem);
            }
        }
    }
}
