/*
 * Holds the filter, unit and sort inputs for the virtual stock status list query, which the data
 * provider copies into its own query parameters. The constructor fills OperatorID from the session
 * EID, so a new instance is bound to the current session user. UnitConvert starts as "3" and
 * reaches the procedure as @unitconvert.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree
{
    [Serializable]
    public class VirtualStockStausListPageParam : PageBaseParams
    {
        public VirtualStockStausListPageParam()
        {
            // Taken from the session at construction, not from the page request.
            OperatorID = SessionManager.EID;
        }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int OperatorID
        {
            get;
            set;
        }
        /// <summary>
        /// 商品小类ID
        /// </summary>
        public string KID
        {
            get;
            set;
        }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string PCID
        {
            get;
            set;
        }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType
        {
            get;
            set;
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate
        {
            get;
            set;
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate
        {
            get;
            set;
        }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID
        {
            get;
            set;
        }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string EntryCode
        {
            get;
            set;
        }
        /// <summary>
        /// 商品规格
        /// </summary>
        public string Standard
        {
            get;
            set;
        }
        /// <summary>
        /// 商品型号
        /// </summary>
        public string Type
        {
            get;
            set;
        }
        /// <summary>
        /// 商品产地
        /// </summary>
        public string ProducingArea
        {
            get;
            set;
        }
        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode
        {
            get;
            set;
        }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName
        {
            get;
            set;
        }
        /// <summary>
        /// 商品的快速索引码
        /// </summary>
        public string SID
        {
            get;
            set;
        }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string Parid
        {
            // When null or empty, the provider sends "00000" as @Parid instead.
            get;
            set;
        }
        /// <summary>
        /// 显示单位:0显示主单位,1显示副单位,2显示主副单位并行，3自动（默认）
        /// </summary>
        public string UnitConvert { get; set; } = "3";
        /// <summary>
        /// 显示停用商品:1 显示停用商品  0 不显示
        /// </summary>
        public int ShowStockStop
        {
            get;
            set;
        }
        /// <summary>
          /// 显示零数量
          /// </summary>
        public int ShowZeroQty
        {
            get;
            set;
        }

        public int ShowStop
        {
            // Sent to the procedure as @showstop.
            get;
            set;
        }

        /// <summary>
        /// 是否显示支持副单位
        /// </summary>
        public bool IfDisplayUnit
        {
            // Besides its use for units, this decides the column types in GetResultTable: true
            // makes the added quantity columns strings so unit text fits, and false makes them
            // decimals. Splitting quantities into units also needs the user's DoubleUnit setting.
            get;
            set;
        }

        public string BrandID
        {
            get;
            set;
        }

        public string StockTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 组织架构参数
        /// </summary>
        public int Flag { get; set; }
    }
}
