/*
 * One account line of a money-change bill: income Total, expense NTotal, account AID and a remark.
 * The service writes one DataTable row per line, taking BillNumberID and BillType from the header.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    /// <summary>
    ///移动资金业务表明细的领域实体
    /// </summary>
    public class MoneyChangeBillDetailEntity
    {
        public long BillNumberID { get; set; }    // 单据编号
   
        public string Remarks { get; set; }   // 摘要

        public int AID { get; set; }   // 账户ID

        public double Total { get; set; }   // 收入
   
        /// <summary>
        /// The service does not send ID; it writes the other fields.
        /// </summary>
        public int ID { get; set; }    // 自动编号
    
        public int SID { get; set; }    // 账套ID
   
        public double NTotal { get; set; } // 支出
    
        /// <summary>
        /// The service ignores this value and numbers rows 1, 2, 3… in list order.
        /// </summary>
        public int ShowOrder { get; set; }    // 排序
  
        public bool Draft { get; set; }  // 是否暂存单据

        public byte RedWord { get; set; }    // 红字

        public bool IsIni { get; set; }   // 是否期初

        public int BillType { get; set; }
    }
}
