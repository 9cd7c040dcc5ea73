/*
 * Registered with DependencyService, it blocks on a GET of api/fiscais/ativos under
 * App.EnderecoWebService and writes the returned Fiscal list into the local table.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using InfoGeoApp.Models;
using InfoGeoApp.Services;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(DownloadFiscalWS))]
namespace InfoGeoApp.Services
{
    public class DownloadFiscalWS : IDownloadFiscalWS
    {
        // Guarda os fiscais ativos do web service na tabela Fiscal; devolve quantos guardou, 0 se falhou.
        public int ImportaFiscaisAtivosRS()
        {
            try
            {
                using (var http = new HttpClient())
                using (var conn = new SQLiteConnection(App.DatabaseLocation))
                {
                    var json = http.GetStringAsync(App.EnderecoWebService + "api/fiscais/ativos").Result;
                    var fiscais = JsonConvert.DeserializeObject<List<Fiscal>>(json);

                    conn.CreateTable<Fiscal>();
                    // InsertOrReplace replaces any row it conflicts with on a key, and the single
                    // transaction keeps a failed batch from being half written.
                    conn.RunInTransaction(() => fiscais.ForEach(fiscal => conn.InsertOrReplace(fiscal)));
                    return fiscais.Count;
                }
            }
            catch (Exception)
            {
                // Network, JSON and database failures all give 0, the same result as an empty
                // list.
                return 0;
            }
        }
    }
}
