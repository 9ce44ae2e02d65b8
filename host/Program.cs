using System;
using System.IO;
using DorsaTia.QRCode;
using MobileFramework.DataAccess.Interfaces;
using SQLite;
using Stubs.Platform;
using Xamarin.Forms;

namespace DorsaTia.Host
{
    /// <summary>
    /// Starts the app as a phone's platform project does: sets up the platform, registers what the
    /// app asks DependencyService for, and loads App.
    /// </summary>
    public static class Program
    {
        public static void Init()
        {
            HeadlessPlatform.Init();
            DependencyService.Register<ISQLite, SQLiteDatabase>();
            DependencyService.Register<IScanner, Camera>();
        }

        public static void Main()
        {
            Init();
            var app = new App();
            app.SendStart();

            var page = app.MainPage is NavigationPage navigation ? navigation.CurrentPage : app.MainPage;
            Console.WriteLine("Página: " + page.GetType().Name + " " + page.Title);

            app.SendSleep();
        }
    }

    /// <summary>
    /// The database files live in the personal folder, as on a phone.
    /// </summary>
    public class SQLiteDatabase : ISQLite
    {
        public string PathDB
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create); }
        }

        public SQLiteAsyncConnection GetConnection(string sqliteFileName)
        {
            return new SQLiteAsyncConnection(Path.Combine(PathDB, sqliteFileName));
        }
    }
}
