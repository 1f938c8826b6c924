using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.ReportModules.Audit.BillAuditList;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.ReportModules.Audit.BillAuditList
{
    /// <summary>
    /// 单据审核列表参数
    /// </summary>
    [Serializable]
    public class BillAuditListPageParam : PageBaseParams
    {
        /// <summary>
        /// 是否从菜单进入查询
        /// </summary>
        public bool IsMenu { get; set; } = true;
        /// <summary>
        /// 0非草稿，1草稿，2全部
        /// </summary>
        public int IsDraft { get; set; } = 1;
        /// <summary>
        /// 0通过，1未通过，2全部
        /// </summary>
        public int IsPass { get; set; } = 1;

        public string DiyConditon { get; set; } = "";

        /// <summary>
        /// 操作人ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 记账开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 记账结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单据开始日期
        /// </summary>
        public string BillStartDate { get; set; }
        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string BillEndDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// Used only to seed the approval-process grid with the document the page opened on.
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 出库仓库
        /// </summary>
        public string KOutIDS { get; set; }
        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KInIDS { get; set; }
        /// <summary>
        /// 交易类别
        /// </summary>
        public string DealBids { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public string BIDS { get; set; }
        /// <summary>
        /// 物料大类
        /// </summary>
        public string WIDs { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// 抬头备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 表体备注
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string Audit { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public string Status { get; set; }
    }
}
