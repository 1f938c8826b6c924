/*
 * Maps Bas_PType_AuxiliaryUnits rows: UID, PID and a decimal UnitRate, with none flagged as
 * primary key or identity.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{    
    [TableMapper("Bas_PType_AuxiliaryUnits", "")]
	public class PType_AuxiliaryUnitsEntity
    {
        public int UID { get; set; }

        public int PID { get; set; }

        public decimal UnitRate { get; set; }    
    }
}
