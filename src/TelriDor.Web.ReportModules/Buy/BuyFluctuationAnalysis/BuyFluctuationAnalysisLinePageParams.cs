using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Buy.BuyFluctuationAnalysis
{
    [Serializable]
    public class BuyFluctuationAnalysisLinePageParams : Core.Pages.PageBaseParams
    {
        #region 列分页页码和每页列数
        public int ColumnPageIndex { get; set; }
        /// <summary>
        /// The default shows 10 period columns per page; the providers use this value only when it
        /// is positive.
        /// </summary>
        public int ColumnPageSize { get; set; } = 10;

        #endregion
        /// <summary>
        /// 商品页码
        /// </summary>
        public int pageNo { get; set; }
        /// <summary>
        /// 商品主键集合
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PFullNames { get; set; }
        /// <summary>
        /// 品牌主键集合
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 品牌名称
        /// </summary>
        public string BrandNames { get; set; }
        /// <summary>
        /// 分类主键集合
        /// </summary>
        public string PCIDs { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string PCFullNames { get; set; }
        /// <summary>
        /// 往来客户主键集合
        /// </summary>
        public string DealBIDs { get; set; }
        /// <summary>
        /// 往来客户名称
        /// </summary>
        public string DealBNames { get; set; }
        /// <summary>
        /// 开单客户主键集合
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 开单客户名称
        /// </summary>
        public string BFullNames { get; set; }
        /// <summary>
        /// 开单员主键集合
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 开单员名称
        /// </summary>
        public string EFullNames { get; set; }
        /// <summary>
        /// 部门主键集合
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullNames { get; set; }
        /// <summary>
        /// 开单仓库主键集合
        /// </summary>
        public string KIDs { get; set; }
        /// <summary>
        /// 开单仓库名称
        /// </summary>
        public string KFullNames { get; set; }
        /// <summary>
        /// 单据类型主键主键集合
        /// </summary>
        public string BillTypes { get; set; }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string BillTypeNames { get; set; }
        /// <summary>
        /// 获取日期类型
        /// </summary>
        public int PeriodType { get; set; }
        /// <summary>
        /// 获取年份类型
        /// </summary>
        public int Year { get; set; }
        /// <summary>
        /// 获取月份类型
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// 商品类别集合
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 商品类别名称集合
        /// </summary>
        public string SFullNames { get; set; }
        public int MoneyType { get; set; }

        /// <summary>
        /// The tree node whose children are queried; null is sent as empty.
        /// </summary>
        public string Parid { get; set; }
    }

    [Serializable]
    public class BuyFluctuationAnalysisPageParams : Core.Pages.PageBaseParams
    {
        #region 列分页页码和每页列数
        public int ColumnPageIndex { get; set; }
        /// <summary>
        /// The default of 10 period columns per page is overridden only by a positive value.
        /// </summary>
        public int ColumnPageSize { get; set; } = 10;
        #endregion
        /// <summary>
        /// 商品页码
        /// </summary>
        public int pageNo { get; set; }
        /// <summary>
        /// 商品主键集合
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 品牌主键集合
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 分类主键集合
        /// </summary>
        public string PCIDs { get; set; }
        /// <summary>
        /// 往来客户主键集合
        /// </summary>
        public string DealBIDs { get; set; }
        /// <summary>
        /// 开单客户主键集合
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 开单员主键集合
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门主键集合
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 开单仓库主键集合
        /// </summary>
        public string KIDs { get; set; }
        /// <summary>
        /// 单据类型主键主键集合
        /// </summary>
        public string BillTypes { get; set; }
        /// <summary>
        /// 获取日期类型
        /// </summary>
        public int PeriodType { get; set; }
        /// <summary>
        /// 获取年份类型
        /// </summary>
        public int Year { get; set; }
        /// <summary>
        /// 获取月份类型
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// 商品类别集合
        /// </summary>
        public string SIDs { get; set; }
        public int MoneyType { get; set; }

        public string Parid { get; set; }
    }
}
