using System;
using System.IO;
using System.Linq;
using InfoGeoApp.Models;
using Plugin.Media;
using SQLite;
using Xunit;

namespace InfoGeoApp.Tests
{
    public class VisitaTests : Telas
    {
        public VisitaTests() => EntrarComoFiscal();

        [Fact]
        public void BuscaPorCep_CortaONonoDigitoEMostraOEndereco()
        {
            // A nine-digit input is cut to its first eight digits, so 900200071 is searched as
            // 90020007.
            var tela = Executar("type CepEntry 900200071", "tap Buscar", "show");

            Assert.Contains("CepEntry (CEP): 90020007 [Buscar]", tela);
            Assert.Contains("Rua dos Andradas", tela);
            Assert.Contains("Centro Histórico , Porto Alegre - RS", tela);
            Assert.Contains("[Incluir]", tela);
        }

        /// <summary>
        /// Seven digits fail the length check. 80020007 and 99999999 both have eight digits but get
        /// different warnings. In none of these cases does the Incluir button appear.
        /// </summary>
        [Theory]
        [InlineData("9002000", "O campo CEP deve conter 8 dígitos.")]
        [InlineData("80020007", "CEP Inválido.")]
        [InlineData("99999999", "CEP incorreto.")]
        public void BuscaPorCep_Invalido_Avisa(string cep, string aviso)
        {
            var tela = Executar("type CepEntry " + cep, "tap Buscar", "answer Ok", "show");

            Assert.Contains(aviso, tela);
            Assert.DoesNotContain("[Incluir]", tela);
        }

        [Fact]
        public void BuscaPorMunicipioERua_IgnoraAcentosEAbreOEndereco()
        {
            // Typing the first three letters must not produce an error; the suggestions are read
            // only after the "wait 4" command.
            Assert.DoesNotContain("erro:", Executar("type MuncipioSearchBar por"));
            Executar("wait 4");
            // "port" must list Porto Alegre as the first suggestion, which the next step picks.
            Assert.Contains("SuggestionList 1. Porto Alegre", Executar("type MuncipioSearchBar port", "show"));

            Executar("pick SuggestionList 1");
            // A two-letter street search is refused with a minimum of three characters.
            Assert.Contains("no mínimo 3 caracteres", Executar("type PesquisaRuaEntry jo", "tap PesquisaRuaBtn", "answer Ok"));
            // "JOAO" in capitals and without the accent still finds João Pessoa and João Alfredo,
            // so case and accents are ignored.
            var lista = Executar("type PesquisaRuaEntry JOAO", "tap PesquisaRuaBtn", "show");
            Assert.Contains("PesquisaDaRuaList 1. CEP: 90040000 | Log.: João Pessoa | Bairro: Farroupilha | Mun.: Porto Alegre", lista);
            Assert.Contains("PesquisaDaRuaList 2. CEP: 90050230 | Log.: João Alfredo", lista);

            Assert.Contains("Rua João Alfredo", Executar("pick PesquisaDaRuaList 2", "show"));
        }

        [Fact]
        public void Incluir_SalvaAVisitaDoFiscalEAcendeASincronizacao()
        {
            // Before any visit is saved, the Sobre tab shows #ffa1a1; after the save it shows
            // #32CD32.
            Assert.Contains("cor #ffa1a1", Executar("tab Sobre", "show"));
            Executar("tab Visita");

            var tela = IncluirVisita("90020007", "120");

            Assert.Contains("Formulário salvo com sucesso.", tela);
            Assert.Contains("[Novo]", tela);
            using (var conn = new SQLiteConnection(App.DatabaseLocation))
            {
                var visita = conn.Table<Visita>().Single();
                // Fiscal 1234 is the fiscal that EntrarComoFiscal logged in; the municipality code
                // is stored along with the typed fields.
                Assert.Equal((90020007, 4314902, 120, "fundos", "portão azul", 1234), (visita.Cep, visita.CodMunicipio, visita.Numero, visita.Complemento, visita.Observacao, visita.Fiscal));
                Assert.Equal((-30.0277m, -51.2287m), (visita.Latitude, visita.Longitude));
                Assert.Equal(DateTime.Today, visita.DataHora.Date);
            }
            Assert.Contains("cor #32CD32", Executar("tab Sobre", "show"));
        }

        [Fact]
        public void Incluir_SemPosicaoConhecida_SalvaAVisita()
        {
            Environment.SetEnvironmentVariable("INFOGEO_GPS", "nenhuma");
            try
            {
                Assert.Contains("Formulário salvo com sucesso.", IncluirVisita("90020007", "120"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("INFOGEO_GPS", null);
            }
        }

        [Fact]
        public void FotoENovo_GuardamAFotoNaPastaDaVisitaEVoltamABusca()
        {
            // In the empty database the saved visit gets Id 1, so its photos go to folder "1"; the
            // folder is emptied first.
            var pasta = Path.Combine(CrossMedia.Pictures, "1");
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
            IncluirVisita("90020007", "120");

            // One tap shows the photo in the rendering and leaves exactly one .jpg file in the
            // visit's folder.
            Assert.Contains("<imagem 160 bytes>", Executar("tap Foto", "show"));
            Assert.Single(Directory.GetFiles(pasta, "*.jpg"));

            // Novo returns to an empty CEP search, and the Foto button is no longer shown.
            var tela = Executar("tap Novo", "show");
            Assert.Contains("CepEntry (CEP):  [Buscar]", tela);
            Assert.DoesNotContain("[Foto]", tela);
        }
    }
}
