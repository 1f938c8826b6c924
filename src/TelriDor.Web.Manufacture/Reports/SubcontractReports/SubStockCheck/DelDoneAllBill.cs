/*
 * Extends the stock-check bill query with WIDs, a comma-separated list of bill IDs for deleting
 * several bills at once.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    [Serializable]

    public class DelDoneAllBill : StockCheckBillQueryDto
    {
        #region Properties

        /// <summary>
        /// 一键删除单据列表。格式：WID1,WID2，id以逗号隔开。
        /// </summary>
        public string WIDs
        {
            get;
            set;
        }

        #endregion

    }

}
