/*
 * Data shapes for the customer profile top-selling products chart. CustomerSaleTopProvider fills a
 * list of CustomerSaleTopBillData from a grouped sales query. It then writes the share strings on
 * each row before converting the list into a DataTable.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像基础数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerSaleTopData
    {
        /// <summary>
        /// 销售商品TOP
        /// </summary>
        public List<CustomerSaleTopBillData> CustomerSaleTopBillData { get; set; }
    }

    /// <summary>
    /// 客户画像销售明细
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerSaleTopBillData
    {
        /// <summary>
        /// The fields from pid through grossprofittotal are filled from the columns of the
        /// provider's SQL. In that SQL, quantities and amounts are already net of returns.
        /// </summary>
        public Int32 pid { get; set; }
        public String pusercode { get; set; }
        public String pfullname { get; set; }
        public Decimal qty { get; set; }
        public Decimal total { get; set; }
        public Decimal discounttotal { get; set; }
        public Decimal taxtotal { get; set; }
        /// <summary>
        /// On sale rows, gross profit is the discount total less cost, share fee and fee total.
        /// Return and exchange rows subtract only cost.
        /// </summary>
        public Decimal grossprofittotal { get; set; }

        /// <summary>
        /// 数量占比
        /// </summary>
        public String qtyproportion { get; set; }
        /// <summary>
        /// 总金额占比
        /// </summary>
        public String totalproportion { get; set; }
        /// <summary>
        /// 未税金额占比
        /// </summary>
        public String discounttotalproportion { get; set; }
        /// <summary>
        /// 税额占比
        /// </summary>
        public String taxtotalproportion { get; set; }
        /// <summary>
        /// 毛利占比
        /// </summary>
        public String grossprofittotalproportion { get; set; }
    }
}
