/*
 * Holds the filters for the unchecked product query; SubStockNoCheckDataProvider binds Bid,
 * startdate and enddate on every query.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    #region 未盘点物料查询
    [Serializable]
    public class SubStockNoCheckParam :
        PageBaseParams
    {
        public int Bid { get; set; }

        public string Pid { get; set; }

        /// <summary>
        /// Only the value 1 adds the in-stock filter; any other value lists products whatever their
        /// stock.
        /// </summary>
        public int Pall { get; set; }

        //true：包含停用物料；false:不包含停用物料
        public bool Deletetype { get; set; }

        //开始日期
        public string startdate { get; set; }
        public string enddate { get; set; }
        /// <summary>
        /// 数量类型，总数量，可用数量
        /// </summary>
        public string QtyType { get; set; }


    }
    #endregion
}
