namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    /// <summary>
    /// MoneyChangeBillDetailEntity
    /// </summary>
    public class MoneyChangeBillDetailEntity
    {
        /// <summary>
        /// __RowIndex
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// Remarks
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// AID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// Total
        /// </summary>
        public double Total { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// SID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// NTotal
        /// </summary>
        public double NTotal { get; set; }

        /// <summary>
        /// ShowOrder
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// Draft
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// RedWord
        /// </summary>
        public byte RedWord { get; set; }

        /// <summary>
        /// IsIni
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// BillType
        /// </summary>
        public int BillType { get; set; }
    }
}
