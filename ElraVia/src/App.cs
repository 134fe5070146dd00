using Xamarin.Forms;

namespace ElraVia
{
	/// <summary>
	/// The application the platform head starts: settings and stored data are loaded, then the
	/// main page opens inside a NavigationPage (it pushes the login page itself).
	/// </summary>
	public class App : Application
	{
		public App()
		{
			Config.Initialize();
			DataAccess.Initialize();

			MainPage = new NavigationPage(new MainPage());
		}
	}
}
