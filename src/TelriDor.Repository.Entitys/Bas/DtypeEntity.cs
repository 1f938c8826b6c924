/*
 * Maps Bas_Department with identity primary key DID; its other six properties repeat BtypeEntity's
 * names and types, so only the table and key differ.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_Department", "")]
    public class DtypeEntity
    {
        [ColumnMapper(IsIdentity=true,IsPrimaryKey =true)]
        public int DID { get; set; }

        public string TypeId { get; set; }

        public string ParId { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int SonNum { get; set; }

        public int Deleted { get; set; }

    }
}
