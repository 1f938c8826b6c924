using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeCosts.Tree
{
    /// <summary>
    /// Filter values for the tree query. The ID fields default to an empty string so that unset
    /// filters reach the procedure as blanks rather than nulls.
    /// </summary>
    [Serializable]
    public class SelfMadeCostsTreePageParams : PageBaseParams
    {
        public int Period { get; set; }
        /// <summary>
        /// 供应商id
        /// </summary>
        public string SID { get; set; } = "";
        /// <summary>
        /// 产品id
        /// </summary>
        public string PID { get; set; } = "";
        /// <summary>
        /// 工序ID
        /// </summary>
        public string WID { get; set; } = "";
        /// <summary>
        /// 产品线id
        /// </summary>
        public string Pcid { get; set; } = "";
        /// <summary>
        /// 品牌id
        /// </summary>
        public string BrandID { get; set; } = "";

        /// <summary>
        /// 供应商全名
        /// </summary>
        public string SFullName { get; set; } = "";

        /// <summary>
        /// 产品全名
        /// </summary>
        public string PFullName { get; set; } = "";
        /// <summary>
        /// 工序全名
        /// </summary>
        public string WFullName { get; set; } = "";
        /// <summary>
        /// 产品线全名
        /// </summary>
        public string PCFullName { get; set; } = "";

        /// <summary>
        /// 品牌全名
        /// </summary>
        public string BrandName { get; set; } = "";
        /// <summary>
        /// 父ID，结构
        /// </summary>
        public string Parid { get; set; }
    }
}
