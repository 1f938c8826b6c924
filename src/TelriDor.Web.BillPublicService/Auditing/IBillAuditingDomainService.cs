using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// Stores and queries audit records, and moves a bill to audited once the last step is done.
    /// </summary>
    public interface IBillAuditingDomainService
    {
        /// <summary>
        /// 保存审核信息
        /// <para>
        /// 包括 索引、人员、步骤、原因、操作日志
        /// </para> 
        /// </summary>
        /// <param name="dbConn">数据库链接</param>
        /// <param name="auditingEntity">审核索引</param>
        TelriDor.ResultOutput SaveAuditing(IDbContext dbConn, BillAuditingEntity auditingEntity);

        /// <summary>
        /// 如果已经到达最后一步，那么更新单据为已审状态
        /// <para>审核流程完成时</para> 
        /// </summary>
        /// <returns></returns>
        bool UpdateBillIfAudit(IDbContext conn, BillAuditUpdateDto dto);

        /// <summary>
        /// 查询单据当前的状态
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        IfAuditStatus QueryBillStatus(IDbContext conn, QueryBillStatusDto dto);

        /// <summary>
        /// 当前事件的审核ID
        /// <para>返回 从当前节点冒泡至根节点的所有审核ID</para>
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="auditingID">当前审核的ID</param>
        /// <returns></returns>
        IList<long> QuerySupreme(IDbContext conn, long auditingID);

        /// <summary>
        /// 查找单据审核的索引审核表
        /// </summary>
        /// <returns></returns>
        BillAuditingEntity QueryBillAuditingIndex(IDbContext dbConn, AuditQueryParamsDto queryParams);

        /// <summary>
        /// 查询审核人列表
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        IList<AuditingParsonEntity> QueryBillAuditingParson(IDbContext dbConn, AuditQueryParamsDto queryParams);

        /// <summary>
        /// 插入审核事件记录
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="entity"></param>
        int InsertAuditingEvent(IDbContext dbConn, Bill_AuditingEventEntity entity);
    }
}
