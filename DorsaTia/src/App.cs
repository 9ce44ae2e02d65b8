/*
 * Boots the Xamarin.Forms application. It publishes itself through the static Current, prepares
 * the local data context, and picks the first page from the login state kept in the persisted
 * Properties dictionary. LoginView receives this instance as its ILoginManager and calls back
 * ShowMainPage or Logout. AppConfiguration and RequireCheckinConfirmation read and write that same
 * dictionary, seeding defaults on first read.
 */
using DorsaTia.Interfaces;
using DorsaTia.Model;
using DorsaTia.Util;
using DorsaTia.View;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace DorsaTia
{
	public class App : Application, ILoginManager
	{
		private static ILoginManager loginManager;
		public static App Current;
		public Service.DataAccess.VelremexContext DataContext { set; get; }
		public string AppVersion { private set; get; }
		internal string AuthorizationToken {
			set;
			get;
		} 
		public string LoggedUserToken { get; set; }
		public int LoggedUserAccount { get; set; }

		public App()
		{
			AppVersion = Version.Plugin.CrossVersion.Current.Version;
			// Assigned before anything else here reads App.Current, since the lines below reach
			// Properties through it.
			Current = this;
			DataContext = new Service.DataAccess.VelremexContext();
			// The tables exist before any page reads them; Task.Run keeps the wait off the UI thread's context.
			Task.Run(() => DataContext.CreateContextTables()).Wait();

			// A missing key counts as logged out; a stored value that is not a bool makes the cast
			// throw.
			var isLoggedIn = App.Current.Properties.ContainsKey("IsLoggedIn") ? (bool)Current.Properties["IsLoggedIn"] : false;
			if (isLoggedIn)
			{
				AuthorizationToken = App.Current.Properties.ContainsKey("UserToken") ? App.Current.Properties["UserToken"].ToString() : string.Empty;
				LoggedUserToken = Current.Properties.ContainsKey("Token") ? Current.Properties["Token"].ToString() : string.Empty;
				// Account falls back to 0 when absent, and both tokens fall back to an empty
				// string.
				LoggedUserAccount = Current.Properties.ContainsKey("Account") ? (int)Current.Properties["Account"] : 0;
				
				this.MainPage = new MainPageView();
			}
			else
			{ 
				this.MainPage = new NavigationPage(new LoginView(this));
			}
		}

		/// <summary>
		/// Each get deserializes a new AppConfiguration, so changes to the returned object persist
		/// only when it is assigned back through the setter.
		/// </summary>
		public AppConfiguration AppConfiguration
		{
			get 
			{
				if (!App.Current.Properties.ContainsKey("AppConfiguration"))
				{
					Current.Properties.Add("AppConfiguration", SerializeUtil.SerializeToJson(new AppConfiguration()));
				}

				return SerializeUtil.DeserializeFromJson<AppConfiguration>(Current.Properties["AppConfiguration"].ToString());
			}
			set
			{
				if (!App.Current.Properties.ContainsKey("AppConfiguration"))
				{
					Current.Properties.Add("AppConfiguration", SerializeUtil.SerializeToJson(value));
				}
				else
				{
					Current.Properties["AppConfiguration"] = SerializeUtil.SerializeToJson(value);
				}

				Current.SavePropertiesAsync();
			}
		}
		public bool RequireCheckinConfirmation
		{
			get 
			{
				if (!App.Current.Properties.ContainsKey("RequireCheckinConfirmation"))
				{
					// The first read seeds true, so confirmation is required until it is turned
					// off.
					Current.Properties.Add("RequireCheckinConfirmation", true);
				}

				return (bool)Current.Properties["RequireCheckinConfirmation"];
			}
			set
			{
				if (!App.Current.Properties.ContainsKey("RequireCheckinConfirmation"))
				{
					Current.Properties.Add("RequireCheckinConfirmation", value);
				}
				else
				{
					Current.Properties["RequireCheckinConfirmation"] = value;
				}

				Current.SavePropertiesAsync();
			}
		}

		protected override void OnStart()
		{ 
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}

		/// <summary>
		/// Expects "Token" and "Account" to be in Properties already; the indexer throws if either
		/// is missing.
		/// </summary>
		public void ShowMainPage()
		{
			LoggedUserToken = Current.Properties["Token"].ToString();
			LoggedUserAccount = (int)Current.Properties["Account"];
			
			this.MainPage = new MainPageView();
		}

		public void Logout() 
		{
			App.Current.Properties["IsLoggedIn"] = false;
			App.Current.Properties["UserToken"] = null;

			MainPage = new NavigationPage(new LoginView(this));

		}
	}
}
