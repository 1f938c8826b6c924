using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryList
{
    [Serializable]
    public class AllotQueryListPageParam : PageBaseParams
    {
        /// <summary>
        /// Defaults apply when the request does not set these fields: UnitConvert "3", BillType
        /// "-1".
        /// </summary>
        public string UnitConvert { get; set; } = "3";
        public string BillType { get; set; } = "-1";
        public AllotQueryListPageParam()
            : base()
        {
            // OperatorID is taken from the session at construction, so a deserialized or posted
            // value replaces it only if set afterwards.
            this.OperatorID = SessionManager.EID;
        }
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 编码类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string ETypeID { get; set; }
       
        /// <summary>
        /// 调入仓库
        /// </summary>
        public string KInTypeID { get; set; }
        /// <summary>
        /// 调出仓库
        /// </summary>
        public string KOutTypeID { get; set; } 
    
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 全部库区(选中多个库区时)，1
        /// </summary>
        public bool KtypeIDAll { get; set; }
        /// <summary>
        /// 会计月ID
        /// </summary>
        public int SID { get; set; }
        public string PTypeId { get; set; }
        /// <summary>
        /// 显示零账商品
        /// </summary>
        public bool ShowZero { get; set; }
    }
}
