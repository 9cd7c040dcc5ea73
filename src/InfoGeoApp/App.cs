using InfoGeoApp.Views;
using Xamarin.Forms;

namespace InfoGeoApp
{
    public class App : Application
    {
        public static string DatabaseLocation = string.Empty;
        public static bool IsUserLoggedIn;

        public App()
        {
            MainPage = new NavigationPage(new LoginPage());
        }
    }
}
