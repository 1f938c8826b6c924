/*
 * Serializable base request that identifies one stock-check bill by numeric ID, integer type and
 * code; the delete and dispose requests inherit these three fields.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    [Serializable]
    public class StockCheckBillQueryDto : IDto
    {
        #region Properties

        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType
        {
            get;
            set;
        }


        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        #endregion

    }
}
