/*
 * Drives the check-in page end to end against the local server process. Each test logs in, opens
 * event 42, then types, scans or picks a code and reads the result from the page's view model.
 * Message returns the text the page shows. History returns the participation rows kept on the
 * device, so the assertions cover both what is shown and what was saved. Between steps the tests
 * switch modes through the CONNECTIVITY variable and App.Current.AppConfiguration. Step order
 * matters, because later check-ins see the rows that earlier ones stored.
 */
using System;
using System.IO;
using System.Linq;
using DorsaTia.Model;
using DorsaTia.Service;
using DorsaTia.Util;
using DorsaTia.View;
using DorsaTia.View.CustomControl;
using DorsaTia.ViewModel;
using MobileFramework.DataAccess;
using Xamarin.Forms;
using Xunit;
using static DorsaTia.Tests.MainPageTests;

namespace DorsaTia.Tests
{
    public class CheckInTests : Harness
    {
        /// <summary>
        /// Returns the bound message text. It keeps the previous result until MainPageTests.CheckIn
        /// clears the visibility flag and a new check-in sets it again.
        /// </summary>
        static string Message(CheckInView view)
        {
            return ((CheckInViewModel)view.BindingContext).CheckinMessage;
        }

        /// <summary>
        /// Builds a ParticipationHistoryService over the current app's local data context, with
        /// empty strings for the other two arguments. It blocks on the task and returns the stored
        /// rows as an array, so Single and Empty can be asserted on it.
        /// </summary>
        static EventParticipationHistoryModel[] History()
        {
            return new ParticipationHistoryService(App.Current.DataContext, "", "").GetParticipantHistory().Result.ToArray();
        }

        [Fact]
        public void TypedCodeChecksInOnceAndRefusesWhatValidateRules()
        {
            // With CONNECTIVITY set to "other", the check-in is stored but left unsynchronized, as
            // the false synchronized flag on the first row shows. The harness constructor clears
            // the variable again for the next test.
            Environment.SetEnvironmentVariable("CONNECTIVITY", "other");
            var view = OpenEvent(LogIn(), 42);
            // The banner is the StackLayout inside the page's single CustomMessageControl. Its
            // background, its first child's image and its second child's label colour tell success
            // from refusal.
            var banner = (StackLayout)((StackLayout)view.Content).Children.OfType<CustomMessageControl>().Single().Content;

            // The first, lower-case check-in succeeds. It writes one history row whose key joins
            // registration 1001 and activity 420, and it marks both the registration and that
            // activity as participating.
            CheckIn(view, "0004201001ab12");
            Assert.Equal("Checkin realizado com sucesso.", Message(view));
            Assert.Equal(Color.FromHex("#dff0d8"), banner.BackgroundColor);
            Assert.Equal("add.png", ((FileImageSource)((Image)banner.Children[0]).Source).File);
            var row = History().Single();
            Assert.Equal(("1001-420", true, false), (row.unique_key, row.participation, row.synchronized));
            var saved = new Repository<EventRegistrationModel>(App.Current.DataContext).FindWithChildren(1001).Result;
            Assert.True(saved.participation);
            Assert.True(saved.activities.Single(a => a.id == 420).participation);

            // The same code in upper case is refused as already registered, so matching ignores
            // letter case. The banner switches to the error colours.
            CheckIn(view, "0004201001AB12");
            Assert.Equal("Já registrado.", Message(view));
            Assert.Equal(Color.FromHex("#f2dede"), banner.BackgroundColor);
            Assert.Equal(Color.FromHex("#a94442"), ((Label)banner.Children[1]).TextColor);
            CheckIn(view, "0004299999ZZ");
            Assert.Equal("Não encontrado.", Message(view));
            // Cancelled and pending registrations are refused with their status description, the
            // same text that StatusDescription gives for status "C" and null in DataAccessTests.
            CheckIn(view, "0004201003EF56");
            Assert.Equal("Cancelado", Message(view));
            CheckIn(view, "0004201004GH78");
            Assert.Equal("Pendente", Message(view));

            // The second check-in type makes the activity picker visible, and the picker starts on
            // activity 421.
            view.FindByName<Picker>("checkinTypePicker").SelectedIndex = 1;
            var activityPicker = view.FindByName<Picker>("activityPicker");
            Assert.True(activityPicker.IsVisible);
            Assert.Equal(421, ((EventActivityModel)activityPicker.SelectedItem).id);
            activityPicker.SelectedItem = activityPicker.ItemsSource.Cast<EventActivityModel>().Single(a => a.id == 421);
            // This registration is not enabled for 421 and is refused. Registration 1001 is
            // accepted again because the duplicate check is per activity, which adds a second row
            // keyed with 421.
            CheckIn(view, "0004201002CD34");
            Assert.Equal("Não liberado para esta atividade.", Message(view));
            CheckIn(view, "0004201001AB12");
            Assert.Equal("Checkin realizado com sucesso.", Message(view));
            Assert.Contains(History(), h => h.unique_key == "1001-421" && h.participation);
        }

        [Fact]
        public void ViewOnlySavesNothingAndWorkOfflineChecksInFromLocalData()
        {
            var view = OpenEvent(LogIn(), 42);
            // View-only mode still looks up the code and fills CheckinParticipant, but writes no
            // history row.
            App.Current.AppConfiguration = new AppConfiguration { ViewOnly = true };
            CheckIn(view, "0004201001AB12");
            Assert.Equal("Somente visualização.", Message(view));
            Assert.Equal("Maria Silva", ((CheckInViewModel)view.BindingContext).CheckinParticipant.name);
            Assert.Empty(History());

            // Offline mode with the server stopped still checks in from local data, and the new
            // row stays unsynchronized.
            App.Current.AppConfiguration = new AppConfiguration { WorkOffline = true };
            StopServer();
            CheckIn(view, "0004201001AB12");
            Assert.Equal("Checkin realizado com sucesso.", Message(view));
            Assert.False(History().Single().synchronized);
        }

        [Fact]
        public void LoginRefusedByTheServerWhileCheckingInIsShownAsAnError()
        {
            OpenEvent(LogIn(), 42);
            // The saved user token is replaced with one built from a different password. SendSleep
            // persists it together with offline mode, and StartApp then builds a new App from
            // those saved properties.
            App.Current.Properties["UserToken"] = new Authentication().GetAccessToken("ana", "senha-antiga");
            App.Current.AppConfiguration = new AppConfiguration { WorkOffline = true };
            App.Current.SendSleep();
            var main = (MainPageView)StartApp().MainPage;

            var view = OpenEvent(main, 42);
            // The default configuration turns offline mode off, so this check-in goes to the
            // server. The server refuses the token; the page shows the unauthorized message and
            // leaves participant selection off.
            App.Current.AppConfiguration = new AppConfiguration();
            CheckIn(view, "0004201001AB12");
            Assert.Equal("Acesso não autorizado.", Message(view));
            Assert.False(((CheckInViewModel)view.BindingContext).IsSelectingParticipant);
        }

        [Fact]
        public void ScanChecksInTheCodeThatTheCameraReads()
        {
            var view = OpenEvent(LogIn(), 42);
            var viewModel = (CheckInViewModel)view.BindingContext;
            // Standard input gets a single line. The scan command takes its code from that line,
            // as the check-in and participant name asserted below show.
            Console.SetIn(new StringReader("0004201005JK90\n"));
            viewModel.OnScanClick.Execute(null);
            WaitFor(() => viewModel.IsVisibleCustomMessage);
            Assert.Equal("Checkin realizado com sucesso.", Message(view));
            Assert.Equal("Luísa Costa", viewModel.CheckinParticipant.name);
        }

        [Fact]
        public void ChoosingFromTheParticipantListChecksIn()
        {
            var main = LogIn();
            var view = OpenEvent(main, 42);
            var viewModel = (CheckInViewModel)view.BindingContext;
            // The list button pushes ParticipantListView onto the events tab. Selecting
            // registration 1006 there checks it in and returns to the same check-in page.
            viewModel.OnParticipantListClick.Execute(null);
            WaitFor(() => EventsTab(main).CurrentPage is ParticipantListView);
            var list = EventsTab(main).CurrentPage.FindByName<ListView>("participantList");
            WaitFor(() => list.ItemsSource != null);
            list.SelectedItem = list.ItemsSource.Cast<EventRegistrationModel>().Single(r => r.id == 1006);
            WaitFor(() => viewModel.IsVisibleCustomMessage);
            Assert.Equal("Checkin realizado com sucesso.", Message(view));
            Assert.Same(view, EventsTab(main).CurrentPage);
            Assert.Equal("Rafael Alves", viewModel.CheckinParticipant.name);
        }

        [Fact]
        public void CheckinSyncedOnWifiFromAnotherDeviceIsAlreadyRegistered()
        {
            // Device B opens the event first. NewPersonalFolder then gives device A its own HOME
            // folder, so the two apps keep separate local data.
            var deviceB = OpenEvent(LogIn(), 42);
            var appB = App.Current;

            NewPersonalFolder();
            var deviceA = OpenEvent(LogIn(), 42);
            CheckIn(deviceA, "0004201001AB12");
            Assert.Equal("Checkin realizado com sucesso.", Message(deviceA));
            // With CONNECTIVITY cleared, device A's row is synchronized in the background, and
            // WaitFor polls until it is.
            WaitFor(() => History().Single().synchronized);

            // Making B's app current again means its check-in runs against B's data. It is refused
            // as already registered, so the check-in that A synchronized reaches B.
            App.Current = appB;
            CheckIn(deviceB, "0004201001AB12");
            Assert.Equal("Já registrado.", Message(deviceB));
        }
    }
}
