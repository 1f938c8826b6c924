using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核参数
    /// </summary>
    [Serializable]
    public class AuditingWayParams : IDto
    {
        /// <summary>
        /// 操作人ID
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 审批意见
        /// </summary>
        public string AuditExplain { get; set; }

        /// <summary>
        /// 设置制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 设置制单人审核过会
        /// </summary>
        public string MakerExplain { get; set; }

        /// <summary>
        /// 业务单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 业务单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public int AuditStatus { get; set; }

        /// <summary>
        /// 操作方式【0 提交 默认值,1 审核完成,2 弃审,3 撤回单据制单人】
        /// </summary>
        public int HandleType { get; set; } = (int)AuidtingStatusOfHandleType.Submit;
    }

    /// <summary>
    /// 审核参数
    /// </summary>
    [Serializable]
    public class AuditingWayOfMakerParams : IDto
    {
        /// <summary>
        /// 审核传入当前操作人（制单人）
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 业务单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 业务单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 操作方式【0 提交 默认值,1 审核完成,2 弃审,3 撤回单据制单人】
        /// </summary>
        public int HandleType { get; set; } = (int)AuidtingStatusOfHandleType.RevokeMaker;
    }
}
