/*
 * Holds the visit a detail page shows; the constructor allows null, leaving Visita empty.
 */
using InfoGeoApp.Models;

namespace InfoGeoApp.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Visita Visita { get; set; }

        public ItemDetailViewModel(Visita visita= null)
        {
            Title = "Voltar";
            Visita = visita;
        }
    }
}
