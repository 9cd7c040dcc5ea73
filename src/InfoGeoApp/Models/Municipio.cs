/*
 * Internal sqlite-net record pairing a city name with its numeric code.
 */
using SQLite;

namespace InfoGeoApp.Models
{
    class Municipio
    {
        [MaxLength(75)]
        public string Cidade { get; set; }

        [MaxLength(20)]
        public int CodCidade { get; set; }
    }
}
