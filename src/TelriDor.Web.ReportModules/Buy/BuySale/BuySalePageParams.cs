/*
 * Holds the filter values for the purchase-and-sale report. BuySaleDataProvider.Query passes the
 * dates, the type, brand, stock-type and counterparty IDs, IsPass and IsDraft straight to the
 * stored procedure. PTypeID, BrandID and DealBTypeID default to empty strings, and IsPass defaults
 * to 1.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Buy.BuySale
{
    [System.Serializable]
    public class BuySalePageParams : PageBaseParams
    {
        /// <summary>
        /// 单据起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 分组条件返回的参数:PType、Brand、Customer、Operator、SaleType、DCost
        /// </summary>
        public string PCTypeID { get; set; }

        /// <summary>
        /// 查询条件:品种实物ID，多个逗号隔开
        /// </summary>
        public string PTypeID { get; set; } = "";
        /// <summary>
        /// 查询条件: 品牌ID，多个逗号隔开
        /// </summary>
        public string BrandID { get; set; } = "";

        /// <summary>
        /// 卖方客户ID，多个逗号隔开
        /// </summary>
        public string DealBTypeID { get; set; } = "";
        /// <summary>
        /// 0:所有单据；1：只统计已审核单据（默认）
        /// </summary>
        public int IsPass { get; set; } = 1;

        public int IntPageNo { get; set; } = 1;
        /// <summary>
        /// The default page size is read from UserInfoSetting.UserDeRowCount when the object is
        /// created.
        /// </summary>
        public int IntPageSize { get; set; } = UserInfoSetting.UserDeRowCount;

        public int IfService { get; set; }

        public int IsDraft { get; set; }

        /// <summary>
        /// StockTypeIds has no default, so it is null unless the caller sets it.
        /// </summary>
        public string StockTypeIds { get; set; }
    }
}
