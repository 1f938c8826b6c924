/*
 * Holds one detail row of a cash expense bill. Each row carries its own copy of the bill number,
 * bill type, draft and red-word values alongside its amounts.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    //实体类
    public class CashExpenseBillDetailEntity {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public int AID { get; set; }
        
         /// <summary>
         /// usercode and UserCode further down are separate properties because C# is
         /// case-sensitive, so setting one leaves the other unchanged.
         /// </summary>
         public string usercode { set; get; }
        
         public string fullname { set; get; }
        
        /// <summary>
        /// Total and NTotal are independent decimals, and nothing in this type keeps them in step.
        /// </summary>
        public decimal Total { get; set; }
        
        public string Remarks { get; set; }
        
        public string TeamNo { get; set; }
        
        public int ID { get; set; }
        
        public int SID { get; set; }
        
        public decimal NTotal { get; set; }
        
        public int DID { get; set; }
        
         public string dfullname { set; get; }
        
        public int EID { get; set; }
        
         public string efullname { set; get; }
        
        public int ShowOrder { get; set; }
        
        public bool Draft { get; set; }
        
        public bool IsIni { get; set; }
        
        public int RedWord { get; set; }
        
         public string UserCode { set; get; }
    }
}
