/*
 * Registered with DependencyService, it posts all stored Visita rows as one JSON array to
 * api/visitas, blocking on the call, deletes them only after a success status, and always returns
 * a message for the user.
 */
using System;
using System.Net.Http;
using System.Text;
using InfoGeoApp.Models;
using InfoGeoApp.Services;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(UploadVisitaWS))]
namespace InfoGeoApp.Services
{
    public class UploadVisitaWS : IUploadVisitaWS
    {
        // Envia as visitas do banco local; apaga as enviadas quando o web service as aceita.
        public string UploadVisitaWebService()
        {
            try
            {
                using (var http = new HttpClient())
                using (var conn = new SQLiteConnection(App.DatabaseLocation))
                {
                    var visitas = conn.Table<Visita>().ToList();
                    var conteudo = new StringContent(JsonConvert.SerializeObject(visitas), Encoding.UTF8, "application/json");
                    var resposta = http.PostAsync(App.EnderecoWebService + "api/visitas", conteudo).Result;

                    if (!resposta.IsSuccessStatusCode)
                        return $"O web service recusou as visitas ({(int)resposta.StatusCode} {resposta.ReasonPhrase}).";

                    // Only the rows read before the POST are deleted, so a visit saved while the
                    // upload runs stays for the next send.
                    conn.RunInTransaction(() => visitas.ForEach(visita => conn.Delete(visita)));
                    return "Visitas enviadas.";
                }
            }
            catch (Exception ex)
            {
                // Blocking on Result wraps errors in AggregateException, so the inner message is
                // shown when there is one.
                return "Falha ao enviar as visitas: " + (ex.InnerException ?? ex).Message;
            }
        }
    }
}
