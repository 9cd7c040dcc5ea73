/*
 * Plain data record whose public properties sqlite-net can map to table columns; the MaxLength
 * attributes cap the declared width of its text columns, such as 75 for the name fields and 2 for
 * UFSLG.
 */
using SQLite;
using Xamarin.Essentials;

namespace InfoGeoApp.Models
{
    public class Correio
    {
        [MaxLength(8)]
        public int LOGSEQ { get; set; }

        [MaxLength(75)]
        public string TPONME { get; set; }

        [MaxLength(75)]
        public string LOGNMEOFI { get; set; }

        [MaxLength(75)]
        public string BAINMEOFI { get; set; }

        [MaxLength(8)]
        public int LOGCEP { get; set; }

        [MaxLength(9)]
        public int LOGKEYDNE { get; set; }

        [MaxLength(75)]
        public string LocNmeOfi { get; set; }

        [MaxLength(2)]
        public string UFSLG { get; set; }

    }
}
