/*
 * Abstract base for bill audit handling. Each subclass implements Auditing, while this class holds
 * the injected settings, session, connection factory and domain service. It also supplies helpers
 * that update a step and the bill's audit status inside a caller's transaction. Entity carries the
 * audit header for the current call and throws if read before anything has set it. Eq compares
 * lists of string IDs without regard to order.
 */
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public abstract class BillAuditingWay : IBillAuditingWay
    {
        /// <summary>
        /// Starts as NullLogger.Instance, so logging calls work even if nothing assigns a logger.
        /// </summary>
        public ILogger Log { get; set; } = NullLogger.Instance;

        protected readonly IBillAuditingDomainService domainService;
        protected readonly ITelriDorSession session;
        protected readonly IDbContextFactory dbFactory;
        protected readonly IBillAuditingActionSettings actionSettings;        

        /// <summary>
        /// 审核入口
        /// </summary>
        /// <param name="pars">自定义审核校验参数</param>
        public abstract AuditingWayResultData Auditing(AuditingWayParams pars);

        /// <summary>
        /// Backs Entity: reading Entity while this is null throws EnCodeException FAILURE, so a
        /// subclass must assign it before use.
        /// </summary>
        private BillAuditingEntity entity = null;

        public BillAuditingWay(IBillAuditingActionSettings auditingActionSettings,ITelriDorSession session, IDbContextFactory factory
            ,IBillAuditingDomainService domainService)
        {
            this.actionSettings = auditingActionSettings;
            this.domainService = domainService;
            this.session = session;
            this.dbFactory = factory;
        }

        /// <summary>
        ///  审核实体
        /// </summary>
        public BillAuditingEntity Entity { get=> entity== null? throw new EnCodeException("FAILURE", "审核数据不存在"): entity; set=> entity = value; }

        /// <summary>
        /// 更新审核实体的步骤状态
        /// </summary>
        internal void UpdateStepStatus(IDbContext dbConn,UpdateStepStatusParams pars)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@" UPDATE Bill_AuditingStep SET StepStatus=@StepStatus ");
            // Appends the auditor's EID to the comma list in AuditEIDS: NULL or empty with eid 12
            // gives "12", and "12" with eid 7 gives "12,7".
            sb.AppendLine("  ,AuditEIDS= ISNULL(AuditEIDS,'')+(CASE WHEN ISNULL(AuditEIDS,'')='' THEN '' ELSE ',' end +CAST(@eid as NVARCHAR(20)))");
            sb.AppendLine(@" WHERE  BillAuditID=@BillAuditID AND BillNumberId = @billnumerid AND BillType = @billtype  AND BillAuditStepID = @BillAuditStepID; ");
            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billnumerid", pars.BillnumberID);
            sqlParas.Add("@billtype", pars.BillType);
            sqlParas.Add("@BillAuditStepID", pars.BillAuditStepID);
            sqlParas.Add("@BillAuditID", pars.BillAuditID);
            sqlParas.Add("@StepStatus", pars.StepStatus);
            sqlParas.Add("@eid", pars.AuditEID);
            dbConn.Execute(sb.ToString(),sqlParas,dbConn.Transaction);
        }

        /// <summary>
        /// 更新审核状态(校验规则启用时使用此方法更新审核状态)
        /// </summary>
        internal void AuditingStatusUpdate(IDbContext dbConn, AuditingStatusUpdateParams pars)
        {
            StringBuilder recordBuilder = new StringBuilder();

            // Both updates run as one batch, so the bill's index table and the Bill_Auditing
            // header receive the same IfAudit value.
            recordBuilder.AppendLine(@" UPDATE " + BillTypeOfTable.GetIndexTable(pars.BillType) + " SET IfAudit=@IfAudit WHERE BillNumberId=@billnumerid and BillType=@billtype; ");
            recordBuilder.AppendLine(@" UPDATE Bill_Auditing  SET IfAudit=@IfAudit,NextBillAuditStepID=@nextStepID ");

            //审批失败，不在审核中状态
            if (pars.IfAuditStatus== IfAuditStatus.TurnDown)
            {
                // A turned-down audit is also flagged IsDel=1. That drops it from the IsDel=0
                // queries and lets SaveBillAuditing insert a fresh header when the bill is
                // resubmitted.
                recordBuilder.Append(" ,IsDel=1");
            }

            recordBuilder.Append(@" WHERE BillNumberId=@billnumerid and BillType=@billtype AND BillAuditID=@BillAuditID;");

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billnumerid", pars.BillnumberID);
            sqlParas.Add("@billtype", pars.BillType);
            sqlParas.Add("@BillAuditID", pars.BillAuditID);
            sqlParas.Add("@IfAudit", pars.IfAuditStatus);
            sqlParas.Add("@nextStepID", pars.NextBillAuditStepID);

            dbConn.Execute(recordBuilder.ToString(), sqlParas,dbConn.Transaction);
        }


        #region 验证数组相等性
        /// <summary>
        /// Returns false when either list is null or the counts differ. Otherwise it returns true
        /// when each item1 string is found in item2 in any order, so ["3","5"] matches ["5","3"].
        /// </summary>
        protected bool Eq(IList<string> item1, IList<string> item2)
        {
            if (item1 == null || item2 == null) return false;
            if (item1.Count != item2.Count) return false;
            var array = item2.ToArray();
            for (int i = 0; i < item1.Count; i++)
            {
                var str = item1[i];
                if (Array.IndexOf(array, str) < 0) return false;
            }
            return true;
        }
        #endregion
    }
}
