/*
 * Async CRUD contract for T records keyed by an integer Id; the bool overload returns the whole
 * collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace InfoGeoApp.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddVisitaAsync(T visita);
        Task<bool> UpdateVisitaAsync(T visita);
        Task<bool> DeleteVisitaAsync(int Id);
        Task<T> GetVisitaAsync(int Id);
        Task<IEnumerable<T>> GetVisitaAsync(bool forceRefresh = false);
    }
}
