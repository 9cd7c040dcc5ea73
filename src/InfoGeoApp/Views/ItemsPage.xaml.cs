/*
 * Code-behind for the visit list: runs the view model's LoadItemsCommand each time the page
 * appears, opens ItemDetailPage for a selected Visita, and on confirmed logout clears the login
 * flag and replaces the whole navigation stack with a new login page.
 */
using System;
using InfoGeoApp.Models;
using InfoGeoApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InfoGeoApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsPage : ContentPage
    {
        ItemsViewModel viewModel;

        public ItemsPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ItemsViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is Visita visita))
                return;

            await Navigation.PushAsync(new ItemDetailPage(visita));

            // Clearing the selection lets the same row open again; the null selection this raises
            // is ignored by the pattern check above.
            ItemsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.LoadItemsCommand.Execute(null);
        }

        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Aviso:", "Deseja fazer logout do App?", "Ok", "Cancelar"))
            {
                App.IsUserLoggedIn = false;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
        }
    }
}
