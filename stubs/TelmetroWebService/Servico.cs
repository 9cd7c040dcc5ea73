// Stand-in for TELMETRO's web service (not reachable here), on .NET's own web server, by default at
// http://127.0.0.1:5080 (--urls to change it). JSON with the app models' own property names:
//   GET  /api/fiscais/ativos  the active fiscais of fiscais.json
//   POST /api/visitas         takes an array of visits and keeps them while it runs
//   GET  /api/visitas         the visits received so far
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace TelmetroWebService
{
    public static class Servico
    {
        public static void Main(string[] args) => Criar(args).Run();

        public static WebApplication Criar(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            var fiscais = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "fiscais.json"))).AsArray();
            var visitas = new List<JsonNode>();

            app.MapGet("/api/fiscais/ativos", () => fiscais.Where(f => (bool)f["Ativo"]));
            app.MapPost("/api/visitas", (JsonArray recebidas) =>
            {
                lock (visitas)
                    visitas.AddRange(recebidas.Select(v => v.DeepClone()));
                Console.WriteLine($"{recebidas.Count} visita(s) recebida(s)");
                return Results.Ok(recebidas.Count);
            });
            app.MapGet("/api/visitas", () =>
            {
                lock (visitas)
                    return visitas.ToList();
            });
            return app;
        }
    }
}
