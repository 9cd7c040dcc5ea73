/*
 * Stored record of one visit, mapped by sqlite-net to a table whose integer Id the database
 * assigns on insert through AutoIncrement. It carries the address fields, decimal coordinates, a
 * free-text note and an integer Fiscal field. ItemsViewModel reads every row of this table, and
 * MockDataStore keeps the same type in memory.
 */
using System;
using SQLite;
using Xamarin.Essentials;


namespace InfoGeoApp.Models
{
    public class Visita
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [MaxLength(25)]
        public DateTime DataHora { get; set; }

        [MaxLength(15)]
        public int Cep { get; set; }

        [MaxLength(15)]
        public string Logradouro { get; set; }

        [MaxLength(50)]
        public string Cidade { get; set; }

        [MaxLength(10)]
        public int CodMunicipio { get; set; }

        [MaxLength(80)]
        public string Endereco { get; set; }

        [MaxLength(30)]
        public string Bairro { get; set; }

        [MaxLength(10)]
        public int Numero { get; set; }

        [MaxLength(25)]
        public string Complemento { get; set; }

        [MaxLength(5)]
        public string UF { get; set; }

        [MaxLength(30)]
        public decimal Latitude { get; set; }

        [MaxLength(30)]
        public decimal Longitude { get; set; }

        [MaxLength(150)]
        public string Observacao { get; set; }

        [MaxLength(10)]
        public int Fiscal { get; set; }

    }
}
