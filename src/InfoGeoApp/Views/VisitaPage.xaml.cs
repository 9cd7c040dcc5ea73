/*
 * Drives the visit-registration screen. The user picks a municipality from a locally cached list,
 * then searches a street in it or types a CEP, and the matching Correio row from the local SQLite
 * database fills the address fields. Saving builds a Visita from those fields, the last known
 * device location and the logged-in matricula, and inserts it into the same database. A photo can
 * then be taken and stored in a folder named after the highest Visita Id. State passes through
 * fields: codCidade, set by MunicipioSelected, limits the street search, and visitaCEP, set by the
 * CEP lookup, is the value that gets saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using InfoGeoApp.Models;
using InfoGeoApp.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InfoGeoApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitaPage : ContentPage
    {
        /// <summary>
        /// Static reference used after each save to call TesteBtn. This class never assigns it, so
        /// it must be set before IncluirVisita_ClickedAsync reaches its end.
        /// </summary>
        public static AboutPage aboutPage;
        /// <summary>
        /// Last CEP parsed by the CEP lookup. The saved Visita takes this value, not the current
        /// text of CepEntry, so editing the entry after a lookup does not change what is stored.
        /// </summary>
        public int visitaCEP;
        /// <summary>
        /// Municipality names cached by LoadMunicipioFromSqlite. The search bar filters this list
        /// in memory, and until the delayed load runs it is empty, so no suggestions appear.
        /// </summary>
        private List<string> municipios = new List<string>();
        /// <summary>
        /// Code of the chosen municipality. Street searches compare Correio.LOGKEYDNE with it, and
        /// it stays 0 until a municipality is selected.
        /// </summary>
        public int codCidade;

        public VisitaPage()
        {
            InitializeComponent();
            // Stores this instance in a static field of AboutPage so that page can reach it.
            AboutPage.visitaPage = this;
            BlockAdminUser();
            // Not awaited: the constructor returns at once and the municipality list loads about
            // three seconds later.
            TaskDelayLMF();
        }
        async Task TaskDelayLMF()
        {
            await Task.Delay(3000);
            LoadMunicipioFromSqlite();
            SuggestionList.IsVisible = false;
            // Shows the street-search panel for 20 ms and hides it again, so both the suggestion
            // list and the street panel end up hidden.
            PesquisaRuaStacklt.IsVisible = true;
            await Task.Delay(20);
            PesquisaRuaStacklt.IsVisible = false;
        }
        protected void BlockAdminUser()
        {
            // The "admin" login can neither search nor include visits. Its three buttons are
            // disabled once, at construction.
            if (Settings.LastUsedMatricula == "admin")
            {
                PesquisaImgBtn.IsEnabled = false;
                PesquisaRuaBtn.IsEnabled = false;
                IncluirBtn.IsEnabled = false;
            }
        }
        public void PesquisaCepButton_Clicked(object sender, EventArgs e)
        {
            using (var conn = new SQLiteConnection(App.DatabaseLocation))
            {
                try
                {
                    // Convert.ToInt32 gives 0 for null text and throws FormatException for empty
                    // or non-numeric text, which the catch reports as "CEP incorreto.". Leading
                    // zeros are lost: "01234567" becomes 1234567, which then fails the length
                    // check.
                    visitaCEP = Convert.ToInt32(CepEntry.Text);

                    if (string.IsNullOrEmpty(visitaCEP.ToString()))
                    {
                        DisplayAlert("Ops.", "Campo está vazio.", "Ok");
                    }
                    else
                    {
                        if (visitaCEP.ToString().Length < 8)
                        {
                            DisplayAlert("Ops.", "O campo CEP deve conter 8 dígitos.", "Ok");
                        }
                        else
                        {
                            // Only CEPs from 90000000 to 99999999 are looked up. For example,
                            // 90010000 passes, while 80010000 gets "CEP Inválido.".
                            if (visitaCEP >= 90000000 && visitaCEP <= 99999999)
                            {
                                // First() throws when no Correio row has this CEP, so an unknown
                                // CEP also ends in the catch alert.
                                var query = conn.Table<Correio>().Where(x => x.LOGCEP == visitaCEP).First();
                                if (query.ToString().Count() > 0)
                                {
                                    LogradouroEntry.Text = query.TPONME;
                                    CidadeEntry.Text = query.LocNmeOfi;
                                    EnderecoEntry.Text = query.LOGNMEOFI;
                                    BairroEntry.Text = query.BAINMEOFI;
                                    UFEntry.Text = query.UFSLG;
                                    // Filled from LOGKEYDNE, the same column the street search
                                    // compares with codCidade. The save handler later parses this
                                    // text into CodMunicipio.
                                    CodMunicipioEntry.Text = query.LOGKEYDNE.ToString();
                                    ShowEntrys();
                                    NumeroEntry.Focus();
                                }
                            }
                            else
                            {
                                DisplayAlert("Ops.", "CEP Inválido.", "Ok");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    DisplayAlert("Ops.", "CEP incorreto.", "Ok");
                }
            }
        }
        /// <summary>
        /// Decomposes the text to FormD, drops the non-spacing marks, then recomposes it, so "São
        /// João" becomes "Sao Joao". It is applied to both the search term and each street name, so
        /// accented and plain spellings match.
        /// </summary>
        static string RemoveDiacritics(string text)
        {
            var normalized = text.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();

            foreach (var c in normalized)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        private void PesquisaRuaEncontraCEP_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            try
            {
                using (var conn = new SQLiteConnection(App.DatabaseLocation))
                {
                    string ruaPesquisada = PesquisaRuaEntry.Text;

                    // A null or empty term, or one shorter than 3 characters, gets an alert
                    // instead of a search.
                    if (!string.IsNullOrEmpty(ruaPesquisada) && ruaPesquisada.Length >= 3)
                    {
                        // Remove acentuação e deixa só com letras minusculas.
                        ruaPesquisada = RemoveDiacritics(ruaPesquisada.TrimEnd().ToLower());

                        // Hides the address form while the results are listed.
                        HideEntrys();
                        
                        // Loads every Correio row of the selected municipality and filters them in
                        // C#, because the accent-free, lower-case comparison is not done in SQL.
                        // It is a substring match, so "joao" finds "Rua São João Batista".
                        var query = conn.Table<Correio>().Where(x => x.LOGKEYDNE == codCidade);
                        var listRuas = new List<object>();
                        //Loop para fazer filtro
                        foreach (var item in query)
                        {
                            if (RemoveDiacritics(item.LOGNMEOFI.ToLower()).Contains(ruaPesquisada))
                                listRuas.Add(item);
                        }

                        // The items are Correio objects, and OnSelectedItem relies on that when it
                        // casts them.
                        PesquisaDaRuaList.ItemsSource = listRuas;
                        PesquisaDaRuaList.IsVisible = true;
                    }
                    else
                    {
                        DisplayAlert("Pesquisa", "O endereço digitado na busca deve conter no mínimo 3 caracteres.", "Ok");
                    }
                }
            }
            catch (Exception) { }
            (sender as Button).IsEnabled = true;
        }

        private async void IncluirVisita_ClickedAsync(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            // Blank number and complement become "0" so that Convert.ToInt32 on the number
            // succeeds further down.
            FillEntrys();
            // The coordinates stay "0" when there is no last-known location or when a lookup error
            // is caught; the visit is still saved.
            string Latitude = "0";
            string Longitude = "0";

            try
            {
                // Reads the cached last fix instead of requesting a new one, so the result can be
                // null.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    // ToString here and Decimal.Parse below both use the current culture, so the
                    // decimal separator matches on both sides.
                    Latitude = location.Latitude.ToString();
                    Longitude = location.Longitude.ToString();
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                await DisplayAlert("Erro", fnsEx.ToString(), "Ok");
            }
            catch (FeatureNotEnabledException fneEx)
            {
                await DisplayAlert("Erro", fneEx.ToString(), "Ok");
            }
            catch (PermissionException)
            {
                await DisplayAlert("Erro", "Para continuar é necessário permitir acesso à geolocalização.\nReinicie o aplicativo.", "Ok");
                // A denied permission ends the process after the alert, so nothing is saved.
                System.Environment.Exit(0);
            }
            catch (Exception)
            {
                await DisplayAlert("Ops...", "Erro, favor contactar o suporte da aplicação.", "Ok");
            }
            
            DateTime today = DateTime.Now;
            string usuario = Settings.LastUsedMatricula;
            #region Salvar no banco local

            try
            {
                // A FormatException from the conversions lands in the last catch and shows "Erro
                // de execução". This happens, for example, with a non-numeric matricula or empty
                // municipality code text.
                var input = new Visita()
                {
                    DataHora = today,
                    Cep = visitaCEP,
                    Logradouro = LogradouroEntry.Text,
                    Cidade = CidadeEntry.Text,
                    Endereco = EnderecoEntry.Text,
                    Bairro = BairroEntry.Text,

                    CodMunicipio = Convert.ToInt32(CodMunicipioEntry.Text),

                    UF = UFEntry.Text,
                    Numero = Convert.ToInt32(NumeroEntry.Text),
                    Complemento = ComplEntry.Text,
                    Observacao = ObsEntry.Text,
                    Latitude = Decimal.Parse(Latitude),
                    Longitude = Decimal.Parse(Longitude),
                    Fiscal = Convert.ToInt32(usuario)
                };

                using (var conn = new SQLiteConnection(App.DatabaseLocation))
                {
                    // Insert returns the number of rows added; zero is reported as a failure.
                    if (conn.Insert(input) > 0)
                        await DisplayAlert("Sucesso.", "Formulário salvo com sucesso.", "Ok");
                    else
                        await DisplayAlert("Falhou.", "Erro ao salvar formulário.", "Ok");
                }
            }
            catch (FeatureNotSupportedException)
            {
                await DisplayAlert("Falhou.", "Funcionalidade não suportada", "Ok");
            }
            catch (FeatureNotEnabledException)
            {
                await DisplayAlert("Falhou.", "Funcionalidade desabilitada.", "Ok");
            }
            catch (PermissionException)
            {
                await DisplayAlert("Falhou.", "Falha de permissão.", "Ok");
            }
            catch (Exception)
            {
                await DisplayAlert("Falhou.", "Erro de execução. Contate o suporte.", "Ok");
            }

            #endregion

            // Runs whether or not the save succeeded: the form is hidden and the action buttons
            // are shown.
            ShowButtons();
            aboutPage.TesteBtn();
            (sender as Button).IsEnabled = true;
        }
        public void AddNewVisita_ClickedAsync(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            // Clears the fields the user types. Address fields filled by a lookup keep their text
            // but are hidden with the form.
            CepEntry.Text = string.Empty;
            PesquisaRuaEntry.Text = string.Empty;
            NumeroEntry.Text = string.Empty;
            ComplEntry.Text = string.Empty;
            ObsEntry.Text = string.Empty;
    
            SearchGrid.IsVisible = true;
            GridContent.IsVisible = false;
            subGrid.IsVisible = false;
            GridBtns.IsVisible = false;
            StackFoto.IsVisible = false;

            (sender as Button).IsEnabled = true;
        }

        private async void BtnTakePicture_ClickedAsync(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            using (var conn = new SQLiteConnection(App.DatabaseLocation))
            {
                // Initialize must finish before the capability flags are read.
                await CrossMedia.Current.Initialize();

                // Stops only when the device can neither take nor pick photos.
                if (!CrossMedia.Current.IsTakePhotoSupported && !CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Erro", "Captura de foto não suportada", "Ok");
                    (sender as Button).IsEnabled = true;
                    return;
                }

                // The photo directory is named after the highest Visita Id, which is the visit
                // just inserted when this runs right after a save.
                var idUltimaVisita = conn.ExecuteScalar<int>("SELECT max(Id) FROM Visita");

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = idUltimaVisita.ToString(),
                    Name = "foto.jpg",
                    AllowCropping = true,
                    CompressionQuality = 50,
                    PhotoSize = PhotoSize.Medium,

                });

                // A null file means no photo came back. The button is re-enabled and nothing is
                // shown.
                if (file == null)
                {
                    (sender as Button).IsEnabled = true;
                    return;
                }

                // The stream factory reopens the file each time the image source asks for data.
                FotoVisita.Source = ImageSource.FromStream(() =>
                {
                    return file.GetStream();
                });
                StackFoto.IsVisible = true;
            }
            (sender as Button).IsEnabled = true;
        }
        public void OnSelectedItem(object sender, SelectedItemChangedEventArgs e)
        {
            var visitaCepClicada = ((Correio)e.SelectedItem).LOGCEP;
            CepEntry.Text = visitaCepClicada.ToString();

            PesquisaDaRuaList.IsVisible = false;
            // Runs the CEP lookup with the chosen CEP so the form is filled exactly as if it had
            // been typed. The lookup ignores the sender and event arguments passed here.
            PesquisaCepButton_Clicked(sender, e);
        }
        public void ShowButtons()
        {
            GridBtns.IsVisible = true;
            GridContent.IsVisible = false;
            subGrid.IsVisible = false;
            ObsField.IsVisible = false;
            SearchGrid.IsVisible = false;
        }
        private void FillEntrys()
        {
            if (NumeroEntry.Text == null || NumeroEntry.Text == "")
                NumeroEntry.Text = "0";
            if (ComplEntry.Text == null || ComplEntry.Text == "")
                ComplEntry.Text = "0";
            // Observation defaults to a single space rather than "0".
            if (ObsEntry.Text == null || ObsEntry.Text == "")
                ObsEntry.Text = " ";
        }
        public void ShowEntrys()
        {
            GridBtns.IsVisible = false;
            GridContent.IsVisible = true;
            subGrid.IsVisible = true;
            ObsField.IsVisible = true;
        }
        public void HideEntrys()
        {
            GridBtns.IsVisible = false;
            GridContent.IsVisible = false;
            subGrid.IsVisible = false;
            ObsField.IsVisible = false;
        }
        private void Cep_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Cuts the input to 8 characters. Setting Text raises this handler again with the
            // shorter value, which then passes unchanged.
            if (e.NewTextValue.Length > 8)
            {
                CepEntry.Text = CepEntry.Text.Remove(8);
            }
            // Clearing the CEP hides the address form.
            if (e.NewTextValue == string.Empty)
            {
                HideEntrys();
                ObsField.IsVisible = false;
            }
        }
        private void NumeroEndereco_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Same truncation as the CEP, at 10 characters.
            if (e.NewTextValue.Length > 10)
            {
                NumeroEntry.Text = NumeroEntry.Text.Remove(10);
            }
        }
        private void Compl_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Same truncation as the CEP, at 25 characters.
            if (e.NewTextValue.Length > 25)
            {
                ComplEntry.Text = ComplEntry.Text.Remove(25);
            }
        }

        private void PesquisaRuaEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the street term hides the result list.
            if (e.NewTextValue == string.Empty)
                PesquisaDaRuaList.IsVisible = false;
        }

        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Aviso:", "Deseja fazer logout do App?", "Ok", "Cancelar"))
            {
                // Marks the user as logged out, then makes a fresh navigation page holding
                // LoginPage the main page.
                App.IsUserLoggedIn = false;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                // Acts on this page's Navigation: it inserts another LoginPage beneath this page
                // and pops back to it.
                Navigation.InsertPageBefore(new LoginPage(), this);
                await Navigation.PopAsync(true);
            }
        }
        public List<string> LoadMunicipioFromSqlite()
        {
            // Replaces the cache instead of appending to it, so repeated loads do not duplicate
            // names.
            municipios = new List<string>();

            using (var db = new SQLiteConnection(App.DatabaseLocation))
            {
                var query = db.Table<Municipio>().ToList();
                foreach (var item in query)
                {
                    municipios.Add(item.Cidade);
                }
            }

            return municipios;
        }
        private void MuncipioSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The lowered keyword is matched case-insensitively as a substring, so "port" matches
            // "Porto Alegre".
            var keyword = MuncipioSearchBar.Text.ToLower();

            if (e.NewTextValue == string.Empty)
            {
                // Empty text hides both the suggestions and the street panel.
                SuggestionList.IsVisible = false;
                PesquisaRuaStacklt.IsVisible = false;
            }
            // With fewer than 3 characters the previous suggestions are left as they were.
            if (keyword.Length >= 3)
            {
                SuggestionList.IsVisible = true;
                using (var db = new SQLiteConnection(App.DatabaseLocation))
                {
                    // The Where stays lazy over the cached list and is only evaluated when the
                    // list view enumerates it.
                    var suggestions = municipios.Where(c => c.ToLower().Contains(keyword));
                    SuggestionList.ItemsSource = suggestions;
                }
            }
        }
        public void MunicipioSelected(object sender, SelectedItemChangedEventArgs e)
        {
            codCidade = 0;
            string municipioName = e.SelectedItem.ToString();
            // Clearing first raises TextChanged with an empty value, which hides the street panel.
            // Setting the name shows suggestions again, because it has at least 3 characters, so
            // the steps after the query hide them and reopen the street panel.
            MuncipioSearchBar.Text = "";
            MuncipioSearchBar.Text = municipioName;

            using (var conn = new SQLiteConnection(App.DatabaseLocation))
            {
                // Parameterised lookup by exact name that takes the first column of the first
                // matching row.
                codCidade = conn.ExecuteScalar<int>("SELECT CodCidade FROM Municipio WHERE Cidade = ?", municipioName);
            }
            SuggestionList.IsVisible = false;
            PesquisaRuaStacklt.IsVisible = true;
            // Focus returns to the search bar with the street panel now open.
            MuncipioSearchBar.Focus();
        }
    }
}
