/*
 * Extends the stock-check bill query with a start and end date held as strings, a flag for acting
 * on serial numbers, and an integer date-type selector. It adds no behaviour, only properties
 * serialized together with the base fields.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    [Serializable]
    public class DisposeBillDto : StockCheckBillQueryDto
    {
        #region Properties

        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 是否对串号操作
        /// </summary>
        public bool IsSerialCheck
        {
            get;
            set;
        }

        /// <summary>
        /// 指定日期类型
        /// </summary>
        public int BillDateType
        {
            get;
            set;
        }

        #endregion

    }
}
