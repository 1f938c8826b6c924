/*
 * Maps Bas_Workshop with identity key WID. TypeID ends in a capital D, unlike TypeId in
 * BtypeEntity, and Deleted is an int.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_Workshop", "")]
    public class WorkShopEntity
    {
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public int WID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string TypeID { get; set; }

        public int Deleted { get; set; }

    }
}
