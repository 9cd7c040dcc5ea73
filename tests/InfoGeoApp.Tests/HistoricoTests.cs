/*
 * Tests of the history tab. Each test starts from a logged-in fiscal with one saved visit: CEP
 * 90020007, number 120, and the complement and note that IncluirVisita types. The tests drive the
 * app with terminal commands. They check both the rendered screen text and the single database row
 * that Salva reads. The last test uses MockDataStore through IDataStore directly, with no screen
 * involved.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using InfoGeoApp.Models;
using InfoGeoApp.Services;
using Plugin.Media;
using SQLite;
using Xunit;

namespace InfoGeoApp.Tests
{
    public class HistoricoTests : Telas
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and Telas gives each instance its own data
        /// folder, so every test starts with exactly this one visit.
        /// </summary>
        public HistoricoTests()
        {
            EntrarComoFiscal();
            IncluirVisita("90020007", "120");
        }

        [Fact]
        public void Historico_ListaAVisitaSalvaEAbreSeuDetalhe()
        {
            // "ItemsListView 1. " is the terminal rendering of the first list item; "pick
            // ItemsListView 1" then opens that item's detail.
            Assert.Contains("ItemsListView 1. ", Executar("tab Histórico", "show"));

            var detalhe = Executar("pick ItemsListView 1", "show");
            Assert.Contains("CEP: 90020007", detalhe);
            Assert.Contains("Rua dos Andradas", detalhe);
            Assert.Contains("NumDetail (): 120", detalhe);
            Assert.Contains("CompDetail (): fundos", detalhe);
            Assert.Contains("ObsDetail (): portão azul", detalhe);
        }

        [Fact]
        public void AlterarDados_SoSalvaDepoisDeConfirmar()
        {
            // Answering Cancelar at the confirmation must leave the database untouched, so the
            // stored number stays 120 even though 300 was typed.
            Executar("tab Histórico", "pick ItemsListView 1", "type NumDetail 300", "type ObsDetail casa verde", "tap Alterar dados", "answer Cancelar");
            Assert.Equal(120, Salva().Numero);

            // The second tap happens on the same detail screen, which still holds the typed
            // values; Ok saves them, and the list then shows number 300.
            var lista = Executar("tap Alterar dados", "answer Ok", "show");

            Assert.Contains("Rua dos Andradas nº 300", lista);
            // Salva is called twice on purpose; each call opens its own connection and reads the
            // single stored row.
            Assert.Equal((300, "casa verde"), (Salva().Numero, Salva().Observacao));
        }

        [Fact]
        public void FotoNoDetalhe_EntraNaListaDeFotos()
        {
            // Photos go to a folder named after the visit's Id under CrossMedia.Pictures, outside
            // the temporary data folder; it is emptied first so files from an earlier run cannot
            // add matches.
            var pasta = Path.Combine(CrossMedia.Pictures, Salva().Id.ToString());
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);

            Executar("tab Histórico", "pick ItemsListView 1", "tap Foto");
            var detalhe = Executar("tap Foto", "show");

            // Two taps give two files, foto.jpg and then foto_1.jpg, so the pattern with an
            // optional _1 must match exactly twice.
            Assert.Equal(2, Regex.Matches(detalhe, "<imagem " + pasta + "/foto(_1)?.jpg>").Count);
        }

        [Fact]
        public void MockDataStore_IncluiAlteraLeEExclui()
        {
            IDataStore<Visita> store = new MockDataStore();
            store.AddVisitaAsync(new Visita { Id = 1, Numero = 10 }).Wait();
            store.UpdateVisitaAsync(new Visita { Id = 1, Numero = 20 }).Wait();

            Assert.Equal(20, store.GetVisitaAsync(1).Result.Numero);
            store.DeleteVisitaAsync(1).Wait();
            // After Id 1 is deleted, the parameterless GetVisitaAsync returns no visits.
            Assert.Empty(store.GetVisitaAsync().Result);
        }

        /// <summary>
        /// Single throws unless there is exactly one row, so this helper also proves that edits
        /// updated the visit instead of adding a new one.
        /// </summary>
        static Visita Salva()
        {
            using (var conn = new SQLiteConnection(App.DatabaseLocation))
                return conn.Table<Visita>().ToList().Single();
        }
    }
}
