/*
 * Shows one Visita record and lets the user edit its number, complement and observation, browse
 * and add photos, or log out. The constructor fills the fields from the record. The Id it writes
 * into IdDetail is read back later as the folder name for the visit's photos and as the key for
 * the SQLite update. ListPicturesOnLoad rebuilds the photo list on load and again after each photo
 * taken with the camera. UpdateBtn_Clicked reloads the row, overwrites the editable columns and
 * saves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using InfoGeoApp.Models;
using InfoGeoApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SQLite;
using System.IO;

namespace InfoGeoApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class ItemDetailPage : ContentPage
    {
        ItemDetailViewModel viewModel;

        public ItemDetailPage(Visita visita)
        {
            InitializeComponent();

            BindingContext = this.viewModel = new ItemDetailViewModel(visita);
            // IdDetail must be filled before ListPicturesOnLoad runs below, since that method
            // builds its folder path from this text.
            IdDetail.Text = visita.Id.ToString();
            CepDetail.Text = visita.Cep.ToString();
            LogDetail.Text = visita.Logradouro;
            EndDetail.Text = visita.Endereco;
            NumDetail.Text = visita.Numero.ToString();
            CompDetail.Text = visita.Complemento.ToString();
            UfDetail.Text = "- "+visita.UF;            
            BaiDetail.Text = visita.Bairro;
            CidDetail.Text = visita.Cidade;
            ObsDetail.Text = visita.Observacao;

            ListPicturesOnLoad();
        }

        private void ListPicturesOnLoad()
        {
            try
            {
                // Clearing first lets a reload after a new photo rebuild the list without showing
                // the older images twice.
                stPictures.Children.Clear();

                string directory = IdDetail.Text;

                // Each visit has its own folder named after its id, so id 7 gives .../Pictures/7.
                var documentsPath = string.Format("/sdcard/Android/data/com.companyname.infogeoapp/files/Pictures/{0}", directory);

                // Only .jpg files directly in the folder are listed. If the folder is missing,
                // this throws and the empty catch leaves the list blank.
                var files = System.IO.Directory.GetFiles(documentsPath, "*.jpg", SearchOption.TopDirectoryOnly);
                int indiceArquivo;

                if (files.Length == 0)
                {
                    return;
                }

                for (indiceArquivo = 0; indiceArquivo < files.Length; indiceArquivo++)
                {
                    var image = new Image { HeightRequest = 490 };
                    image.Source = ImageSource.FromFile(files[indiceArquivo]);
                    stPictures.Children.Add(image);
                }
            }
            catch (Exception)
            {
            }

        }

        void NumeroEndereco_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the number entry at 10 characters; pasting "12345678901" leaves "1234567890".
            // Setting Text fires this handler again, but the new length is 10, so it stops.
            if (e.NewTextValue.Length > 10)
            {
                NumDetail.Text = NumDetail.Text.Remove(10);
            }
        }

        void Compl_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Same cap for the complement, at 25 characters.
            if (e.NewTextValue.Length > 25)
            {
                CompDetail.Text = CompDetail.Text.Remove(25);
            }
        }

        async void UpdateBtn_Clicked(object sender, EventArgs e)
        {
            int erro = 0;

            try
            {
                if (await DisplayAlert("Atenção", "Tem certeza que deseja alterar as informações?", "Ok", "Cancelar"))
                {
                    var idVisita = Convert.ToInt32(IdDetail.Text);

                    using (var conn = new SQLiteConnection(App.DatabaseLocation))
                    {
                        // Get throws if no row has this id, which leads to the error alert below.
                        var visitaAlterada = conn.Get<Visita>(idVisita);

                        visitaAlterada.Id = idVisita;
                        visitaAlterada.Complemento = CompDetail.Text;
                        visitaAlterada.Observacao = ObsDetail.Text;

                        // An empty number is stored as 0. Non-numeric text makes Convert throw
                        // before Update runs, so the row stays unchanged and the error alert
                        // appears.
                        if (String.IsNullOrEmpty(NumDetail.Text))
                        {
                            visitaAlterada.Numero = 0;
                        }
                        else
                        {
                            visitaAlterada.Numero = Convert.ToInt32(NumDetail.Text);
                        }

                        conn.Update(visitaAlterada);

                        // The page closes only after the update succeeds.
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception)
            {
                erro = 1;
            }

            // The flag holds the failure until the try block ends, and the alert is shown then.
            if (erro == 1)
            {
                await DisplayAlert("Ops.", "Erro na alteração dos dados.\nContate o suporte.", "Ok");
            }
        }

        async void AddNewPictures(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            string diretorio = IdDetail.Text;


            // Gives up only when the device can neither take nor pick a photo.
            if (!CrossMedia.Current.IsTakePhotoSupported && !CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Erro", "Captura de foto não suportada", "Ok");
                return;
            }

            // The visit id is passed as the storage subfolder, matching the folder that
            // ListPicturesOnLoad reads.
            var file = await CrossMedia.Current.TakePhotoAsync(
                new StoreCameraMediaOptions()
                {
                    Directory = diretorio,
                    Name = "foto.jpg",
                    AllowCropping = true,
                    CompressionQuality = 50,
                    PhotoSize = PhotoSize.Medium
                });

            // The result is null when the user cancels the camera, and the list is left as it was.
            if (file == null)
                return;

            ListPicturesOnLoad();
        }

        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Aviso:", "Deseja fazer logout do App?", "Ok", "Cancelar"))
            {

                // Clears the login flag and makes a new navigation stack with the login page as
                // the app's main page.
                App.IsUserLoggedIn = false;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                Navigation.InsertPageBefore(new LoginPage(), this);
                await Navigation.PopAsync(true);
            }
        }
    }
}
