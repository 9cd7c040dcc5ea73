/*
 * Code-behind for a page that uploads locally stored visits to a web service and offers logout.
 * The sync handler first pings the service host, shows a progress popup while a background
 * fiscal-data import is started, then checks the local SQLite database for visits. After the user
 * confirms, it runs the upload, inspects the returned status text and refreshes the linked
 * VisitaPage. TesteBtn recolours the sync button from the visit count and is called after each
 * sync attempt, so the button shows whether anything is pending.
 */
using InfoGeoApp.Models;
using InfoGeoApp.Services;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InfoGeoApp.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        /// <summary>
        /// Static link to the visits page, called after an upload; it is null until assigned
        /// elsewhere.
        /// </summary>
        public static VisitaPage visitaPage;
        public AboutPage()
        {
            InitializeComponent();

            // Registers this instance in VisitaPage's static field so that page can reach this
            // one.
            VisitaPage.aboutPage = this;

            TesteBtn();
        }

        /// <summary>
        /// Disables the button for the whole run; each exit path re-enables it except the
        /// successful-upload return.
        /// </summary>
        async void Sync_Visitas(object sender, EventArgs e)
        {
            SyncBtn.IsEnabled = false;

            if (IsInternetAvailable())
            {
                await CallPopup();
                // The import task is started and not awaited, so the popup closes at once while
                // the import may still be running.
                _ = Task.Factory.StartNew(() => DependencyService.Get<IDownloadFiscalWS>().ImportaFiscaisAtivosRS());
                await ExitPopup();
            }
            else
            {
                await DisplayAlert("Sem internet:", "\nVerifique sua conexão e tente novamente.", "Ok");
                SyncBtn.IsEnabled = true;
                return;
            }

            if (!ExistVisita())
            {
                await DisplayAlert("Aviso:", "\nNão há visitas para sincronizar.", "Ok");
                SyncBtn.IsEnabled = true;
                return;
            }

            if (await DisplayAlert("Atenção:", "\nDeseja enviar todas visitas?", "Sim", "Não"))
            {
                await CallPopup();
                // StartNew with an async lambda yields a task of a task; awaiting it returns the
                // inner Task<String>, which WaitAll then blocks on until the upload finishes.
                Task<String> syncStatus = await Task.Factory.StartNew(async () => DependencyService.Get<IUploadVisitaWS>().UploadVisitaWebService());
                Task.WaitAll(new Task[] { syncStatus });

                String status = syncStatus.Result;

                // Success is detected only by an exact match with the service's confirmation text;
                // any other string is shown to the user as a warning.
                if (status == "Visitas enviadas.")
                {
                    await ExitPopup();
                    await CallPopupDone();
                    TesteBtn();
                    visitaPage.AddNewVisita_ClickedAsync(sender, e);
                    return;
                }
                else if (status != "Visitas enviadas.")
                {
                    await ExitPopup();
                    await DisplayAlert("Aviso:", "\n" + status, "Ok");
                    visitaPage.AddNewVisita_ClickedAsync(sender, e);
                }
            }

            TesteBtn();
            SyncBtn.IsEnabled = true;
        }

        /// <summary>
        /// Pings the host part of App.EnderecoWebService with a 32-byte buffer and a 1000 ms
        /// timeout; any exception counts as offline.
        /// </summary>
        public bool IsInternetAvailable()
        {
            try
            {
                Ping myPing = new Ping();
                String host = new Uri(App.EnderecoWebService).Host;
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                return reply.Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any database error, such as a missing table, is reported as no visits.
        /// </summary>
        public bool ExistVisita()
        {
            using (SQLiteConnection connection = new SQLiteConnection(App.DatabaseLocation))
            {

                try
                {
                    if (connection.Table<Visita>().Count() == 0)
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Pale red means no visits to send; green means at least one is stored.
        /// </summary>
        public void TesteBtn()
        {
            if (!ExistVisita())
            {
                SyncBtn.BackgroundColor = Color.FromHex("#ffa1a1");
            }
            else
            {
                SyncBtn.BackgroundColor = Color.FromHex("#32CD32");
            }
        }

        /// <summary>
        /// Errors from popping are swallowed, so calling this with no popup open does not fail the
        /// caller.
        /// </summary>
        public async Task ExitPopup()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception)
            { }

        }

        public async Task CallPopup()
        {
            await PopupNavigation.Instance.PushAsync(new PopupView(), true);
        }

        /// <summary>
        /// Shows the completion popup for 2000 ms, then closes it.
        /// </summary>
        public async Task CallPopupDone()
        {
            await PopupNavigation.Instance.PushAsync(new PopupDonePage(), true);
            await Task.Delay(2000);
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Aviso:", "Deseja fazer logout do App?", "Ok", "Cancelar"))
            {
                App.IsUserLoggedIn = false;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                Navigation.InsertPageBefore(new LoginPage(), this);
                await Navigation.PopAsync();
            }
        }
    }
}
