using System;
using System.IO;
using System.Linq;
using InfoGeoApp.Data;
using InfoGeoApp.Models;
using Plugin.Settings;
using SQLite;
using Xamarin.Forms.Platform.Terminal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InfoGeoApp.Tests
{
    // Starts the app as the terminal head does, on a new data folder, and drives it with the head's commands.
    public abstract class Telas : IDisposable
    {
        protected readonly string pasta = Directory.CreateTempSubdirectory("infogeo").FullName;
        protected TerminalHost host;

        protected Telas()
        {
            // These paths are static and shared by every test, which is why parallel runs are
            // disabled.
            CrossSettings.FilePath = Path.Combine(pasta, "settings.txt");
            App.DatabaseLocation = Path.Combine(pasta, "InfoGeo.db3");
            // The database is created before the App starts on it.
            BancoDeDados.Criar(App.DatabaseLocation);
            Iniciar();
        }

        protected void Iniciar()
        {
            // Restarting replaces the running app on the same folder, so data and settings
            // persist.
            host?.Dispose();
            host = new TerminalHost(() => new App());
        }

        /// <summary>
        /// Outputs are joined so a test can search any command's output at once.
        /// </summary>
        protected string Executar(params string[] comandos) => string.Concat(comandos.Select(host.Execute));

        protected string Entrar(string matricula, string senha) =>
            Executar("type usernameEntry " + matricula, "type passwordEntry " + senha, "tap Login", "show");

        // Põe um fiscal na tabela Fiscal como a importação faz, e entra com ele.
        protected string EntrarComoFiscal()
        {
            using (var conn = new SQLiteConnection(App.DatabaseLocation))
            {
                conn.CreateTable<Fiscal>();
                // InsertOrReplace keeps this valid when the fiscal is already in the table.
                conn.InsertOrReplace(new Fiscal { Id_fiscal = 1234, Usuario_fiscal = "1234", Senha_fiscal = "abc" });
            }
            return Entrar("1234", "abc");
        }

        /// <summary>
        /// Fills every field; the final Ok closes the alert that follows Incluir.
        /// </summary>
        protected string IncluirVisita(string cep, string numero) =>
            Executar("type CepEntry " + cep, "tap Buscar", "type NumeroEntry " + numero, "type ComplEntry fundos",
                "type ObsEntry portão azul", "tap Incluir", "answer Ok", "show");

        protected static string Hoje => DateTime.Now.ToShortDateString();

        // Espera o que o app faz fora da thread da tela (a importação dos fiscais).
        protected static bool Esperar(Func<bool> condicao)
        {
            // Up to 100 checks 100 ms apart, about 10 seconds; false if the condition never holds.
            for (var i = 0; i < 100; i++, System.Threading.Thread.Sleep(100))
                if (condicao())
                    return true;
            return false;
        }

        public virtual void Dispose()
        {
            host.Dispose();
            Directory.Delete(pasta, true);
        }
    }
}
