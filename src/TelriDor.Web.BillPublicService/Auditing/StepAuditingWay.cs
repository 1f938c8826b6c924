/*
 * Applies one step-based audit action to a bill inside a single transaction. Auditing first
 * records the operator's approval or rejection at the lowest level present. When the settings make
 * the maker an automatic auditor, it then records the maker's approval at successive levels. If
 * either stage wrote anything, the bill's overall status is recomputed from the steps still
 * pending. The shared input field carries bill and step details into the messages each stage
 * sends, and any exception rolls the whole action back.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Auditing
{
    [IocServiceNamedAttribute("StepAuditingWay")]
    public class StepAuditingWay : BillAuditingWay, IBillAuditingWay, ITransientDependency
    {
        private AuditingMessage sendMessage = new AuditingMessage();
        /// <summary>
        /// Message parameters shared by every stage of one Auditing call. Each stage overwrites
        /// only the fields it needs before sending, so values such as Maker or NextBillAuditStepID
        /// set by an earlier stage remain for later messages.
        /// </summary>
        private AuditingMessageParams input = new AuditingMessageParams();
        public StepAuditingWay(IBillAuditingActionSettings auditingActionSettings,
            ITelriDorSession session, IDbContextFactory factory,
            IBillAuditingDomainService domainService)
            : base(auditingActionSettings, session, factory, domainService)
        {
        }

        private IList<AuditingParsonEntity> queryTempData { get; set; }

        public override AuditingWayResultData Auditing(AuditingWayParams pars)
        {
            AuditingWayResultData data = new AuditingWayResultData();
            data.Code = "FAILURE";
            using (IDbContext dbConn =
                dbFactory.CreateModuleConn_Bill(session.TenantId, ComponentInBill.Auditing))
            {
                // Event inserts, step updates and messages all use this connection, so a failure
                // anywhere undoes every write of the action.
                dbConn.BeginTransaction();
                try
                {
                    bool operatorFlag = false;
                    if (pars.OperatorID > 0)
                    {
                        operatorFlag = operatorAudit(dbConn, pars);
                    }
                    bool makerFlag = false;
                    // The maker stage runs only for an approval by someone other than the maker.
                    // Because operatorAudit sets AuditStatus to 3 on a rejection, a rejected bill
                    // never reaches it.
                    if (actionSettings.EqMakerAsAutoAudit &&
                        pars.AuditStatus == 1 && pars.Maker != pars.OperatorID)
                    {
                        makerFlag = makerAudit(dbConn, pars);
                    }

                    #region 审核状态

                    // The bill status is recomputed only when some step was written; otherwise
                    // IfAudit is left as AuditingWayResultData created it.
                    if (operatorFlag || makerFlag)
                    {
                        data.IfAudit = AuditingStatusUpdate(dbConn, pars.AuditStatus);
                    }

                    #endregion
                    input.BillNumberID = pars.BillNumberID;
                    input.BillType = (int)pars.BillType;
                    // Only a bill that has passed every level sends the final pass message here,
                    // and Maker is filled in when the maker stage contributed.
                    if (data.IfAudit == IfAuditStatus.AuditedPass)
                    {
                        if (makerFlag)
                        {
                            input.Maker = pars.Maker;
                        }
                        input.StepStatus = Auditing_StepStatus.AllPass;
                        sendMessage.AuditingSendMessage(dbConn, input, AuditingTypeWithMsg.AuditedPass);
                    }

                    dbConn.Commit();
                    data.Success("");
                    return data;
                }
                catch(CustomRootException e)
                {
                    dbConn.Rollback();
                    Log.Info(e.Msg); 
                    data.Code = e.CodeStr;
                    data.Msg = e.Msg;
                    // On failure, the returned status is the bill's status as held in Entity,
                    // since this action's writes were rolled back.
                    data.IfAudit = (IfAuditStatus)this.Entity.IfAudit;
                    return data;
                }
                catch (Exception e)
                {
                    dbConn.Rollback();
                    Log.Error(e); 
                    data.Code = "ERROR";
                    data.Msg = e.Message;
                    data.IfAudit = (IfAuditStatus)this.Entity.IfAudit;
                    return data;
                }
            }
        }

        #region 审核状态处理

        /// <summary>
        /// Derives the bill status from the action. Approval (1) gives WaitAudit while some step of
        /// this audit is still pending, and AuditedPass once none remains. Any other value,
        /// including the 3 set on rejection, gives TurnDown. The next step id, 0 when none, is
        /// passed to the base update with IfSupreme false.
        /// </summary>
        private IfAuditStatus AuditingStatusUpdate(IDbContext dbConn, int auditStatus)
        {
            int nextBillAuditStepID = 0;
            IfAuditStatus ifAuditStatus = IfAuditStatus.WaitAudit;
            if (auditStatus == 1)
            {
                // This runs after the step rows were updated in the same transaction, so it sees
                // the step statuses written by this action.
                nextBillAuditStepID = getNextAuditStepID(dbConn);
                if (nextBillAuditStepID > 0)
                {
                    ifAuditStatus = IfAuditStatus.WaitAudit;
                }
                else
                {
                    ifAuditStatus = IfAuditStatus.AuditedPass;
                }
            }
            else
            {
                ifAuditStatus = IfAuditStatus.TurnDown;
            }
            var para = new AuditingStatusUpdateParams();
            para.BillnumberID = this.Entity.BillNumberID;
            para.BillType = this.Entity.BillType;
            para.BillAuditID = this.Entity.BillAuditID;            
            para.IfSupreme = false;
            para.IfAuditStatus = ifAuditStatus;
            para.NextBillAuditStepID = nextBillAuditStepID;
            base.AuditingStatusUpdate(dbConn, para);
            return ifAuditStatus;
        }
        #endregion

        #region 操作人审核
        /// <summary>
        /// Records the operator's decision at the lowest auditing level in the list and returns
        /// true. A missing audit list, an operator not at that level, or one already listed in
        /// AuditEIDS throws, which rolls back the whole action.
        /// </summary>
        private bool operatorAudit(IDbContext dbConn, AuditingWayParams pars)
        {
            int operatorID = pars.OperatorID;
            int auditStatus = pars.AuditStatus;
            if (operatorID <= 0) return false;
            var ons = domainService;
            var list = ons.QueryBillAuditingParson(dbConn, new AuditQueryParamsDto()
            {
                BillnumberID = pars.BillNumberID,
                BillType = pars.BillType
            }) ?? new List<AuditingParsonEntity>();
            if (list.Count <= 0)
            {
                throw new EnCodeException("NotAuditData", "审核数据不存在");
            }
            List<int> levelList = list.Select(selector => selector.AuditingLevel).Distinct().ToList();
            levelList.Sort();
            int minLevel = levelList.Min();
            var entity = list.Where(pre => pre.AuditingLevel == minLevel).ToList();
            AuditingParsonEntity pars2 = entity.Find(match => match.EID == operatorID);
            if (pars2 == null)
            {
                throw new EnCodeException("NotAuditPerson", "当前层级无审核人数据");
            }
            // AuditEIDS is treated as the comma-separated ids already recorded for this step, and
            // a repeat by the same operator is refused.
            IList<string> eids = (pars2.AuditEIDS ?? "").SplitRemoveEmpty(',');
            if (eids.IndexOf(operatorID.ToString()) >= 0)
            {
                throw new EnCodeException("NotNeedAudit", "当前审核人已经审核");
            }
            Auditing_StepStatus stepStatus = pars2.StepStatus;

            if (auditStatus == 1)
            {
                List<string> EIDList = entity.Select(item => item.EID.ToString()).ToList();
                eids.Add(operatorID.ToString());
                // PassType 1 needs every member of the level: the step is AllPass only when Eq
                // finds that the level's ids match the audited ids, now including this operator,
                // and Part otherwise. For example, members 7 and 9 with AuditEIDS 7 and operator 9
                // give 7,9 on both sides. PassType 0 passes the step on the first approval, and
                // other values keep the stored status.
                if (pars2.PassType == 1)
                {
                    stepStatus = Eq(EIDList, eids) ? Auditing_StepStatus.AllPass :
                        Auditing_StepStatus.Part;
                }
                else if (pars2.PassType == 0)
                {
                    stepStatus = Auditing_StepStatus.AllPass;
                }
            }
            else
            {
                stepStatus = Auditing_StepStatus.TurnDown;
                // Rejection is written as status 3 on the event and flows back to Auditing through
                // pars, where it blocks the maker stage and makes the bill TurnDown.
                pars.AuditStatus = 3;
            }

            Bill_AuditingEventEntity eventEntity = new Bill_AuditingEventEntity()
            {
                BillType = pars2.BillType,
                BillNumberID = pars2.BillNumberID,
                AuditEID = operatorID,
                BillAuditID = pars2.BillAuditID,
                BillAuditStepID = pars2.BillAuditStepID,
                AuditingExplain = pars.AuditExplain,
                AudtingTime = DateTime.Now,
                AuditingStatus = pars.AuditStatus,
                IsSupreme = 0,
                AuditingLevel = pars2.AuditingLevel,
                HandleType = pars.HandleType,
                AuditingID = pars2.AuditingID
            };
            domainService.InsertAuditingEvent(dbConn, eventEntity);
            UpdateStepStatusParams stepStatusParams = new UpdateStepStatusParams()
            {
                AuditEID = pars2.EID,
                BillAuditID = pars2.BillAuditID,
                BillAuditStepID = pars2.BillAuditStepID,
                BillnumberID = pars2.BillNumberID,
                BillType= pars2.BillType,
                StepStatus= stepStatus
            };
            UpdateStepStatus(dbConn, stepStatusParams);

            input.BillNumberID = pars.BillNumberID;
            input.BillType = (int)pars.BillType;
            input.StepStatus = stepStatus;
            // The next pending step is read after the update, so the message reflects this
            // decision; a Part result sends no message.
            input.NextBillAuditStepID = getNextAuditStepID(dbConn);

            if (stepStatus == Auditing_StepStatus.AllPass)
            {
                sendMessage.AuditingSendMessage(dbConn, input, AuditingTypeWithMsg.AuditedPass);
            }
            if (stepStatus == Auditing_StepStatus.TurnDown)
            {
                sendMessage.AuditingSendMessage(dbConn, input, AuditingTypeWithMsg.AuditTurnDown);
            }
            return true;
        }
        #endregion

        #region 制单人审核

        /// <summary>
        /// Outcome of the maker's turn at one level: Yes passed the level, Part recorded an
        /// approval that leaves the level open, and Not recorded nothing.
        /// </summary>
        private enum MakerAuditStatus
        {
            Yes, Not, Part
        }

        /// <summary>
        /// Walks the levels in ascending order and lets the maker approve each in turn. It stops at
        /// the first level where the maker is not a member or has already audited, or where the
        /// approval leaves the level only partly passed. For example, with levels 1, 2 and 3, where
        /// the maker fully passes level 1 but is absent from level 2, only level 1 is written and
        /// true is returned.
        /// </summary>
        private bool makerAudit(IDbContext dbConn, AuditingWayParams pars)
        {
            int maker = pars.Maker;
            if (maker <= 0) return false;
            int auditStatus = pars.AuditStatus;
            // A status of 0 is not treated as a decision, so nothing is recorded.
            if (auditStatus == 0) return false;
            var list = domainService.QueryBillAuditingParson(dbConn,
                    new AuditQueryParamsDto() { BillnumberID = pars.BillNumberID,
                        BillType = pars.BillType }) ?? new List<AuditingParsonEntity>();
            if (list.Count <= 0) return false;
            List<int> levelList = list.Select(selector => selector.AuditingLevel).Distinct().ToList();
            levelList.Sort();
            int count = 0;
            input.BillNumberID = pars.BillNumberID;
            input.BillType = (int)pars.BillType;
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (int level in levelList)
            {
                var entity = list.Where(pre => pre.AuditingLevel == level).ToList();
                var status = makerAudit(dbConn, entity, pars);
                if (status == MakerAuditStatus.Part || status == MakerAuditStatus.Yes)
                {
                    count++;
                }
                if (status == MakerAuditStatus.Not ||
                    status == MakerAuditStatus.Part) break;
            }
            // Returns true when at least one level got a maker event, which is what makes Auditing
            // recompute the bill status.
            return count > 0;
        }

        private MakerAuditStatus makerAudit(IDbContext dbConn,
            List<AuditingParsonEntity> entity, AuditingWayParams pars)
        {
            int maker = pars.Maker;
            AuditingParsonEntity pars2 = entity.Find(match => match.EID == maker);
            if (pars2 == null) return MakerAuditStatus.Not;
            List<string> EIDList = entity.Select(item => item.EID.ToString()).ToList();
            IList<string> eids = (pars2.AuditEIDS ?? "").SplitRemoveEmpty(',');
            // A maker already listed in AuditEIDS for this step is not recorded again.
            if (eids.Contains(maker.ToString())) return MakerAuditStatus.Not;
            eids.Add(maker.ToString());
            Auditing_StepStatus stepStatus = pars2.StepStatus;

            if (pars2.PassType == 1)
            {
                stepStatus = Eq(EIDList, eids) ? Auditing_StepStatus.AllPass :
                    Auditing_StepStatus.Part;
            }
            else if (pars2.PassType == 0)
            {
                stepStatus = Auditing_StepStatus.AllPass;
            }

            // HandleType is fixed at 3 for maker events, unlike operator events, which take it
            // from the request; the explanation comes from MakerExplain.
            Bill_AuditingEventEntity eventEntity = new Bill_AuditingEventEntity()
            {
                BillType = pars2.BillType,
                BillNumberID = pars2.BillNumberID,
                AuditEID = maker,
                BillAuditID = pars2.BillAuditID,
                BillAuditStepID = pars2.BillAuditStepID,
                AuditingExplain = pars.MakerExplain,
                AudtingTime = DateTime.Now,
                AuditingStatus = pars.AuditStatus,
                IsSupreme = 0,
                AuditingLevel = pars2.AuditingLevel,
                HandleType = 3,
                AuditingID = pars2.AuditingID
            };
            domainService.InsertAuditingEvent(dbConn, eventEntity);
            UpdateStepStatusParams stepStatusParams = new UpdateStepStatusParams()
            {
                AuditEID = pars2.EID,
                BillAuditID = pars2.BillAuditID,
                BillAuditStepID = pars2.BillAuditStepID,
                BillnumberID = pars2.BillNumberID,
                BillType = pars2.BillType,
                StepStatus = stepStatus
            };
            UpdateStepStatus(dbConn, stepStatusParams);
            if (stepStatus == Auditing_StepStatus.AllPass)
            {
                input.BillNumberID = pars.BillNumberID;
                input.BillType = (int)pars.BillType;
                input.Maker = pars.Maker;
                input.StepStatus = Auditing_StepStatus.AllPass;
                input.NextBillAuditStepID = getNextAuditStepID(dbConn);
                // With no pending step left, the message receives -1 instead of 0 as the next step
                // id.
                if(input.NextBillAuditStepID == 0)
                {
                    input.NextBillAuditStepID = -1;
                }
                sendMessage.AuditingSendMessage(dbConn, input, AuditingTypeWithMsg.AuditedPass);
                return MakerAuditStatus.Yes;
            }
            return MakerAuditStatus.Part;
        }
        #endregion

        /// <summary>
        /// Returns the first step of this bill's audit whose StepStatus is 0 or 2, lowest level
        /// first and then lowest step id, or 0 when none is found. It runs inside the current
        /// transaction, so it sees the uncommitted step updates.
        /// </summary>
        private int getNextAuditStepID(IDbContext dbConn)
        {
            const string sql = @"SELECT TOP 1 BillAuditStepID  
                            FROM Bill_AuditingStep 
                            WHERE BillNumberId=@billnumerid and BillType=@billtype 
                                    AND BillAuditID=@BillAuditID AND StepStatus IN(0, 2)
                            ORDER BY AuditingLevel,BillAuditStepID ";


            var pars = new SqlDbParameters();
            pars.Add("@billnumerid", this.Entity.BillNumberID);
            pars.Add("@billtype", this.Entity.BillType);
            pars.Add("@BillAuditID", this.Entity.BillAuditID);
            return dbConn.Query<int>(sql, pars, transaction: dbConn.Transaction).FirstOrDefault();
        }
    }
}
