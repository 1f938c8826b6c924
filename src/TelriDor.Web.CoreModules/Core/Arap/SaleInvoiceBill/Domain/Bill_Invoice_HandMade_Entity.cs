/*
 * Maps a row of Bill_Invoice_HandMade, which an invoice header keeps in HandMadeDetails. Each row
 * refers to a product by PID and ItemID, with quantity MQty in MUID. Its price, tax and total
 * columns come in pairs: one plain and one prefixed with N.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain
{
    [Serializable]
    [TableMapper("Bill_Invoice_HandMade", "")]
    public class Bill_Invoice_HandMade_Entity : IEntity
    {
        public Bill_Invoice_HandMade_Entity()
        {
        }
        
        public  long BillNumberID { get; set; }
		
		public  int BillType { get; set; }
		
        /// <summary>
        /// ID is the row's own identity key; BillNumberID and BillType above are ordinary columns
        /// here.
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
		public  long ID { get; set; }
		
		public  int PID { get; set; }
		
		public  int ItemID { get; set; }
		
		public  decimal MDiscountPrice { get; set; }
		
		public  decimal NMDiscountPrice { get; set; }

		public decimal DiscountTotal { get; set; }

        public decimal NDiscountTotal { get; set; }  
		
		public  decimal Tax { get; set; }
		
		public  decimal MTaxPrice { get; set; }
		
		public  decimal NMTaxPrice { get; set; }
		
		public  decimal TaxMoney { get; set; }
		
		public  decimal NTaxMoney { get; set; }
		
		public  decimal TaxTotal { get; set; }
		
		public  decimal NTaxTotal { get; set; }
		
		public  int MUID { get; set; }
		
		public  decimal MQty { get; set; }
		
		public  int ImportType { get; set; }
		
		public  decimal Rate { get; set; }
		
		public  int ShowOrder { get; set; }
		
		/// <summary>
		/// Defaults to an empty string, so it is never null on a new row.
		/// </summary>
		public  string Remarks { get; set; }="";
    }
}
