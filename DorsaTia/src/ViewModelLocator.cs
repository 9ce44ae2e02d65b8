/*
 * Hands out one shared ParticipantListViewModel, created on first read and returned again on every
 * later read.
 */
using DorsaTia.ViewModel;

namespace DorsaTia
{
    public static class ViewModelLocator
    {
        static ParticipantListViewModel participantListVM;

        public static ParticipantListViewModel ParticipantListViewModel
        {
            get
            {
                return participantListVM ?? (participantListVM = new ParticipantListViewModel());
            }
        }

    }
}
