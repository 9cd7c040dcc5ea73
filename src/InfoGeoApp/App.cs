/*
 * Holds the shared database path, login flag and web service address, and starts each App at a
 * LoginPage inside a NavigationPage.
 */
using InfoGeoApp.Views;
using Xamarin.Forms;

namespace InfoGeoApp
{
    public class App : Application
    {
        public static string DatabaseLocation = string.Empty;
        public static bool IsUserLoggedIn;
        public static string EnderecoWebService = "http://127.0.0.1:5080/";

        public App()
        {
            MainPage = new NavigationPage(new LoginPage());
        }
    }
}
