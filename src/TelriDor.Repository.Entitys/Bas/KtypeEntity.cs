/*
 * Maps Bas_Stock with identity primary key KID; its other six properties repeat BtypeEntity's
 * names and types, so only the table and key differ.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_Stock", "")]
    public class KtypeEntity
    {
        [ColumnMapper(IsIdentity=true,IsPrimaryKey =true)]
        public int KID { get; set; }

        public string TypeId { get; set; }

        public string ParId { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int SonNum { get; set; }

        public int Deleted { get; set; }

    }
}
