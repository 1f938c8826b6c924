/*
 * Records a countersign bill audit in which the approvers listed for a step may sign in any order.
 * Auditing opens a tenant bill-module transaction and records the operator's own decision through
 * OperatorAuditing. When the maker-equals-approver auto-pass setting is on and a pass comes from
 * someone other than the maker, it also tries MakerAuditing for InOrOut 1 and then for InOrOut 0.
 * Each of these paths that writes stores an audit event and a step status, and leaves that status
 * in SendStepStatus for the message sent afterwards. If any path wrote, AuditingStatusUpdate sets
 * the bill's overall state, and any error rolls back the transaction and becomes a result code
 * rather than an exception.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using System.Collections.Generic;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Data;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 任意顺序会签审批
    /// </summary>
    [IocServiceNamed("DisorderAuditingWay")]
    public class DisorderAuditingWay : BillAuditingWay, ITransientDependency
    {
        /// <summary>
        /// Holds the step status written by the most recent OperatorAuditing or MakerAuditing call,
        /// so Auditing can pass it into the message parameters; it stays None if neither path
        /// wrote.
        /// </summary>
        private Auditing_StepStatus SendStepStatus = Auditing_StepStatus.None;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="auditingActionSettings"></param>
        /// <param name="session"></param>
        /// <param name="factory"></param>
        /// <param name="domainService"></param>
        public DisorderAuditingWay(IBillAuditingActionSettings auditingActionSettings, ITelriDorSession session,
            IDbContextFactory factory, IBillAuditingDomainService domainService) : base(auditingActionSettings, session,
            factory, domainService)
        {
        }

        /// <summary>
        /// Writes an automatic audit for the bill's maker on the approver rows with the given
        /// InOrOut. It returns false and writes nothing when there is no maker, no decision, no
        /// approver rows, no row for the maker at that InOrOut, or when the maker has already
        /// signed.
        /// </summary>
        private bool MakerAuditing(IDbContext dbConn, AuditingWayParams pars,int inOrOut)
        {
            if (pars.Maker <= 0)
                return false;
            if (pars.AuditStatus == 0)
                return false;
            IList<AuditingParsonEntity> pars1 = domainService.QueryBillAuditingParson(dbConn, new AuditQueryParamsDto
            {
                BillnumberID = pars.BillNumberID,
                BillType = pars.BillType
            }) ?? new List<AuditingParsonEntity>();
            if (pars1.Count <= 0)
                return false;
            if (UseInOrOut)
            {
                // While in/out auditing is on, a call for InOrOut 0 is refused as long as any
                // approver row still has InOrOut 1.
                if (inOrOut == 0 && pars1.ToList().Exists(pre => pre.InOrOut == 1))
                {
                    return false;
                }
            }
            // This is set on the shared pars object, so it is still there for the second
            // MakerAuditing call and takes priority over AuditExplain at the event below.
            pars.MakerExplain = "启用了“制单人同审核人相同单据自动审核通过”，系统自动审核通过";
            var rowDatas =
                pars1.Where(pre => pre.EID == pars.Maker && pre.InOrOut == inOrOut)
                    .ToList() ??
                new List<AuditingParsonEntity>();
            if (rowDatas.Count <= 0)
                return false;
            // If the maker appears in several matching rows, only the first is used.
            AuditingParsonEntity rowData = rowDatas.FirstOrDefault();
            // AuditEIDS is the comma-separated list of people who have already signed this step.
            // For example, with AuditEIDS "12,15" and Maker 15, the method returns false.
            IList<string> splitRemoveEmpty = (rowData.AuditEIDS ?? "").SplitRemoveEmpty(',');
            if (splitRemoveEmpty.IndexOf(pars.Maker.ToString()) >= 0)
                return false;
            Bill_AuditingEventEntity entity = new Bill_AuditingEventEntity();
            entity.BillType = rowData.BillType;
            entity.BillNumberID = rowData.BillNumberID;
            entity.AuditEID = pars.Maker;
            entity.BillAuditID = rowData.BillAuditID;
            entity.BillAuditStepID = rowData.BillAuditStepID;
            entity.AuditingExplain = pars.MakerExplain.ToValueOfDefault(pars.AuditExplain);
            entity.AudtingTime = DateTime.Now;
            entity.AuditingStatus = pars.AuditStatus;
            entity.IsSupreme = 0;
            entity.AuditingLevel = rowData.AuditingLevel;
            entity.HandleType = pars.HandleType;
            entity.AuditingID = rowData.AuditingID;
            domainService.InsertAuditingEvent(dbConn, entity);
            var auditing_StepStatus = rowData.StepStatus;
            // With step approvers 12, 15 and 20, AuditEIDS "12,15" and Maker 20, result is
            // [12,15,20] and is compared by Eq with the step's EIDs [12,15,20]. If Eq holds, the
            // step becomes AllPass; otherwise it becomes Part. With PassType 0, a single pass is
            // enough for AllPass.
            if (pars.AuditStatus == 1)
            {
                var result = splitRemoveEmpty.ToList();
                result.Add(pars.Maker.ToString());
                var newResults =
                    pars1
                        .Where(
                            pre =>
                                pre.AuditingStepID == rowData.AuditingStepID && pre.AuditingID == rowData.AuditingID)
                        .Select(selector => selector.EID.ToString())
                        .ToList();
                if ((rowData.PassType == 1 && Eq(result, newResults)) || rowData.PassType == 0)
                {
                    auditing_StepStatus = Auditing_StepStatus.AllPass;
                }
                else
                {
                    auditing_StepStatus = Auditing_StepStatus.Part;
                }
            }
            else
            {
                // Any status other than 1 turns the whole step down.
                auditing_StepStatus = Auditing_StepStatus.TurnDown;
            }
            UpdateStepStatusParams updateStepParams = new UpdateStepStatusParams();
            updateStepParams.AuditEID = pars.Maker;
            updateStepParams.BillAuditID = rowData.BillAuditID;
            updateStepParams.BillAuditStepID = rowData.BillAuditStepID;
            updateStepParams.BillnumberID = rowData.BillNumberID;
            updateStepParams.BillType = rowData.BillType;
            updateStepParams.StepStatus = auditing_StepStatus;
            UpdateStepStatus(dbConn, updateStepParams);
            // Published so Auditing can send it with the message.
            SendStepStatus = auditing_StepStatus;
            return true;
        }

        /// <summary>
        /// 是否启用按入库出库审核
        /// </summary>
        private bool UseInOrOut
        {
            // Entity comes from the base class; in/out ordering applies only when its InOrOut is
            // 1.
            get { return Entity.InOrOut == 1; }
        }
        
        /// <summary>
        /// Records the current operator's decision. Unlike MakerAuditing, problems throw
        /// EnCodeException, which Auditing turns into a rollback and a result code. It returns
        /// false only when there is no operator.
        /// </summary>
        private bool OperatorAuditing(IDbContext dbConn, AuditingWayParams pars)
        {
            int inOrOut = 0;
            if (pars.OperatorID <= 0)
                return false;
            IList<AuditingParsonEntity> pars1 = domainService.QueryBillAuditingParson(dbConn, new AuditQueryParamsDto
            {
                BillnumberID = pars.BillNumberID,
                BillType = pars.BillType
            }) ?? new List<AuditingParsonEntity>();
            if (pars1.Count <= 0)
            {
                throw new EnCodeException("NotAuditData", "当前单据不存在审核人数据");
            }
            if (UseInOrOut)
            {
                // The operator is matched against the InOrOut 1 rows while any such row exists,
                // and against the 0 rows after that.
                inOrOut = pars1.ToList().Exists(pre => pre.InOrOut == 1) ? 1 : 0;
            }
            var rowDatas =
                pars1.Where(pre => pre.EID == pars.OperatorID && pre.InOrOut == inOrOut)
                    .ToList() ??
                new List<AuditingParsonEntity>();
            if (rowDatas.Count <= 0)
            {
                throw new EnCodeException("NotAuditPerson",
                    "此单据审核类型为“会签审批”原因可能如下：\n\n1) 您没有审核此类单据的权限\n" +
                    "2) 此单据不满足您所在级别的审核原因\n3) 本级审核已完成，不可重复审核！\n4) 启用了出入库审核，还没有到您审核的级数！");
            }
            AuditingParsonEntity rowData = rowDatas.FirstOrDefault();
            IList<string> splitRemoveEmpty = (rowData.AuditEIDS ?? "").SplitRemoveEmpty(',');
            // A second signature by the same person on the same step is rejected.
            if (splitRemoveEmpty.IndexOf(pars.OperatorID.ToString()) >= 0)
            {
                throw new EnCodeException("NotNeedAudit", "当前审核人已经审核");
            }
            // An undecided status is recorded as a turn-down (3). Because pars is changed here,
            // Auditing's later checks also see 3.
            if (pars.AuditStatus == 0)
            {
                pars.AuditStatus = 3;
            }
            Bill_AuditingEventEntity entity = new Bill_AuditingEventEntity();
            entity.BillType = rowData.BillType;
            entity.BillNumberID = rowData.BillNumberID;
            entity.AuditEID = pars.OperatorID;
            entity.BillAuditID = rowData.BillAuditID;
            entity.BillAuditStepID = rowData.BillAuditStepID;
            entity.AuditingExplain = pars.AuditExplain;
            entity.AudtingTime = DateTime.Now;
            entity.AuditingStatus = pars.AuditStatus;
            entity.IsSupreme = 0;
            entity.AuditingLevel = rowData.AuditingLevel;
            entity.HandleType = pars.HandleType;
            entity.AuditingID = rowData.AuditingID;
            domainService.InsertAuditingEvent(dbConn, entity);
            // Defaults to Part, so a pass that does not complete the step is left as partial.
            Auditing_StepStatus auditing_StepStatus = Auditing_StepStatus.Part;
            if (pars.AuditStatus == 1)
            {
                var result = splitRemoveEmpty.ToList();
                result.Add(pars.OperatorID.ToString());
                var newResults =
                    pars1
                        .Where(
                            pre =>
                                pre.AuditingStepID == rowData.AuditingStepID && pre.AuditingID == rowData.AuditingID)
                        .Select(selector => selector.EID.ToString())
                        .ToList();
                // This uses the same completion rule as MakerAuditing: for PassType 1, the signers
                // plus the operator must match every EID of this step.
                if ((rowData.PassType == 1 && Eq(result, newResults)) || rowData.PassType == 0)
                {
                    auditing_StepStatus = Auditing_StepStatus.AllPass;
                }
            }
            else
            {
                auditing_StepStatus = Auditing_StepStatus.TurnDown;
            }
            UpdateStepStatusParams updateStepParams = new UpdateStepStatusParams();
            updateStepParams.AuditEID = pars.OperatorID;
            updateStepParams.BillAuditID = rowData.BillAuditID;
            updateStepParams.BillAuditStepID = rowData.BillAuditStepID;
            updateStepParams.BillnumberID = rowData.BillNumberID;
            updateStepParams.BillType = rowData.BillType;
            updateStepParams.StepStatus = auditing_StepStatus;
            UpdateStepStatus(dbConn, updateStepParams);
            SendStepStatus = auditing_StepStatus;
            return true;
        }

        /// <summary>
        /// Computes the bill-level state after a step write. On a pass, it waits if
        /// getNextAuditStepID still finds an unfinished step (ID &gt; 0), and counts as fully
        /// passed when that lookup returns 0. Any other status is a turn-down with next step 0. It
        /// must run after UpdateStepStatus in the same transaction so the lookup sees the step that
        /// was just changed.
        /// </summary>
        private IfAuditStatus AuditingStatusUpdate(IDbContext dbConn, int auditStatus)
        {
            int nextAuditStepID = 0;
            IfAuditStatus ifAuditStatus = IfAuditStatus.WaitAudit;
            if (auditStatus == 1)
            {
                nextAuditStepID = getNextAuditStepID(dbConn);
                if (nextAuditStepID > 0)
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
            AuditingStatusUpdateParams statusUpdateParams = new AuditingStatusUpdateParams();
            statusUpdateParams.BillnumberID = Entity.BillNumberID;
            statusUpdateParams.BillType = Entity.BillType;
            statusUpdateParams.BillAuditID = Entity.BillAuditID;
            statusUpdateParams.IfSupreme = false;
            statusUpdateParams.IfAuditStatus = ifAuditStatus;
            statusUpdateParams.NextBillAuditStepID = nextAuditStepID;
            base.AuditingStatusUpdate(dbConn, statusUpdateParams);
            return ifAuditStatus;
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public override AuditingWayResultData Auditing(AuditingWayParams pars)
        {
            AuditingWayResultData result = new AuditingWayResultData();
            var auditingMessage = new AuditingMessage();
            var sendMessageParams = new AuditingMessageParams();
            sendMessageParams.BillNumberID = pars.BillNumberID;
            sendMessageParams.BillType = (int) pars.BillType;
            sendMessageParams.StepStatus = Auditing_StepStatus.None;
            // Stays FAILURE unless the try block reaches Success or a catch replaces it.
            result.Code = "FAILURE";
            // All writes and the message send share this connection's transaction, so a failure
            // undoes all of them together.
            using (IDbContext dbConn = dbFactory.CreateModuleConn_Bill(session.TenantId))
            {
                dbConn.BeginTransaction();
                try
                {
                    bool operatorAuditing = false;
                    if (pars.OperatorID > 0)
                    {
                        operatorAuditing = OperatorAuditing(dbConn, pars);
                    }
                    bool makerAuditing = false;
                    bool makerAuditing2 = false;
                    // The maker is auto-audited only on a pass by a different person. InOrOut 1 is
                    // tried before 0, and each call may write on its own. Because this runs after
                    // OperatorAuditing, SendStepStatus ends up holding the maker's status if a
                    // maker write happened.
                    if (actionSettings.EqMakerAsAutoAudit && pars.AuditStatus == 1 && !(pars.Maker == pars.OperatorID))
                    {
                        makerAuditing = MakerAuditing(dbConn, pars,1);
                        makerAuditing2 = MakerAuditing(dbConn, pars,0);
                    }
                    // The bill state is recalculated only when some path wrote; otherwise
                    // result.IfAudit keeps its default.
                    if (makerAuditing || makerAuditing2 || operatorAuditing)
                    {
                        result.IfAudit = AuditingStatusUpdate(dbConn, pars.AuditStatus);
                    }
                    // The message is sent even when nothing was written, in which case its
                    // StepStatus is still None.
                    sendMessageParams.StepStatus = SendStepStatus;
                    // Pass or turn-down is chosen from pars.AuditStatus, which may already have
                    // been changed from 0 to 3 by OperatorAuditing.
                    if (pars.AuditStatus == 1)
                    {
                        auditingMessage.AuditingSendMessage(dbConn, sendMessageParams, AuditingTypeWithMsg.AuditedPass);
                    }
                    else
                    {
                        auditingMessage.AuditingSendMessage(dbConn, sendMessageParams,
                            AuditingTypeWithMsg.AuditTurnDown);
                    }
                    // The commit happens only after the message call, so a failure while sending
                    // also rolls back the audit records.
                    dbConn.Commit();
                    result.Success();
                    return result;
                }
                catch (CustomRootException e)
                {
                    // Business exceptions carry a code and text that are returned to the caller
                    // and logged at info level only.
                    dbConn.Rollback();
                    Log.Info(e.Msg);
                    result.Code = e.CodeStr;
                    result.Msg = e.Msg;
                    return result;
                }
                catch (Exception e)
                {
                    // Unexpected errors are logged in full and reported with the code ERROR and
                    // the exception message.
                    dbConn.Rollback();
                    Log.Error(e);
                    result.Code = "ERROR";
                    result.Msg = e.Message;
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the lowest BillAuditStepID of this bill's audit whose StepStatus is still 0 or
        /// 2, or 0 when FirstOrDefault finds none. It runs inside the open transaction so it sees
        /// step updates made earlier in the same call.
        /// </summary>
        private int getNextAuditStepID(IDbContext dbConn)
        {
            string sql = @"SELECT TOP 1 BillAuditStepID  
                            FROM Bill_AuditingStep 
                            WHERE BillNumberId=@billnumerid and BillType=@billtype 
                                    AND BillAuditID=@BillAuditID AND StepStatus IN(0, 2)
                            ORDER BY  BillAuditStepID ";
            SqlDbParameters sqlParams = new SqlDbParameters();
            sqlParams.Add("@billnumerid", Entity.BillNumberID);
            sqlParams.Add("@billtype", Entity.BillType);
            sqlParams.Add("@BillAuditID", Entity.BillAuditID);
            return dbConn.Query<int>(sql, sqlParams, dbConn.Transaction).FirstOrDefault();
        }
    }
}
