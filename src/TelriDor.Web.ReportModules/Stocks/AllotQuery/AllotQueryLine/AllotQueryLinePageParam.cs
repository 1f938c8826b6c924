/*
 * Serializable filter set for the goods allot line report, marked with EntityClass(LowerCaseKey =
 * true). ID fields sit next to display-name fields, and the constructor fills OperatorID from the
 * session.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryLine
{
    /// <summary>
    /// 商品调拨查询线性表
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AllotQueryLinePageParam : PageBaseParams
    {

        /// <summary>
        /// Defaults to "3", and BillType below defaults to "-1"; the line data provider's Query
        /// reads both.
        /// </summary>
        public string UnitConvert { get; set; } = "3";
        public string BillType { get; set; } = "-1";

        public AllotQueryLinePageParam()
            : base()
        {
            // OperatorID is taken from SessionManager.EID at construction; the line data provider
            // never copies it in SetQueryParams.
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
        public string pcfullname { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string PID { get; set; }
        public string PFullName { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        public string BrandFullName { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string ETypeID { get; set; }
        public string EID { get; set; }
        public string efullname { get; set; }
        /// <summary>
        /// 调入仓库
        /// </summary>
        public string KInID { get; set; }
        public string kinfullname{get;set;}
        /// <summary>
        /// 调出仓库
        /// </summary>
        public string KOutID { get; set; }
        public string koutfullname { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 全部库区，1全部库区
        /// </summary>
        public bool KtypeIDAll { get; set; }
        /// <summary>
        /// Not copied by the line provider's SetQueryParams, so Query sends the SID its own
        /// parameter object already holds.
        /// </summary>
        public int SID { get; set; }
    }
}
