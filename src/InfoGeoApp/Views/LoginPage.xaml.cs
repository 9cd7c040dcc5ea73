/*
 * Handles sign-in. The page's constructor makes sure the Fiscal table exists. A login tap shows a
 * popup, then picks how to check the credentials. If the Fiscal table is empty, it accepts a fixed
 * "admin" user. Otherwise it matches a Fiscal row by registration number. Success swaps this page
 * for MainPage, and the popup is closed at the end in every outcome.
 */
using InfoGeoApp.Models;
using InfoGeoApp.ViewModels;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InfoGeoApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            // Creating the table here lets the Count query in the login handler run on a fresh
            // database instead of failing on a missing table.
            CreateTable();
        }
        private void CreateTable()
        {
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                conn.CreateTable<Fiscal>();
            }
        }
        public async Task CallPopup()
        {
            await PopupNavigation.Instance.PushAsync(new PopupView());
        }
        /// <summary>
        /// Any exception from popping is swallowed, so a missing popup never breaks the login flow.
        /// </summary>
        public async Task ExitPopup()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            await CallPopup();

            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                try
                {
                    // An empty Fiscal table switches to the built-in admin check, so the app stays
                    // reachable before any Fiscal is stored.
                    if (conn.Table<Fiscal>().Count() == 0)
                    {
                        //USUARIO
                        User user = new User()
                        {
                            Username = usernameEntry.Text,
                            Password = passwordEntry.Text
                        };

                        if (AreCredentialsCorrectUser(user))
                        {
                            App.IsUserLoggedIn = true;
                            // Inserting MainPage below this page and then popping leaves MainPage
                            // as the root, so going back cannot return to the login screen.
                            Navigation.InsertPageBefore(new MainPage(), this);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            messageLabel.Text = "Login falhou";
                            passwordEntry.Text = string.Empty;
                        }                        
                    }
                    else
                    {
                        //FISCAL
                        Fiscal fiscal = new Fiscal()
                        {
                            Usuario_fiscal = usernameEntry.Text,
                            Senha_fiscal = passwordEntry.Text
                        };

                        if (AreCredentialsCorrectFiscal(fiscal))
                        {
                            App.IsUserLoggedIn = true;
                            Navigation.InsertPageBefore(new MainPage(), this);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            messageLabel.Text = "Login falhou";
                            passwordEntry.Text = string.Empty;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Only the user-facing message and the cleared password result from a failure.
                    exception.ToString();
                    messageLabel.Text = "Erro interno. Contate o suporte.";
                    passwordEntry.Text = string.Empty;
                }
            }

            // Runs after every outcome, including the catch, so the popup pushed at the start is
            // removed.
            await ExitPopup();
        }

        private bool AreCredentialsCorrectUser(User user)
        {
            // The expected password is today's date in the current culture's short format, so its
            // text varies with device locale.
            var date = DateTime.Now.ToShortDateString();

            return user.Username == "admin" && user.Password == date;
        }

        private bool AreCredentialsCorrectFiscal(Fiscal fiscal)
        {
            try
            {
                // The match uses the entry texts, trimmed, not the passed object. Non-numeric or
                // null input throws here and yields false. For example, " 42 " becomes 42.
                int matricula = Convert.ToInt32(usernameEntry.Text.Trim());
                var senha = passwordEntry.Text.Trim();

                using (var conn = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    // First throws when no row has this Id_fiscal, which the catch turns into
                    // false.
                    var fiscalCadastrado = conn.Table<Fiscal>().Where(x => x.Id_fiscal == matricula).First();

                    // The stored username must equal the number's string form, so 42 needs
                    // Usuario_fiscal "42", not "042".
                    if (fiscalCadastrado.Usuario_fiscal == matricula.ToString() && fiscalCadastrado.Senha_fiscal == senha)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
