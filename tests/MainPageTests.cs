/*
 * Covers the main page's tabs after login. The events list opens an event whose detail and
 * registrations are stored locally. The history tab lists check-ins and synchronizes them, and the
 * logout item returns to the login page. CheckIn is the shared helper that CheckInTests imports
 * statically.
 */
using System;
using System.Linq;
using DorsaTia.Model;
using DorsaTia.View;
using DorsaTia.ViewModel;
using MobileFramework.DataAccess;
using Xamarin.Forms;
using Xunit;

namespace DorsaTia.Tests
{
    public class MainPageTests : Harness
    {
        [Fact]
        public void EventsListOpensAnEventForCheckinWithItsDataStoredLocally()
        {
            var main = LogIn();
            Assert.Equal(new[] { "Eventos", "Histórico", "Sobre" }, main.Children.Select(c => c.Title));
            // The about tab is expected to hold three child pages.
            Assert.Equal(3, ((AboutView)main.Children[2]).Children.Count);
            var view = OpenEvent(main, 42);

            // RootPage is used because CurrentPage is now the pushed check-in page.
            var events = ((ListView)((ContentPage)EventsTab(main).RootPage).Content).ItemsSource.Cast<EventModel>();
            Assert.Equal(new[] { 42, 43 }, events.Select(e => e.id).OrderBy(id => id));
            Assert.Equal(6, events.Single(e => e.id == 42).registration_total_count);
            var detail = new Repository<EventDetailModel>(App.Current.DataContext).FindWithChildren(42).Result;
            Assert.Equal(new[] { 420, 421, 422 }, detail.activities.Select(a => a.id).OrderBy(id => id));
            var viewModel = (CheckInViewModel)view.BindingContext;
            Assert.Equal(6, viewModel.RegistrationList.Count);
            // Event 42 stores activities 420 to 422, but AvailableActivities holds only 421 and
            // 422.
            Assert.Equal(new[] { 421, 422 }, viewModel.AvailableActivities.Select(a => a.id));
            Assert.True(viewModel.SegmentedActivityVisible);
        }

        [Fact]
        public void HistoryListsCheckinsNewestFirstAndSyncsThem()
        {
            var main = LogIn();
            var checkin = OpenEvent(main, 42);
            // Offline mode keeps both new rows unsynchronized.
            App.Current.AppConfiguration = new AppConfiguration { WorkOffline = true };
            CheckIn(checkin, "0004201001AB12");
            CheckIn(checkin, "0004201002CD34");

            var history = (CheckinHistoryView)((NavigationPage)main.Children[1]).CurrentPage;
            history.SendAppearing();
            var viewModel = (CheckinHistoryViewModel)history.BindingContext;
            WaitFor(() => viewModel.CheckinHistoryItemsSource?.Count == 2);
            // The registration checked in second is listed first, so the list is newest first.
            // Each ParticipationDetail ends with the unsynchronized label.
            Assert.Equal(new[] { "João Souza", "Maria Silva" }, viewModel.CheckinHistoryItemsSource.Select(h => h.name));
            Assert.All(viewModel.CheckinHistoryItemsSource, h => Assert.EndsWith("Não sincronizado", h.ParticipationDetail));

            App.Current.AppConfiguration = new AppConfiguration();
            // The default configuration is online, but with the server stopped the sync shows a
            // connection error and every row stays unsynchronized.
            StopServer();
            history.ToolbarItems.Single(t => t.Text == "Sincronizar").Command.Execute(null);
            WaitFor(() => Output.ToString().Contains("[error] Não foi possível sincronizar os dados com o servidor. Certifique-se"));
            Assert.All(viewModel.CheckinHistoryItemsSource, h => Assert.EndsWith("Não sincronizado", h.ParticipationDetail));
        }

        [Fact]
        public void SyncFromHistoryMarksPendingRowsSynchronized()
        {
            var main = LogIn();
            var checkin = OpenEvent(main, 42);
            // The "other" connectivity value keeps the row pending during check-in. It is cleared
            // again before the sync runs.
            Environment.SetEnvironmentVariable("CONNECTIVITY", "other");
            CheckIn(checkin, "0004201001AB12");
            Environment.SetEnvironmentVariable("CONNECTIVITY", null);

            var history = (CheckinHistoryView)((NavigationPage)main.Children[1]).CurrentPage;
            history.ToolbarItems.Single(t => t.Text == "Sincronizar").Command.Execute(null);
            WaitFor(() => Output.ToString().Contains("[success] Sincronização completa."));
            var viewModel = (CheckinHistoryViewModel)history.BindingContext;
            Assert.EndsWith("- Sincronizado", viewModel.CheckinHistoryItemsSource.Single().ParticipationDetail);
        }

        [Fact]
        public void LogoutShowsTheLoginPageAgain()
        {
            var main = LogIn();
            ((ContentPage)EventsTab(main).CurrentPage).ToolbarItems.Single(t => t.Text == "Sair").Command.Execute(null);
            Assert.IsType<LoginView>(((NavigationPage)App.Current.MainPage).CurrentPage);
            // Logout leaves IsLoggedIn false in the app properties and shows LoginView again.
            Assert.False((bool)App.Current.Properties["IsLoggedIn"]);
        }

        internal static void CheckIn(CheckInView view, string code)
        {
            var viewModel = (CheckInViewModel)view.BindingContext;
            // Clearing the flag first makes WaitFor wait for this code's result instead of seeing
            // the previous message.
            viewModel.IsVisibleCustomMessage = false;
            view.FindByName<Entry>("barcodeEntry").Text = code;
            // SendCompleted acts as pressing Enter in the barcode field, which triggers the
            // check-in.
            view.FindByName<Entry>("barcodeEntry").SendCompleted();
            WaitFor(() => viewModel.IsVisibleCustomMessage);
        }
    }
}
