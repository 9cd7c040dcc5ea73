/*
 * View model for the about page; it only sets the page title.
 */
namespace InfoGeoApp.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "Sobre";
        }
    }
}
