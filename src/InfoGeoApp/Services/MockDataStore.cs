/*
 * In-memory IDataStore for Visita backed by one List. Each method does its work synchronously and
 * wraps the result in an already-finished Task, and every write reports true.
 */
using InfoGeoApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace InfoGeoApp.Services
{
    public class MockDataStore : IDataStore<Visita>
    {
        List<Visita> visitas;

        public MockDataStore()
        {
            visitas = new List<Visita>();
        }

        public async Task<bool> AddVisitaAsync(Visita visita)
        {
            visitas.Add(visita);

            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateVisitaAsync(Visita visita)
        {
            // Update replaces by Id: the old entry is removed and the new one appended at the end.
            // With no match, Remove(null) finds nothing and the visit is simply added.
            var _visita = visitas.Where((Visita arg) => arg.Id == visita.Id).FirstOrDefault();
            visitas.Remove(_visita);
            visitas.Add(visita);

            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteVisitaAsync(int id)
        {
            var _visita = visitas.Where((Visita arg) => arg.Id == id).FirstOrDefault();
            visitas.Remove(_visita);

            return await Task.FromResult(true);
        }

        public async Task<Visita> GetVisitaAsync(int Id)
        {
            return await Task.FromResult(visitas.FirstOrDefault(s => s.Id == Id));
        }

        public async Task<IEnumerable<Visita>> GetVisitaAsync(bool forceRefresh = false)
        {
            // Returns the live list itself, so callers see later additions and removals.
            return await Task.FromResult(visitas);
        }
    }
}
