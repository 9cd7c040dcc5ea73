/*
 * Contract for uploading visits, reporting the outcome as a string.
 */
namespace InfoGeoApp.Services
{
    public interface IUploadVisitaWS
    {
        string UploadVisitaWebService();
    }
}
