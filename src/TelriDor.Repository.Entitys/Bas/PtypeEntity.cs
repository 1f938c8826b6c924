/*
 * Maps Bas_PType with identity key PID; unlike BtypeEntity, Deleted here is a bool, and StopBuy is
 * a bool too.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_PType", "")]
    public class PtypeEntity
    {
        [ColumnMapper(IsIdentity=true,IsPrimaryKey =true)]
        public int PID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public bool StopBuy { get; set; }

        public bool Deleted { get; set; }

    }
}
