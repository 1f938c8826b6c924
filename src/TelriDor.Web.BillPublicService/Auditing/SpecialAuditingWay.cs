/*
 * Handles the audit step for users in the top ("supreme") auditing level, letting them finish a
 * bill's approval in one step. Auditing checks that the operator or the bill's maker is in the
 * supreme list. In one transaction it then records an audit event for the operator and, when the
 * settings treat the maker as auto-auditing, for the maker too. If any event was written it sets
 * the bill's final status, sends a pass or turn-down message and commits. Any exception rolls back
 * and reports the bill's existing status.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.DealMessage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public class SpecialAuditingWay : BillAuditingWay, ISpecialAuditingWay
    {
        /// <summary>
        /// Message sender and its parameters object, kept per instance; Auditing overwrites the
        /// bill number and type on every call before sending.
        /// </summary>
        AuditingMessage sendMessage = new AuditingMessage();
        AuditingMessageParams input = new AuditingMessageParams();
        public SpecialAuditingWay(
            IBillAuditingActionSettings auditingActionSettings,
            ITelriDorSession session, IDbContextFactory factory,
            IBillAuditingDomainService domainService)
            : base(auditingActionSettings, session, factory, domainService)
        {

        }

        IList<long> QuerySupreme(long auditingID)
        {
            // Opens its own connection, separate from the transaction used in Auditing.
            using (var conn = dbFactory.CreateModuleConn_Bill(session.TenantId, TelriDor.DbConnection.ComponentInBill.Auditing))
            {
                return domainService.QuerySupreme(conn, auditingID);
            }
        }

        bool makerAuditing(
            IDbContext dbConn,
            IList<long> supremeItems,
            AuditingWayParams pars
        )
        {
            // A maker event is written only for a positive maker ID, a non-zero status and a maker
            // found in the supreme list.
            if (pars.Maker <= 0) return false;
            if (pars.AuditStatus == 0) return false;
            if (supremeItems == null) return false;
            if (supremeItems.Count == 0) return false;
            var ifExists = Array.IndexOf(supremeItems.ToArray(), pars.Maker) >= 0;
            if (!ifExists) return false;
            var auditEvent = new Bill_AuditingEventEntity();
            auditEvent.BillType = Entity.BillType;
            auditEvent.BillNumberID = Entity.BillNumberID;
            auditEvent.AuditEID = pars.Maker;
            auditEvent.BillAuditID = Entity.BillAuditID;
            // Events are stamped with the entity's next step, IsSupreme 1 and level 0 to mark a
            // top-level approval.
            auditEvent.BillAuditStepID = Entity.NextBillAuditStepID;
            auditEvent.AuditingExplain = pars.MakerExplain;
            auditEvent.AudtingTime = DateTime.Now;
            auditEvent.AuditingStatus = pars.AuditStatus;
            auditEvent.IsSupreme = 1;
            auditEvent.AuditingLevel = 0;
            auditEvent.HandleType = pars.HandleType;
            auditEvent.AuditingID = Entity.AuditingID;
            domainService.InsertAuditingEvent(dbConn, auditEvent);
            return true;
        }

        bool OperatorAuditing(
            IDbContext dbConn,
            IList<long> supremeItems,
            AuditingWayParams pars
        )
        {
            // Unlike the maker, an operator ID of 0 is accepted; only negative IDs are rejected.
            if (pars.OperatorID < 0) return false;
            if (supremeItems == null) return false;
            if (supremeItems.Count == 0) return false;
            var ifExists = Array.IndexOf(supremeItems.ToArray(), pars.OperatorID) >= 0;
            if (!ifExists) return false;
            // A zero status from the operator is recorded as a turn-down.
            if (pars.AuditStatus == 0)
            {
                pars.AuditStatus = (int)Models.Auditing.IfAuditStatus.TurnDown;
            }
            var auditEvent = new Bill_AuditingEventEntity();
            auditEvent.BillType = Entity.BillType;
            auditEvent.BillNumberID = Entity.BillNumberID;
            auditEvent.AuditEID = pars.OperatorID;
            auditEvent.BillAuditID = Entity.BillAuditID;
            auditEvent.BillAuditStepID = Entity.NextBillAuditStepID;
            auditEvent.AuditingExplain = pars.AuditExplain;
            auditEvent.AudtingTime = DateTime.Now;
            auditEvent.AuditingStatus = pars.AuditStatus;
            auditEvent.IsSupreme = 1;
            auditEvent.AuditingLevel = 0;
            auditEvent.HandleType = pars.HandleType;
            auditEvent.AuditingID = Entity.AuditingID;
            domainService.InsertAuditingEvent(dbConn, auditEvent);
            return true;
        }

        public override AuditingWayResultData Auditing(AuditingWayParams pars)
        {
            AuditingWayResultData result = new AuditingWayResultData();
            result.Code = "FAILURE";
            IList<long> supremeItems = QuerySupreme(Entity.AuditingID); //获取最上层审批步骤列表  
            //首先验证操作或者制单的审核者是否在最上层列表中
            if (supremeItems == null) supremeItems = new List<long>();
            // Fails early, without opening a transaction, when neither the operator nor the maker
            // can approve at the top level.
            if (supremeItems.IndexOf(pars.OperatorID) < 0 &&
                supremeItems.IndexOf(pars.Maker) < 0)
                return result;
            using (var conn = dbFactory.CreateModuleConn_Bill(session.TenantId, TelriDor.DbConnection.ComponentInBill.Auditing))
            {
                conn.BeginTransaction();
                try
                {
                    var oopAudit = OperatorAuditing(conn, supremeItems, pars);
                    bool hasmAudit = false;
                    // The maker event is added only when the setting is on and the maker is a
                    // different person, so one user never gets two events for the same step.
                    if (actionSettings.EqMakerAsAutoAudit && pars.OperatorID != pars.Maker)
                    {
                        hasmAudit = makerAuditing(conn, supremeItems, pars);
                    }
                    // When no event was written nothing is committed and the code stays FAILURE.
                    if (hasmAudit || oopAudit)
                    {
                        var input = new AuditingStatusUpdateParams();
                        input.BillnumberID = pars.BillNumberID;
                        input.BillType = pars.BillType;
                        input.BillAuditID = Entity.BillAuditID;
                        // NextBillAuditStepID 0 with IfSupreme true ends the audit flow for this
                        // bill.
                        input.NextBillAuditStepID = 0;
                        input.IfSupreme = true;
                        // Any status other than AuditedPass, including zero, is applied as a
                        // turn-down.
                        if (pars.AuditStatus == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                        {
                            input.IfAuditStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass;
                            result.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass;
                        }
                        else
                        {
                            input.IfAuditStatus = Models.Auditing.IfAuditStatus.TurnDown;
                            result.IfAudit = Models.Auditing.IfAuditStatus.TurnDown;
                        }



                        // The status update and the message both use conn, so they commit or roll
                        // back together with the events.
                        AuditingStatusUpdate(conn, input);

                        //发送审核结果消息
                        this.input.BillNumberID = pars.BillNumberID;
                        this.input.BillType = (int)pars.BillType;
                        if (pars.AuditStatus == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                        {
                            sendMessage.AuditingSendMessage(conn, this.input, AuditingTypeWithMsg.AuditedPass);
                        }
                        else
                        {
                            sendMessage.AuditingSendMessage(conn, this.input, AuditingTypeWithMsg.AuditTurnDown);
                        }

                        conn.Commit();
                        result.Code = "SUCCESS";
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    this.Log.Error(ex);
                    conn.Rollback();
                    result.Code = "ERROR";
                    // On error the result reports the entity's unchanged IfAudit value rather than
                    // the requested status.
                    result.IfAudit = (Models.Auditing.IfAuditStatus)Entity.IfAudit;
                    return result;
                }

            }
        }
    }
}
