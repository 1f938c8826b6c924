/*
 * Maps a row of the Bill_InvoiceBill table through the JalviTec ORM. An invoice header keeps these
 * rows in its Details list, and each row names a source bill by FromBillNumberID and FromBillType.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain
{
    [Serializable]
    [TableMapper("Bill_InvoiceBill", "")]
    public class Bill_InvoiceBill_Entity : IEntity
    {
        public Bill_InvoiceBill_Entity()
        {
        }
        
        public  long BillNumberID { get; set; }
		
		public  int BillType { get; set; }
		
        /// <summary>
        /// Marked as identity, so the ORM treats ID as generated rather than supplied by the
        /// caller.
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
		public  long ID { get; set; }
		
		public  long FromBillNumberID { get; set; }
		
		public  int FromBillType { get; set; }
		
		public  decimal InvoiceMoney { get; set; }
		
		public  decimal NInvoiceMoney { get; set; }
		
		public  int ImportType { get; set; }
		
		public  decimal Rate { get; set; }
		
		public  int ShowOrder { get; set; }
		
		/// <summary>
		/// Defaults to an empty string, so an unset remark is never null.
		/// </summary>
		public  string Remarks { get; set; }="";
    }
}
