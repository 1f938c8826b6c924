/*
 * Maps a row of Bill_Invoice_PType, which a header keeps in PtypeDetails. Each row ties an
 * invoiced quantity, price and money for a PID/ItemID to one line of a source bill.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain
{
    [Serializable]
    [TableMapper("Bill_Invoice_PType", "")]
    public class Bill_Invoice_PType_Entity : IEntity
    {
        public Bill_Invoice_PType_Entity()
        {
        }
        
        public  long BillNumberID { get; set; }
		
		public  int BillType { get; set; }
		
        [ColumnMapper(IsIdentity = true)]
		public  long ID { get; set; }
		
		public  long FromBillNumberID { get; set; }
		
		public  int FromBillType { get; set; }
		
		/// <summary>
		/// The source line is named by three values: FromBillNumberID is long, while FromBillType
		/// and FromBillID are int.
		/// </summary>
		public  int FromBillID { get; set; }
		
		public  int PID { get; set; }
		
		public  int ItemID { get; set; }
		
		public  int MUID { get; set; }
		
		public  decimal InvoiceMQty { get; set; }
		
		public  decimal InvoiceMPrice { get; set; }
		
		public  decimal NInvoiceMPrice { get; set; }
		
		public  decimal InvoiceMoney { get; set; }
		
		public  decimal NInvoiceMoney { get; set; }
		
		public  int ImportType { get; set; }
		
		public  decimal Rate { get; set; }
		
		public  int ShowOrder { get; set; }
		
		public  string Remarks { get; set; }="";
    }
}
