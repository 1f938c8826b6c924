/*
 * Maps Bas_Employee with identity primary key EID; its other six properties repeat BtypeEntity's
 * names and types, so only the table and key differ.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_Employee", "")]
    public class EmployeeEntity
    {
        [ColumnMapper(IsIdentity=true,IsPrimaryKey =true)]
        public int EID { get; set; }

        public string TypeId { get; set; }

        public string ParId { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int SonNum { get; set; }

        public int Deleted { get; set; }

    }
}
