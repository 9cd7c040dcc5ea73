/*
 * Unannotated counterpart of Visita: it holds the same visit fields except Fiscal and carries no
 * sqlite-net attributes, so no key or length limit is declared.
 */
using System;

namespace InfoGeoApp.Models
{
    public class Item
    {
        public int Id { get; set; }
        public DateTime DataHora { get; set; }

        public int Cep { get; set; }

        public string Logradouro { get; set; }

        public string Cidade { get; set; }

        public int CodMunicipio { get; set; }

        public string Endereco { get; set; }

        public string Bairro { get; set; }

        public int Numero { get; set; }

        public string Complemento { get; set; }
        public string UF { get; set; }
        /// <summary>
        /// The coordinates are decimal, not double, so their decimal digits are kept exactly.
        /// </summary>
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public string Observacao { get; set; }
    }
}
