using DorsaTia.Model;
using DorsaTia.ViewModel;
using Xamarin.Forms;

namespace DorsaTia.View
{
    public partial class MainPageView : TabbedPage
    {
        /// <summary>
        /// Pages are added in code, as in AboutView; their add order is the tab order.
        /// </summary>
        public MainPageView()
        {
            InitializeComponent();

            // The account's events, each with its name, venue and start date.
            var eventList = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    var name = new Label();
                    name.SetBinding(Label.TextProperty, "name");
                    var venue = new Label();
                    venue.SetBinding(Label.TextProperty, "venue");
                    var startDate = new Label();
                    startDate.SetBinding(Label.TextProperty, "start_date", stringFormat: "{0:dd/MM/yyyy HH:mm}");
                    return new ViewCell { View = new StackLayout { Padding = 10, Children = { name, venue, startDate } } };
                })
            };
            eventList.SetBinding(ListView.ItemsSourceProperty, "EventItemsSource");

            var eventsPage = new ContentPage { Title = "Eventos", Content = eventList };
            var viewModel = new EventManageViewModel(eventsPage.Navigation);
            eventsPage.BindingContext = viewModel;
            eventsPage.ToolbarItems.Add(new ToolbarItem { Text = "Sair", Command = new Command(() => App.Current.Logout()) });
            // Runs on every appearance, so returning to the list reloads the events.
            eventsPage.Appearing += async (sender, e) => await viewModel.Initialize();
            eventList.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                // Cleared so the same event can be chosen again on return.
                eventList.SelectedItem = null;
                await viewModel.OpenEvent((EventModel)e.SelectedItem);
            };

            Children.Add(new NavigationPage(eventsPage) { Title = "Eventos" });
            Children.Add(new NavigationPage(new CheckinHistoryView()) { Title = "Histórico" });
            Children.Add(new AboutView { Title = "Sobre" });
        }
    }
}
