using System;
using System.IO;
using System.Linq;
using Plugin.Settings;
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
            CrossSettings.FilePath = Path.Combine(pasta, "settings.txt");
            App.DatabaseLocation = Path.Combine(pasta, "InfoGeo.db3");
            Iniciar();
        }

        protected void Iniciar()
        {
            host?.Dispose();
            host = new TerminalHost(() => new App());
        }

        protected string Executar(params string[] comandos) => string.Concat(comandos.Select(host.Execute));

        protected string Entrar(string matricula, string senha) =>
            Executar("type usernameEntry " + matricula, "type passwordEntry " + senha, "tap Login", "show");

        protected static string Hoje => DateTime.Now.ToShortDateString();

        public void Dispose()
        {
            host.Dispose();
            Directory.Delete(pasta, true);
        }
    }
}
