/*
 * Code-behind of a popup page; its constructor only loads the compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace InfoGeoApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDonePage : PopupPage
    {
        public PopupDonePage()
        {
            InitializeComponent();
        }
    }
}
