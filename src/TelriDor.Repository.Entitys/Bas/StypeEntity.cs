/*
 * Maps Bas_SType rows: an identity primary key SID plus the UserCode and FullName strings.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_SType", "")]
    public class StypeEntity
    {
        [ColumnMapper(IsIdentity=true,IsPrimaryKey =true)]
        public int SID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }
    }
}
