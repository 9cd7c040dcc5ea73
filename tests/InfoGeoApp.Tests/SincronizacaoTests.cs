using System;
using System.Linq;
using System.Net.Http;
using InfoGeoApp.Models;
using Microsoft.AspNetCore.Builder;
using SQLite;
using TelmetroWebService;
using Xunit;

namespace InfoGeoApp.Tests
{
    public class SincronizacaoTests : Telas
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; after StartAsync, servico.Urls holds the
        /// address actually bound.
        /// </summary>
        readonly WebApplication servico = Servico.Criar(new[] { "--urls", "http://127.0.0.1:0" });

        public SincronizacaoTests()
        {
            servico.StartAsync().Wait();
            // The trailing slash matters because the tests, like the app's calls checked here,
            // append "api/visitas" directly.
            App.EnderecoWebService = servico.Urls.First() + "/";
        }

        [Fact]
        public void Sincronizar_SemVisitas_ImportaOsFiscaisAtivosEAvisa()
        {
            Entrar("admin", Hoje);

            Assert.Contains("Não há visitas para sincronizar.", Executar("tab Sobre", "tap Sincronizar Visitas", "answer Ok"));
            // The import finishes off the screen thread, so the table is polled with Esperar
            // before the ids are compared.
            Esperar(() => Fiscais().Length > 0);
            Assert.Equal(new[] { 101, 102, 103 }, Fiscais());
        }

        [Fact]
        public void FiscalImportado_Entra_EAdminOuSenhaErradaNao()
        {
            Entrar("admin", Hoje);
            Executar("tab Sobre", "tap Sincronizar Visitas", "answer Ok");
            Esperar(() => Fiscais().Length > 0);
            Executar("tap logout.png", "answer Ok");

            // Once fiscais are imported, admin with today's date no longer gets in. Matrícula 102
            // with the password of 101 fails, and so does a name as matrícula. Only 101 with its
            // own password opens the tabs.
            Assert.Contains("Login falhou", Entrar("admin", Hoje));
            Assert.Contains("Login falhou", Entrar("102", "ana101"));
            Assert.Contains("Login falhou", Entrar("Ana", "ana101"));
            Assert.Contains("abas: [Visita]", Entrar("101", "ana101"));
        }

        [Fact]
        public void Sincronizar_ComVisitas_EnviaAoServicoEApagaAsLocais()
        {
            EntrarComoFiscal();
            IncluirVisita("90020007", "10");
            Executar("tap Novo");
            IncluirVisita("96015000", "20");

            // When visits exist, the app asks for confirmation and Sim sends them; with no visits,
            // only an Ok notice appears.
            Executar("tab Sobre", "tap Sincronizar Visitas", "answer Sim");
            // The success popup appears asynchronously, so the screen is polled for up to 100
            // tries 100 ms apart.
            Assert.True(Esperar(() => Executar("show").Contains("-- popup --" + Environment.NewLine + "  Visitas sincronizadas com sucesso.")));
            Assert.Equal(0, Locais());
            // The service returns every visit it has received so far; Cep arrives as a JSON
            // number, not a string.
            var recebidas = new HttpClient().GetStringAsync(App.EnderecoWebService + "api/visitas").Result;
            Assert.Contains("\"Cep\":90020007", recebidas);
            Assert.Contains("\"Cep\":96015000", recebidas);
            // After 2.5 seconds the sync indicator is back to #ffa1a1, the colour shown before any
            // visit is saved.
            Assert.Contains("cor #ffa1a1", Executar("wait 2.5", "show"));
            // The Visita tab is also reset to an empty CEP search after a successful sync.
            Assert.Contains("CepEntry (CEP):  [Buscar]", Executar("tab Visita", "show"));
        }

        [Fact]
        public void Sincronizar_SemConexaoOuComOServicoFora_AvisaEGuardaAsVisitas()
        {
            EntrarComoFiscal();
            IncluirVisita("90020007", "10");
            var endereco = App.EnderecoWebService;
            // A file URL as the service address produces the "Sem internet:" warning, and the
            // visit stays stored.
            App.EnderecoWebService = "file:///";
            Assert.Contains("Sem internet:", Executar("tab Sobre", "tap Sincronizar Visitas", "answer Ok"));

            App.EnderecoWebService = endereco;
            // With a valid address but the server stopped, the send fails, the warning is shown
            // and the one local visit is kept.
            servico.StopAsync().Wait();
            var tela = Executar("tap Sincronizar Visitas", "answer Sim", "answer Ok");

            Assert.Contains("Falha ao enviar as visitas:", tela);
            Assert.Equal(1, Locais());
        }

        static int[] Fiscais()
        {
            using (var conn = new SQLiteConnection(App.DatabaseLocation))
                return conn.Table<Fiscal>().ToList().Select(f => f.Id_fiscal).OrderBy(id => id).ToArray();
        }

        static int Locais()
        {
            using (var conn = new SQLiteConnection(App.DatabaseLocation))
                return conn.Table<Visita>().Count();
        }

        /// <summary>
        /// The server is disposed first; base.Dispose then closes the app and deletes the data
        /// folder.
        /// </summary>
        public override void Dispose()
        {
            servico.DisposeAsync().AsTask().Wait();
            base.Dispose();
        }
    }
}
