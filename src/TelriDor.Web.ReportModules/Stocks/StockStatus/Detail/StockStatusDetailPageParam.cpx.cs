using System;
using System.Data.SqlClient;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

using Galbenia.Web.Script;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Detail
{
    /// <summary>
    /// Filter and sort parameters for the stock status detail report, which are serialized together
    /// with the data provider.
    /// </summary>
    [Serializable]
    public class StockStatusDetailPageParam : PageBaseParams
    {
        public StockStatusDetailPageParam()
        {
            // The operator defaults to the session's EID.
            OperatorId = SessionManager.EID;
        }
        /// <summary>
            ///     操作员ID
            /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
            ///     起始日期
            /// </summary>
        public string StartDate { get; set; }

        /// <summary>
            ///     结束日期
            /// </summary>
        public string EndDate { get; set; }

        /// <summary>
            ///     商品id
            /// </summary>
        public string PID { get; set; }

        /// <summary>
            ///     仓库id
            /// </summary>
        public string KID { get; set; }

        /// <summary>
            ///     员工ID
            /// </summary>
        public string EID { get; set; }

        /// <summary>
            ///     类别ID
            /// </summary>
        public string PCID { get; set; }

        /// <summary>
        ///     商品名称
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        ///     商品编码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
            ///     供应商ID
            /// </summary>
        public string SID { get; set; }

        /// <summary>
             ///     不显示禁用
             /// </summary>
        public int IsShowStop { get; set; }

        /// <summary>
              ///     数量小数位
              /// </summary>
        public int ShowTrueNumber { get; set; }

        /// <summary>
             ///     显示禁用颜色控制
              /// </summary>
        public int HideStop { get; set; }
        /// <summary>
        /// 排序列
        /// </summary>
        public string OrderField { get; set; }
        /// <summary>
        /// 排序顺序
        /// </summary>
        public string OrderType { get; set; }


        /// <summary>
            ///     显示红字
            /// </summary>
        public int ShowRedWord { get; set; }

        /// <summary>
            ///     数据来源于调拨在途在验
            /// </summary>
        public bool DisplayAllot { get; set; }

        /// <summary>
        /// Together with the parent check, this controls whether quantity columns are shown.
        /// </summary>
        public  bool IsNotFromMenu { get; set; }
        /// <summary>
        /// "v" selects the virtual stock variant of the report, with its own column configuration
        /// and name.
        /// </summary>
        public string pageUrl { get; set; }
    }
}
