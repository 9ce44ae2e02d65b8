/*
 * Gives every test a fresh server process on a free loopback port and points the app at it through
 * BACKEND_URL. It also supplies a new HOME folder and a captured console, so each test starts from
 * nothing saved. The process, its port and its log are static and shared, which is why the
 * assembly disables parallel test runs. Dispose kills the process and restores standard output.
 * The protected helpers build on one another: StartApp creates an App, EnterLogin and LogIn drive
 * its login page, and OpenEvent walks from the events tab to a loaded check-in page. All of them
 * rely on WaitFor to poll asynchronous work.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DorsaTia.Host;
using DorsaTia.View;
using DorsaTia.ViewModel;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorsaTia.Tests
{
    /// <summary>
    /// Each test gets a freshly started server stand-in, a new personal folder (HOME) and the head's
    /// registrations; what the dialogs stand-in shows is read from standard output.
    /// </summary>
    public abstract class Harness : IDisposable
    {
        /// <summary>
        /// At most one server runs at a time, because StartServer stops any previous process before
        /// launching a new one.
        /// </summary>
        static Process _server;
        static int _port;
        /// <summary>
        /// Locked wherever it is touched, because OutputDataReceived appends from a background
        /// thread while tests read it.
        /// </summary>
        protected static readonly StringBuilder ServerLog = new StringBuilder();
        /// <summary>
        /// Replaces standard output for the test. Tests search its text for "[error]" or
        /// "[success]" lines.
        /// </summary>
        protected readonly StringWriter Output = new StringWriter();

        static Harness()
        {
            // Kills a running server when the test process exits, even if Dispose was never
            // reached.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => StopServer();
        }

        protected Harness()
        {
            // BACKEND_URL is set only after StartServer because the port is chosen there.
            // CONNECTIVITY is cleared so a value set by the previous test does not carry over.
            StartServer();
            Environment.SetEnvironmentVariable("BACKEND_URL", "http://127.0.0.1:" + _port);
            Environment.SetEnvironmentVariable("CONNECTIVITY", null);
            NewPersonalFolder();
            Console.SetOut(Output);
            Program.Init();
        }

        public void Dispose()
        {
            StopServer();
            // Output belongs to this test instance, so the console is pointed back at the real
            // standard output with auto-flush.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }

        protected static void NewPersonalFolder()
        {
            // Each call creates a new uniquely named folder under the temp directory, prefixed
            // "dorsatia". Nothing here deletes it.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("dorsatia").FullName);
        }

        protected static void StopServer()
        {
            // Kill(true) ends the whole process tree, and WaitForExit holds the caller until the
            // process is gone. Tests also call this midway to make the server unreachable; with no
            // server it does nothing.
            _server?.Kill(true);
            _server?.WaitForExit();
            _server = null;
        }

        static void StartServer()
        {
            StopServer();
            lock (ServerLog)
            {
                ServerLog.Clear();
            }
            var output = new DirectoryInfo(AppContext.BaseDirectory);
            var root = output;
            // Walks up from the test output folder to the directory holding the solution file. If
            // none exists, root becomes null and the loop throws.
            while (!File.Exists(Path.Combine(root.FullName, "DorsaTia.sln")))
            {
                root = root.Parent;
            }
            // BaseDirectory ends in bin/<configuration>/<framework>/, so output.Parent.Name is the
            // configuration. For example, a Debug run resolves to
            // stubs/Server/bin/Debug/net10.0/Server.dll under the solution root.
            var dll = Path.Combine(root.FullName, "stubs", "Server", "bin", output.Parent.Name, "net10.0", "Server.dll");
            // Binding to port 0 lets the OS pick a free port. The listener is released so the
            // server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{_port}") { RedirectStandardOutput = true });
            // Each line the server prints is appended under the lock. The final null Data event
            // adds an empty line.
            _server.OutputDataReceived += (sender, e) => { lock (ServerLog) { ServerLog.AppendLine(e.Data); } };
            _server.BeginOutputReadLine();
            // Blocks until a TCP connection succeeds, which means the server is listening. A
            // refused connection just polls again.
            WaitFor(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", _port))
                    {
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // The condition is checked before any sleep, so one that already holds returns at
            // once. Otherwise it is polled every 50 ms, and the assertion fails the test after 30
            // seconds.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Thread.Sleep(50);
            }
        }

        protected static App StartApp()
        {
            // Every call builds a new App. StartTests shows that it reads back properties saved by
            // an earlier SendSleep.
            var app = new App();
            app.SendStart();
            return app;
        }

        /// <summary>
        /// Fills the login page that the app shows and presses Entrar.
        /// </summary>
        protected static void EnterLogin(App app, string user, string password)
        {
            // Assumes the app starts on a NavigationPage whose current page is the login page. The
            // casts throw otherwise.
            var login = (LoginView)((NavigationPage)app.MainPage).CurrentPage;
            login.FindByName<Entry>("userEntry").Text = user;
            login.FindByName<Entry>("passwordEntry").Text = password;
            login.FindByName<Button>("loginButton").SendClicked();
        }

        /// <summary>
        /// Logs in through the login page and waits for the main page.
        /// </summary>
        protected static MainPageView LogIn()
        {
            var app = StartApp();
            EnterLogin(app, "ana", "senha123");
            // Login completes asynchronously, so this waits until MainPage has been replaced by
            // MainPageView.
            WaitFor(() => app.MainPage is MainPageView);
            return (MainPageView)app.MainPage;
        }

        protected static NavigationPage EventsTab(MainPageView main)
        {
            return (NavigationPage)main.Children[0];
        }

        /// <summary>
        /// Shows the events list, chooses the event and waits for its check-in page to be loaded.
        /// </summary>
        protected static CheckInView OpenEvent(MainPageView main, int eventId)
        {
            var tab = EventsTab(main);
            // SendAppearing makes the events page load its list. ItemsSource stays null until that
            // load finishes.
            var list = (ListView)((ContentPage)tab.CurrentPage).Content;
            tab.CurrentPage.SendAppearing();
            WaitFor(() => list.ItemsSource != null);
            // Single throws if the list lacks the event. Selecting the event pushes the check-in
            // page onto the tab.
            list.SelectedItem = list.ItemsSource.Cast<Model.EventModel>().Single(e => e.id == eventId);
            WaitFor(() => tab.CurrentPage is CheckInView);
            var view = (CheckInView)tab.CurrentPage;
            var viewModel = (CheckInViewModel)view.BindingContext;
            // Both the registration list and the activity segment height must be set before tests
            // type codes, because check-ins need them loaded.
            WaitFor(() => viewModel.RegistrationList != null && viewModel.SegmentedActivityHeight != 0);
            return view;
        }
    }
}
