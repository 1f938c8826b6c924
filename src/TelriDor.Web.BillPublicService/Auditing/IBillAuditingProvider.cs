using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// Submits, saves, batch-saves and revokes audits for business bills.
    /// </summary>
    public interface IBillAuditingProvider
    {
        /// <summary>
        /// 提交审核（传业务参数[审核方式、...]）
        /// </summary>
        /// <param name="data">提交审核（传业务参数[审核方式、...]）</param>
        /// <returns>返回 业务单据审核方式（1自动按照人员指定方式、2弹窗选择人员方式、3PC-OA方式）</returns>
        AuditingVerifyResult Verify(AuditingReasonParams data);

        /// <summary>
        /// 保存审核信息（审核人审核过程执行）
        /// </summary>
        /// <param name="data"></param> 
        AuditingVerifyResult SaveAuditingVerify(AuditingReasonParams data);

        /// <summary>
        /// 批量保存审核信息（审核人审核过程执行）
        /// </summary>
        /// <param name="data">提交审核（传业务参数）</param> 
        string BacthSaveAuditingVerify(AuditingReasonParams data);

        /// <summary>
        /// 查询单据当前的状态
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        IfAuditStatus QueryBillStatus(IDbContext conn, QueryBillStatusDto dto);

        /// <summary>
        /// 审核通过时，则更新单据状态
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        bool UpdateBillIfAudit(IDbContext conn, BillAuditUpdateDto dto);

        /// <summary>
        /// 反审核（有效单据审核通过/无效单据审核不通过，撤销单据）
        /// </summary>
        /// <returns></returns>
        RevokeAuditResult RevokeAuditBill(RevokeAuditParams args);

        /// <summary>
        /// 反审是否包含审核
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        bool IsContainAudit(RevokeAuditParams args);

        /// <summary>
        /// 反审核业务单据
        /// </summary>
        /// <param name="BillInfo"></param>
        /// <param name="errorCount">业务单据错误次数</param>
        /// <returns></returns>
        BillResultOutput BatchReverseAuditingBill(ReverseAuditingParams  BillInfo, int errorCount = 0);
    }
}
