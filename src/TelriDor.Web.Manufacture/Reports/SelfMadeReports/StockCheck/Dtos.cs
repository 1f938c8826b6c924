/*
 * Serializable carriers for stock-check bill requests. A base type locates a bill by its number
 * ID, bill type and bill code. Two derived types reuse it: one adds a date range, a serial-check
 * choice and a date-type choice, and the other adds a workshop ID string.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck
{
    /// <summary>
    /// 用来定位单据编号
    /// </summary>
    [Serializable]
    public class StockCheckBillQueryDto : IDto
    {
        public long BillNumberID { get; set; }

        public int BillType { get; set; }
        public string BillCode { get; set; }
    }

    [Serializable]
    public class DisposeBillDto : StockCheckBillQueryDto
    {
        /// <summary>
        /// Both dates are kept as plain strings and are not parsed or checked here.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// 是不是串号盘点
        /// </summary>
        public bool IsSerialCheck { get; set; }

        /// <summary>
        /// 选择的时间类型
        /// </summary>
        public int BillDateType { get; set; }

    }

    [Serializable]
    public class DelDoneAllBill : StockCheckBillQueryDto
    {
        public string WIDs { get; set; }
    }
}
