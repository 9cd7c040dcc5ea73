/*
 * Contract for importing active fiscal records, returning an integer result.
 */
namespace InfoGeoApp.Services
{
    public interface IDownloadFiscalWS
    {
        int ImportaFiscaisAtivosRS();
    }
}
