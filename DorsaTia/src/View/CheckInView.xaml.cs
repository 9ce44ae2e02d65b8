using DorsaTia.Model;
using DorsaTia.ViewModel;
using System;
using Xamarin.Forms;

namespace DorsaTia.View
{
    public partial class CheckInView : ContentPage
    {
        public CheckInView(EventModel eventModel, EventManageViewModel managerViewModel)
        {
            InitializeComponent();

            this.BindingContext = new CheckInViewModel(Navigation, eventModel, managerViewModel, this);
        }

        /// <summary>
        /// Called when the activity check-in is chosen, so the activity can be picked at once.
        /// </summary>
        public void ActivitySegmentedButtonSelected()
        {
            activityPicker.Focus();
        }

        void OnBarcodeCompleted(object sender, EventArgs e)
        {
            ((CheckInViewModel)BindingContext).BarcodeEntryDone(barcodeEntry.Text);
        }
    }
}
