/*
 * Maps Bas_PType_Unit rows: an int UId and three strings, with no property flagged as primary key
 * or identity.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{    
    [TableMapper("Bas_PType_Unit", "")]
	public class PType_UnitEntity
    {
        public int UId {get; set;}

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Comment { get; set; }     
    }
}
