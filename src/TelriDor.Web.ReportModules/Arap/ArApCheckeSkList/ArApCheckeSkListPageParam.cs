/*
 * Serializable parameters for the receipt statistics report. ArApCheckeSkListDataProvider copies
 * them in SetQueryParams and turns them into stored-procedure arguments.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    /// <summary>
    /// 制单人收款统计页面参数
    /// </summary>
    [Serializable]
    public class ArApCheckeSkListPageParam : PageBaseParams
    {
        public ArApCheckeSkListPageParam()
        {
            // OperatorId is captured from the session at construction.
            this.OperatorId = SessionManager.EID;
        }
        public int nPageCol { get; set; } = 1;

        /// <summary>
        /// Defaults to 5; the provider overrides its own column page size only with positive
        /// values.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;

        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { get; set; }
        public string BilltypeId { get; set; }


        /// <summary>
        /// 制单人编号
        /// </summary>
        public string Eusercode { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string Efullbname { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime startdata { get; set; } 

        /// <summary>
        /// 截止日期
        /// </summary>
        public DateTime enddata { get; set; }

        /// <summary>
        /// A Cid of 0 is sent to the procedure as 1.
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        ///列的页码
        /// </summary>
        public int ColumnPageIndex { get; set; }


    }
}
