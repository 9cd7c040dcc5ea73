using System;
using System.IO;
using InfoGeoApp.Data;
using Plugin.Settings;
using Xamarin.Forms.Platform.Terminal;

namespace InfoGeoApp.Terminal
{
    // Does what the Android head's MainActivity does: places the database and the settings in the app's
    // data folder (INFOGEO_DATA, else ./dados), creates the database where it is missing, takes
    // the web service's address from INFOGEO_WS, creates App and hands it to the platform, here the terminal.
    public static class MainActivity
    {
        public static void Main()
        {
            var pasta = Environment.GetEnvironmentVariable("INFOGEO_DATA") ?? "dados";
            Directory.CreateDirectory(pasta);
            CrossSettings.FilePath = Path.Combine(pasta, "settings.txt");
            App.DatabaseLocation = Path.Combine(pasta, "InfoGeo.db3");
            BancoDeDados.Criar(App.DatabaseLocation);
            App.EnderecoWebService = Environment.GetEnvironmentVariable("INFOGEO_WS") ?? App.EnderecoWebService;

            using (var host = new TerminalHost(() => new App(), Console.Out))
            {
                host.Execute("show");
                string linha;
                while ((linha = Console.ReadLine()) != null)
                {
                    if (linha.Trim() != "")
                    {
                        Console.WriteLine("> " + linha);
                        host.Execute(linha);
                    }
                }
            }
        }
    }
}
