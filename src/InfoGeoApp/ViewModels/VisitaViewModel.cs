/*
 * View model for the visit page; its only setup is the title.
 */
using InfoGeoApp.Models;
using InfoGeoApp.Views;
using Xamarin.Forms;

namespace InfoGeoApp.ViewModels
{
    public class VisitaViewModel : BaseViewModel
    {
        public VisitaViewModel()
        {
            Title = "Visita";
        }
    }
}
