/*
 * Code-behind for the check-in history page; it binds a CheckinHistoryViewModel and reloads the
 * history each time the page appears.
 */
using DorsaTia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorsaTia
{
    public partial class CheckinHistoryView : ContentPage
    {
        public CheckinHistoryView()
        {
            InitializeComponent();

            this.BindingContext = new CheckinHistoryViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewmodel = (CheckinHistoryViewModel)BindingContext;
            // The returned task is not awaited, so the list updates later, when the bound property
            // is set.
            viewmodel.Initialize();
        }
    }
}
