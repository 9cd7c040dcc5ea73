/*
 * Ensures Visita exists in the SQLite file at the given path, and runs the embedded InfoGeo.sql
 * only while no object named Correio exists yet.
 */
using System.IO;
using System.Linq;
using InfoGeoApp.Models;
using SQLite;

namespace InfoGeoApp.Data
{
    // Cria o banco do app onde falta: Municipio e Correio a partir de InfoGeo.sql, e a tabela Visita vazia.
    public static class BancoDeDados
    {
        public static void Criar(string caminho)
        {
            using (var conn = new SQLiteConnection(caminho))
            {
                conn.CreateTable<Visita>();
                if (conn.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE name = 'Correio'") > 0)
                    return;

                using (var sql = new StreamReader(typeof(BancoDeDados).Assembly.GetManifestResourceStream("InfoGeo.sql")))
                {
                    // Statements are split at every semicolon, so none may sit inside a literal in
                    // the script; blank pieces are skipped.
                    var comandos = sql.ReadToEnd().Split(';').Where(c => c.Trim() != "");
                    // A failing statement rolls the whole load back, so Correio stays absent and
                    // the next start tries the script again.
                    conn.RunInTransaction(() =>
                    {
                        foreach (var comando in comandos)
                            conn.Execute(comando);
                    });
                }
            }
        }
    }
}
