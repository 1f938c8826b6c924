using TelriDor;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 单据审核过程记录的实体
    /// </summary>
    public class Bill_AuditingEventEntity : IEntity
    {
        /// <summary>
        /// 单据号ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型（BillType）
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 执行审核ID
        /// </summary>
        public int AuditEID { get; set; }

        /// <summary>
        /// 单据审核配置ID
        /// </summary>
        public int BillAuditID { get; set; }

        /// <summary>
        /// 单据审核步骤ID
        /// </summary>
        public int BillAuditStepID { get; set; }


        /// <summary>
        /// 审核说明
        /// </summary>
        public string AuditingExplain { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public System.DateTime AudtingTime { get; set; }

        /// <summary>
        /// 审核状态 未审核-0 审核通过-1 审核不通过-3
        /// </summary>
        public int AuditingStatus { get; set; }

        /// <summary>
        /// 领导级 是-1 否-0
        /// </summary>
        public int IsSupreme { get; set; }


        /// <summary>
        /// 审核级别
        /// </summary>
        public int AuditingLevel { get; set; }

        /// <summary>
        /// 入库-1，出库-2
        /// </summary>
        public int HandleType { get; set; }

        /// <summary>
        /// 单据审核ID
        /// </summary>
        public int AuditingID { get; set; }

    }
}
