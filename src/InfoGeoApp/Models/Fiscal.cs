/*
 * Stored record for one fiscal user, mapped by sqlite-net, with an index on Nome_fiscal for
 * lookups by name.
 */
using SQLite;

namespace InfoGeoApp.Models
{
    public class Fiscal
    {
        /// <summary>
        /// There is no AutoIncrement, so callers must supply Id_fiscal before inserting.
        /// </summary>
        [PrimaryKey]
        public int Id_fiscal { get; set; }

        [MaxLength(100), Indexed]
        public string Nome_fiscal { get; set; }

        [MaxLength(18)]
        public string Usuario_fiscal { get; set; }

        [MaxLength(12)]
        public string Senha_fiscal { get; set; }

        public int Funcao_fiscal { get; set; }

        public int IdOrganoLotacaoAtualReg_fiscal { get; set; }

        public int IdOrganoLotacaoAtualInsp_fiscal { get; set; }

        public int Nivel_fiscal { get; set; }

        /// <summary>
        /// Controls that display the object as text show the name.
        /// </summary>
        public override string ToString()
        {
            return Nome_fiscal;
        }
    }
}
