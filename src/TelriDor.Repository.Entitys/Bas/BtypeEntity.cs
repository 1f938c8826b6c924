/*
 * Maps Bas_BType rows: BID is the identity primary key, and the other properties are plain string
 * and int columns with no ColumnMapper of their own.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Bas_BType", "")]
    public class BtypeEntity
    {
        [ColumnMapper(IsIdentity = true, IsPrimaryKey =true)]
        public int BID { get; set; }

		public string TypeId { get; set; }
		
		public string ParId { get; set; }
		
		public string UserCode { get; set; }
		
		public string FullName { get; set; }
		
		public int SonNum { get; set; }
		
		public int Deleted { get; set; }
		
    }
}
