/*
 * Builds and stores in-app notices about a bill's approval flow, keyed by bill number ID and bill
 * type, and optionally pushes them to the WLT push service. AuditingSendMessage and
 * ReverseAuditingSendMessage are the entry points; they first check a global on/off switch and
 * then ask the Get*Message builders for a message text and a comma-separated list of employee IDs.
 * The builders query the approval tables, mostly inside the caller's transaction, to decide who is
 * told. MessageInfo.SendMessage then writes each message through a stored procedure on its own
 * connection and hands it to the push step.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BillPublicService.DealMessage
{
    /// <summary>
    /// 单据提交审核消息处理类
    /// </summary>
    public class AuditingMessage
    {
        /// <summary>
        /// 发送单据审核消息到调用处
        /// </summary>
        public void AuditingSendMessage(IDbContext dbConn, AuditingMessageParams input, AuditingTypeWithMsg type)
        {
            // Reads the switch on a separate connection, so when it is off nothing else, including
            // no approval-table query, runs.
            bool IsSendMessage = IsStartSendMessage(); //是否开启消息提醒功能

            if (IsSendMessage)
            {
                #region 往提交审核的人发送消息
                MessageInfo service = new MessageInfo();
                MessageParams message = new MessageParams();
                // The builder already chooses text and recipients for the case; this method only
                // adds sender, time and bill keys.
                message = GetAuditingMessage(dbConn, input, type);
                // Builders return empty text or recipients when nobody should be told, for example
                // after a non-final pass that has no next auditor; such messages are dropped.
                if (message.Recipients != "" && message.Recipients != null && message.Message != "" && message.Message != null)
                {
                    message.MessageType = 1;
                    // A positive Maker means the action came from a client that passes its own
                    // operator ID; otherwise the signed-in session user is the sender.
                    if (input.Maker > 0)
                    {
                        message.Sender = input.Maker;
                    }
                    else
                    {
                        message.Sender = SessionManager.EID;
                    }
                    message.SendTime = DateTime.Now;
                    message.BillNumberID = input.BillNumberID;
                    message.BillType = input.BillType;
                    service.SendMessage(message);
                }
                #endregion
                // This runs after the first notice has been stored, so a final pass or a turn-down
                // causes two messages: type 1 to the people in the flow and type 2 to the plan's
                // accepter.
                if (IsAuditPassed(dbConn, input.BillNumberID, input.BillType) && type == AuditingTypeWithMsg.AuditedPass) //单据已经通过最后审核发送给接收人消息
                {
                    AccepterSendMessage(dbConn, input, type);
                }
                else if (type == AuditingTypeWithMsg.AuditTurnDown) //该单据不通过审核
                {
                    AccepterSendMessage(dbConn, input, type);
                }
            }
        }

        /// <summary>
        /// 获取需要发送的审核消息数据
        /// </summary>
        public MessageParams GetAuditingMessage(IDbContext dbConn, AuditingMessageParams input, AuditingTypeWithMsg type)
        {
            string Message = string.Empty;
            string Recipients = string.Empty;
            MessageParams data = new MessageParams();
            // IsAudit is read before the type test because only a final pass goes back to the
            // maker; a non-final pass goes on to the next auditors instead.
            bool IsAudit = IsAuditPassed(dbConn, input.BillNumberID, input.BillType);
            string BillCode = GetBillCode(dbConn, input.BillNumberID, input.BillType);

            // AuditingType 0 marks internal-only approval in this code, and 1 marks external.
            // InOrOut comes from the same plan row and is combined with it below.
            int AuditingType = GetAuditingType(dbConn, input); //单据审核类型  审核类型:内部、外部
            int InOrOutAuditing = GetInOrOutAuditing(dbConn, input);
            if (type == AuditingTypeWithMsg.AuditedPass) //审核通过
            {
                if (IsAudit)
                {
                    Message = "您提交的单据编号为：" + BillCode + "审核结果为''审核通过''" ?? "";
                    //内外部审核最后一步都会通过走这个返回true
                    Recipients = GetMaker(dbConn, input.BillNumberID, input.BillType);
                }
                else //审核通过 获取下一步信息需要审核得UIDS
                {
                    // The next step is only notified when the current step is fully passed. This
                    // holds for an internal plan, or an external plan whose InOrOut is 1. Any
                    // other combination clears both fields, so the caller sends nothing.
                    if ((AuditingType == 0 || (InOrOutAuditing == 1 && AuditingType == 1)) && input.StepStatus == Auditing_StepStatus.AllPass)
                    {
                        if (input.Maker > 0)
                        {
                            // The overload taking the whole input is used here because it reads
                            // NextBillAuditStepID and Maker from the input.
                            Recipients = GetMessageReception(dbConn, input);
                            if (Recipients == "" || Recipients == null)
                            {
                                Message = "";
                            }
                            else
                            {          
                                Message = "您有单据编号为：" + BillCode + "的单据需要审核，请尽快进行审核";
                            }
                        }
                        else
                        {
                            Recipients = GetMessageReception(dbConn, input);
                            if (Recipients == "" || Recipients == null)
                            {
                                Message = "";
                            }
                            else
                            {
                                Message = "您有单据编号为：" + BillCode + "的单据需要审核，请尽快进行审核";
                            }
                        }
                    }
                    else
                    {
                        Message = "";
                        Recipients = "";
                    }
                }
            }
            else if (type == AuditingTypeWithMsg.AuditTurnDown) //审核不通过
            { 
                // A turn-down always goes back to the bill's maker, at whatever step it happens.
                Message = "您提交的单据编号为：" + BillCode + "审核结果为''不通过''" ?? "";
                Recipients = GetMaker(dbConn, input.BillNumberID, input.BillType);
            }
            else //第一步提交审核
            {
                // Any other type is treated as the first submission. The plan's supreme approvers
                // are listed first, then the current step's auditors. Example: supreme "12,15"
                // becomes "12,15,", and then "20,21" is added to give "12,15,20,21".
                Recipients = GetSupreme(dbConn, input);
                if (Recipients != "" && Recipients != null)
                {
                    // The separator is only added when a supreme list exists; C# concatenation
                    // treats a null left side as empty, so with no supreme approvers the list is
                    // just the step auditors.
                    Recipients += ",";
                }
               
                Message = "您有单据编号为：" + BillCode + "的单据需要审核，请尽快进行审核";
                Recipients += GetMessageReception(dbConn, input.BillNumberID, input.BillType);
            }
            data.Message = Message;
            data.Recipients = Recipients;
            return data;
        }
        /// <summary>
        /// 获取当前级别的最高权限人
        /// </summary>
        public string GetSupreme(IDbContext dbConn, AuditingMessageParams input)
        {
            string Recipients = string.Empty;
            // FOR XML PATH('') joins each matching EID as ",id"; STUFF then removes the leading
            // comma. With no matching rows the subquery yields NULL.
            string StrSql = @"SELECT STUFF((SELECT ','+CONVERT(VARCHAR,A.EID) FROM Sys_Auditing_Person A    
                              INNER JOIN  Bill_Auditing B ON A.AuditingID = B.AuditingID
                              WHERE B.BillNumberID = @BillNumberId AND B.BillType = @BillType AND B.IsDel = 0 and A.IsSupreme = 1 FOR XML PATH('')),1,1,'')";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", input.BillNumberID);
            dbParams.Add("@BillType", input.BillType);
            // Runs inside the caller's transaction, so rows that the caller has written but not
            // yet committed are visible.
            Recipients = dbConn.ExecuteScalar<string>(StrSql, dbParams, dbConn.Transaction);
            return Recipients;
        }

        /// <summary>
        /// 发送反审核单据的消息 给制单人
        /// </summary>
        public void ReverseAuditingSendMessage(IDbContext dbConn, AuditingMessageParams input)
        {
            bool IsSendMessage = IsStartSendMessage(); //是否开启消息提醒功能

            if (IsSendMessage)
            {
                #region 往提交审核的人发送消息
                MessageInfo service = new MessageInfo();
                MessageParams message = new MessageParams();
                message = GetReverseAuditingMessage(dbConn, input.BillNumberID, input.BillType);
                // Only null is tested here, not empty strings as in AuditingSendMessage; the
                // sender is always the session user.
                if (message.Recipients != null && message.Message != null)
                {
                    message.MessageType = 1;
                    message.Sender = SessionManager.EID;
                    message.SendTime = DateTime.Now;
                    message.BillNumberID = input.BillNumberID;
                    message.BillType = input.BillType;
                    service.SendMessage(message);
                }
                #endregion
            }
        }

        /// <summary>
        /// Builds the reverse-audit notice. The text carries the bill code, and the recipient is
        /// the bill's maker from the bill index view.
        /// </summary>
        public MessageParams GetReverseAuditingMessage(IDbContext dbConn, long BillNumberId, int BillType)
        {
            string Message = string.Empty;
            string Recipients = string.Empty;
            MessageParams data = new MessageParams();

            string BillCode = GetBillCode(dbConn, BillNumberId, BillType);

            Message = "您提交的单据编号为：" + BillCode + "审核结果为''反审核''" ?? "";
            Recipients = GetMaker(dbConn, BillNumberId, BillType);

            data.Message = Message;
            data.Recipients = Recipients;
            return data;
        }

        /// <summary>
        /// 判断是否开启需要消息提醒功能（1：开启，0：关闭）
        /// </summary>
        public bool IsStartSendMessage()
        {
            int result = 0;
            // Uses a new context from the factory rather than a caller's connection, so it can be
            // called before any transaction exists.
            using (var dbConn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Only the value 1 turns messaging on; 0 or any other value leaves it off.
                string sql = "SELECT Value FROM Sys_Userconfig WHERE ConfigName='auditmsgsend'";
                result = dbConn.ExecuteScalar<int>(sql, null);
                return result == 1 ? true : false;
            }
        }

        /// <summary>
        /// 判断单据是否已经审核通过（最后一步都审核通过）
        /// </summary>
        public bool IsAuditPassed(IDbContext dbConn, long BillNumberId, int BillType)
        {
            int result = 0;
            // IfAudit equal to 1 means the bill's live approval row (IsDel = 0) has passed its
            // last step.
            string strSql = @"SELECT  IfAudit FROM Bill_Auditing WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND IsDel=0";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", BillNumberId);
            dbParams.Add("@BillType", BillType);
            result = dbConn.ExecuteScalar<int>(strSql, dbParams, dbConn.Transaction);
            return result == 1 ? true : false;
        }

        /// <summary>
        /// 获取审核类型
        /// </summary>
        public int GetAuditingType(IDbContext dbConn, AuditingMessageParams input)
        {
            // Returns the plan's AuditingType for the bill's live approval row; callers compare it
            // with 0 for internal and treat any other value as external.
            string sql = @"SELECT A.AuditingType FROM Sys_Auditing A 
                                INNER JOIN Bill_Auditing B ON A.AuditingID = B.AuditingID AND A.BillType = B.BillType AND B.IsDel = 0
                                WHERE B.BillNumberID = @BillNumberID AND B.BillType = @BillType";

            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", input.BillNumberID);
            dbParams.Add("@BillType", input.BillType);
            return dbConn.ExecuteScalar<int>(sql, dbParams, dbConn.Transaction);
        }

        /// <summary>
        /// 获取审核进度状态
        /// </summary>
        public int StepStatus(IDbContext dbConn, AuditingMessageParams input)
        {
            // Looks up the step status for the operator in input.Maker. For an internal plan only
            // the bill's current step counts; for an external plan any step that the operator
            // belongs to can match.
            int StepStatus = 0;
            int AuditingType = GetAuditingType(dbConn, input);
            string strSql = string.Empty;

            if (AuditingType == 0)  //内部审核
            {
                // The extra join on NextBillAuditStepID limits the match to the step the bill is
                // waiting on.
                strSql = @"SELECT C.StepStatus FROM Bill_Auditing A
		                       INNER JOIN Sys_Auditing_Person B ON A.AuditingID=B.AuditingID 
		                       INNER JOIN Bill_AuditingStep C ON C.AuditingStepID=B.AuditingStepID AND A.BillAuditID=C.BillAuditID AND A.NextBillAuditStepID=C.BillAuditStepID
		                       WHERE A.BillNumberID = @BillNumberID AND A.BillType = @BillType AND B.EID=@OperatorID AND A.IsDel=0";
            }
            else  //外部审核
            {
                strSql = @"SELECT C.StepStatus FROM Bill_Auditing A
	                              INNER JOIN Sys_Auditing_Person B ON A.AuditingID=B.AuditingID 
	                              INNER JOIN Bill_AuditingStep C ON C.AuditingStepID=B.AuditingStepID AND A.BillAuditID=C.BillAuditID
	                              WHERE A.BillNumberID = @BillNumberID AND A.BillType = @BillType AND B.EID=@OperatorID AND A.IsDel=0";
            }
            SqlDbParameters dbParams = new SqlDbParameters();
            // @OperatorID is filled from Maker, so a caller without a positive Maker finds no
            // operator row.
            dbParams.Add("@OperatorID", input.Maker);
            dbParams.Add("@BillNumberId", input.BillNumberID);
            dbParams.Add("@BillType", input.BillType);
            StepStatus = dbConn.ExecuteScalar<int>(strSql, dbParams, dbConn.Transaction);
            return StepStatus;
        }

        /// <summary>
        /// 获取接收人ID
        /// </summary>
        public string GetMessageReception(IDbContext dbConn, AuditingMessageParams input)
        {
            string Receptions = string.Empty;
            string strSql = string.Empty;
            // Recipient choice depends on the plan type. Internal plans follow the step pointer,
            // while external plans wait until the external phase is complete.
            int AuditingType = GetAuditingType(dbConn, input);
            if (AuditingType == 0) //内部
            {
                // With Maker set and no step ID given, the next step is taken from
                // Bill_Auditing.NextBillAuditStepID as stored on the bill.
                if (input.Maker > 0 && input.NextBillAuditStepID == 0) //客户端App提交审核
                {
                   strSql = @"SELECT STUFF((SELECT ',' + CONVERT(VARCHAR, A.EID) FROM Sys_Auditing_Person A
                          INNER JOIN  Bill_Auditing B ON A.AuditingID = B.AuditingID
                          INNER JOIN Bill_AuditingStep C ON C.AuditingID = B.AuditingID AND B.BillAuditID = C.BillAuditID AND B.NextBillAuditStepID = C.BillAuditStepID AND A.AuditingStepID = C.AuditingStepID
                          WHERE B.BillNumberID = @BillNumberID AND B.BillType = @BillType AND B.IsDel = 0 FOR XML PATH('')),1,1,'')";
                }
                else
                {
                    // A step ID of -1 with a Maker means no step is left, so the list is empty and
                    // no notice follows.
                    if (input.Maker > 0 && input.NextBillAuditStepID == -1) //审核完成
                    {
                        Receptions = "";
                        return Receptions ;
                    }
                    else
                    {
                        // Otherwise the caller supplies the step to notify in NextBillAuditStepID;
                        // every person assigned to that step's AuditingStepID is listed.
                        strSql = @"SELECT STUFF((SELECT ','+CONVERT(VARCHAR,A.EID) FROM Sys_Auditing_Person A
                          INNER JOIN  Bill_Auditing B ON A.AuditingID=B.AuditingID
                          INNER JOIN Bill_AuditingStep C ON C.AuditingID=B.AuditingID AND B.BillAuditID=C.BillAuditID AND A.AuditingStepID=C.AuditingStepID
                          WHERE B.BillNumberID=@BillNumberID AND B.BillType=@BillType AND C.BillAuditStepID = @NextBillAuditStepID AND B.IsDel=0 FOR XML PATH('')),1,1,'')";
                    }
                } 
            }
            else //外部
            {
                // For external plans nobody is told until every external step (SA.InOrOut = 1) has
                // StepStatus 1.
                int finish = GetOutAuditingFinish(dbConn, input);
                if (finish == 1)
                {
                   // Once the external phase is complete, the people on the plan's internal steps
                   // (SA.InOrOut = 0) are told.
                   strSql = @"   SELECT STUFF((SELECT ','+CONVERT(VARCHAR,A.EID) FROM Sys_Auditing_Person A
                           INNER JOIN  Bill_Auditing B ON A.AuditingID=B.AuditingID 
                           INNER JOIN Bill_AuditingStep C ON C.AuditingID=B.AuditingID AND B.BillAuditID=C.BillAuditID AND A.AuditingStepID=C.AuditingStepID
                           INNER JOIN Sys_Auditing S ON S.AuditingID=B.AuditingID AND S.BillType=B.BillType
                           INNER JOIN Sys_AuditingStep SA ON SA.AuditingID=B.AuditingID AND SA.AuditingStepID=C.AuditingStepID AND SA.Auditinglevel=C.AuditingLevel
                           WHERE B.BillNumberID=@BillNumberID AND B.BillType=@BillType AND B.IsDel=0 AND S.InOrOut=1 AND SA.InOrOut=0 FOR XML PATH('')),1,1,'')";
                }
                else
                {
                    Receptions = "";
                    return Receptions;
                }
            }
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", input.BillNumberID);
            dbParams.Add("@BillType", input.BillType);
            // All three parameters are always added, even for SQL that does not reference
            // @NextBillAuditStepID.
            dbParams.Add("@NextBillAuditStepID", input.NextBillAuditStepID);
            Receptions = dbConn.ExecuteScalar<string>(strSql, dbParams, dbConn.Transaction);
            return Receptions;
        }

        /// <summary>
        /// 反审核获取接收人ID
        /// </summary>
        public string GetMessageReception(IDbContext dbConn, long BillNumberId, int BillType)
        {
            string Receptions = string.Empty;
            string strSql = string.Empty;
            AuditingMessageParams input = new AuditingMessageParams();
            input.BillNumberID = BillNumberId;
            input.BillType = BillType;
            int AuditingType = GetAuditingType(dbConn, input);
            if (AuditingType == 0) //内部
            {
               // Internal plan on first submission: lists the people assigned to the step the bill
               // currently points at.
               strSql = @"SELECT STUFF((SELECT ','+CONVERT(VARCHAR,A.EID) FROM Sys_Auditing_Person A
                          INNER JOIN  Bill_Auditing B ON A.AuditingID=B.AuditingID
                          INNER JOIN Bill_AuditingStep C ON C.AuditingID=B.AuditingID AND B.BillAuditID=C.BillAuditID AND B.NextBillAuditStepID=C.BillAuditStepID AND A.AuditingStepID=C.AuditingStepID
                          WHERE B.BillNumberID=@BillNumberID AND B.BillType=@BillType AND B.IsDel=0 FOR XML PATH('')),1,1,'')";
            }
            else //外部
            {
                // For external plans, InOrOut 1 narrows the list to steps flagged as external; any
                // other value lists the people on every step of the bill.
                int inOrOut = GetInOrOutAuditing(dbConn, input);
                if (inOrOut == 1)
                {
                    strSql = @"   SELECT STUFF((SELECT ','+CONVERT(VARCHAR,A.EID) FROM Sys_Auditing_Person A
                           INNER JOIN  Bill_Auditing B ON A.AuditingID=B.AuditingID 
                           INNER JOIN Bill_AuditingStep C ON C.AuditingID=B.AuditingID AND B.BillAuditID=C.BillAuditID AND A.AuditingStepID=C.AuditingStepID
                           INNER JOIN Sys_Auditing S ON S.AuditingID=B.AuditingID AND S.BillType=B.BillType
                           INNER JOIN Sys_AuditingStep SA ON SA.AuditingID=B.AuditingID AND SA.AuditingStepID=C.AuditingStepID AND SA.Auditinglevel=C.AuditingLevel
                           WHERE B.BillNumberID=@BillNumberID AND B.BillType=@BillType AND B.IsDel=0 AND S.InOrOut=1 AND SA.InOrOut=1 FOR XML PATH('')),1,1,'')";
                }
                else
                {
                    strSql = @"SELECT STUFF((SELECT ','+CONVERT(VARCHAR,A.EID) FROM Sys_Auditing_Person A
                           INNER JOIN  Bill_Auditing B ON A.AuditingID=B.AuditingID 
                           INNER JOIN Bill_AuditingStep C ON C.AuditingID=B.AuditingID AND B.BillAuditID=C.BillAuditID AND A.AuditingStepID=C.AuditingStepID
                           WHERE B.BillNumberID=@BillNumberID AND B.BillType=@BillType AND B.IsDel=0 FOR XML PATH('')),1,1,'')";
                }
            }
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", BillNumberId);
            dbParams.Add("@BillType", BillType);
            Receptions = dbConn.ExecuteScalar<string>(strSql, dbParams, dbConn.Transaction);
            return Receptions;
        }

        /// <summary>
        /// 获取审核类型
        /// </summary>
        public int GetInOrOutAuditing(IDbContext dbConn, AuditingMessageParams input)
        {
            // Returns the plan's InOrOut flag, which callers compare with 1 for the mixed
            // external-then-internal arrangement.
            string sql = @"SELECT A.InOrOut FROM Sys_Auditing A 
                                INNER JOIN Bill_Auditing B ON A.AuditingID = B.AuditingID AND A.BillType = B.BillType AND B.IsDel = 0
                                WHERE B.BillNumberID = @BillNumberID AND B.BillType = @BillType";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", input.BillNumberID);
            dbParams.Add("@BillType", input.BillType);
            int result = 0;
            result = dbConn.ExecuteScalar<int>(sql, dbParams, dbConn.Transaction);
            return result;
        }

        /// <summary>
        /// 判断外部审核是否全部结束所有人是否审核完成
        /// 返回 1说明都已经审核完成 0说明没有完成
        /// </summary>
        public int GetOutAuditingFinish(IDbContext dbConn, AuditingMessageParams input)
        {
            int result = 0;
           // Returns 0 if any external step of a plan with InOrOut 1 is still not at StepStatus 1,
           // and 1 otherwise. A bill with no such steps at all therefore counts as finished.
           string strSql = @" IF EXISTS (
                             SELECT TOP 1 1 FROM Bill_Auditing B 
                             INNER JOIN Bill_AuditingStep C ON C.AuditingID=B.AuditingID AND B.BillAuditID=C.BillAuditID 
                             INNER JOIN Sys_Auditing S ON S.AuditingID=B.AuditingID AND S.BillType=B.BillType
                             INNER JOIN Sys_AuditingStep SA ON SA.AuditingID=B.AuditingID AND SA.AuditingStepID=C.AuditingStepID AND SA.Auditinglevel=C.AuditingLevel
                             WHERE B.BillNumberID=@BillNumberId AND B.BillType=@BillType AND B.IsDel=0 AND S.InOrOut=1 AND SA.InOrOut=1 AND C.StepStatus<>1)
                             BEGIN
	                           SELECT 0
                             END
                             ELSE
                             BEGIN
	                            SELECT 1
                             END
                         ";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", input.BillNumberID);
            dbParams.Add("@BillType", input.BillType);
            result = dbConn.ExecuteScalar<int>(strSql, dbParams, dbConn.Transaction);
            return result;
        }
        /// <summary>
        /// 获取发送消息人员/制单人
        /// </summary>
        public string GetMaker(IDbContext dbConn, long BillNumberId, int BillType)
        {
            string Receptions = string.Empty;
            // The maker ID is returned as text so it can be used directly as a one-entry recipient
            // list.
            string strSql = @"SELECT  Maker FROM V_BillIndexTable WHERE BillNumberId=@BillNumberID AND BillType=@BillType";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", BillNumberId);
            dbParams.Add("@BillType", BillType);
            Receptions = dbConn.ExecuteScalar<string>(strSql, dbParams, dbConn.Transaction);
            return Receptions;
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        public string GetBillCode(IDbContext dbConn, long BillNumberId, int BillType)
        {
            string Receptions = string.Empty;
            // The bill code is only put into the notice text. If no code is found, the text simply
            // lacks it.
            string strSql = @"SELECT  BillCode FROM V_BillIndexTable WHERE BillNumberId=@BillNumberID AND BillType=@BillType";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", BillNumberId);
            dbParams.Add("@BillType", BillType);
            Receptions = dbConn.ExecuteScalar<string>(strSql, dbParams, dbConn.Transaction);
            return Receptions;
        }

        /// <summary>
        /// 获取单据接收人
        /// </summary>
        public string GetAccepter(IDbContext dbConn, long BillNumberId, int BillType, AuditingTypeWithMsg type)
        {
            string Receptions = string.Empty;
            // Takes the Accepter value from the first plan row joined to the bill and uses it
            // as-is as the recipient list.
            string strSql = @"SELECT TOP 1 A.Accepter FROM Sys_Auditing A 
                                INNER JOIN Bill_Auditing B ON A.AuditingID = B.AuditingID AND A.BillType = B.BillType WHERE B.BillNumberID = @BillNumberID AND B.BillType = @BillType";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", BillNumberId);
            dbParams.Add("@BillType", BillType);
            Receptions = dbConn.ExecuteScalar<string>(strSql, dbParams, dbConn.Transaction);
            return Receptions;
        }

        /// <summary>
        /// 发送单据审核通过消息给接收人
        /// </summary>
        public void AccepterSendMessage(IDbContext dbConn, AuditingMessageParams input, AuditingTypeWithMsg type)
        {
            MessageInfo service = new MessageInfo();
            MessageParams message = new MessageParams();
            message = GetAccepterMessage(dbConn, input, type);
            // Unlike the first notice, only null is checked for the text. An empty recipient list
            // still stops the send, which covers types other than pass or turn-down.
            if (message.Recipients != null && message.Recipients != "" && message.Message != null)
            {
                message.MessageType = 2;
                // The sender is the bill's maker, parsed from the text that GetMaker returns.
                message.Sender = int.Parse(GetMaker(dbConn, input.BillNumberID, input.BillType));
                message.SendTime = DateTime.Now;
                message.BillNumberID = input.BillNumberID;
                message.BillType = input.BillType;
                service.SendMessage(message);
            }
        }
        /// <summary>
        /// Only pass and turn-down produce content, both addressed to the plan's accepter. Any
        /// other type leaves both fields empty, so AccepterSendMessage sends nothing.
        /// </summary>
        public MessageParams GetAccepterMessage(IDbContext dbConn, AuditingMessageParams input, AuditingTypeWithMsg type)
        {
            string Message = string.Empty;
            string Recipients = string.Empty;
            MessageParams data = new MessageParams();

            string BillCode = GetBillCode(dbConn, input.BillNumberID, input.BillType);

            if (type == AuditingTypeWithMsg.AuditedPass)
            {
                Message = "单据编号为：" + BillCode + "的单据审核通过，请尽快查看";
                Recipients = GetAccepter(dbConn, input.BillNumberID, input.BillType, type);
            }
            else if(type == AuditingTypeWithMsg.AuditTurnDown)
            {
                Message = "单据编号为：" + BillCode + "的单据审核未能通过，请尽快查看";
                Recipients = GetAccepter(dbConn, input.BillNumberID, input.BillType, type);
            }

            data.Message = Message;
            data.Recipients = Recipients;
            return data;
        }
    }

    /// <summary>
    /// 消息发送
    /// </summary>
    public class MessageInfo : IDealMessage
    {
        /// <summary>
        /// Resolved from the container when each instance is created; each send path above creates
        /// a new MessageInfo.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        /// <summary>
        /// 发送消息
        /// </summary>
        public bool SendMessage(MessageParams data)
        {
            // A null message returns false before any database work; every other path returns
            // true.
            if (data == null) return false;
            // The insert uses its own connection and passes no transaction. It is therefore not
            // rolled back with the caller's approval changes.
            using (var dbConn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@intMessageType", data.MessageType);
                dbParams.Add("@intSender", data.Sender);
                dbParams.Add("@datSendTime", data.SendTime);
                dbParams.Add("@strMessage", data.Message);
                dbParams.Add("@strRecipients", data.Recipients);
                dbParams.Add("@intBillNumberID", data.BillNumberID);
                dbParams.Add("@intBillType", data.BillType);
                dbParams.Add("@DetailID", data.DetailID);
                dbConn.ExecuteNonQueryProcedure("Gp_InsertMessage", dbParams, null, null);
            }
            // The push runs after the database insert, so a stored message exists whether or not
            // the push is made.
            WLTSendAuditMessage(data);
            return true;
        }

        /// <summary>
        /// 推送物联通审核消息
        /// </summary>
        public void WLTSendAuditMessage(MessageParams data)
        {
            // Pushing needs the UseWLT setting at 1 and the message's IsNotify flag, which
            // defaults to true.
            if (UserConfigSetting.UseWLT != 1 || !data.IsNotify) return;

            PushMessageSDK.SendPostMessage message = new PushMessageSDK.SendPostMessage();
            PushMessageSDK.WLT.AuditMessageModel model = new PushMessageSDK.WLT.AuditMessageModel();
            model.BillNumberID = data.BillNumberID;
            model.Message = data.Message;
            model.MessageType = data.MessageType;
            // Recipients are split on commas with empty entries dropped, so "12,,15" gives 12 and
            // 15; each remaining part must parse as an int.
            model.RecipientIDS = data.Recipients.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToList();
            // Account, company and login name come from the current session, so this step depends
            // on a signed-in request.
            model.AccountID = SessionManager.AccountId();
            model.BillType = data.BillType;
            model.CompanyID = SessionManager.CompanyID;
            model.AccountName = SessionManager.GetLoginUserInfo().AccountName;

            // The push endpoint is built from this application's own base address.
            string Url = GetIP()+ "/FxVelraLia/S3GTPushHelperGateway.gspx";
            try
            {
                this.Logger.Error("推送物联通审核消息接口地址:" + Url + ",数据：" + JsonConvert.SerializeObject(model));
                // The push runs on a background task so the request does not wait for it; the
                // catch covers errors raised while building and starting it.
                System.Threading.Tasks.Task.Run(() => message.AuditMeassage(Url, model));
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.Message);
            }
        }

        private string GetIP()
        {
            HttpRequest request = HttpContext.Current.Request;
            if (request == null) return string.Empty;

            string URI = request.Url.Authority;
            URI = request.Url.Scheme + "://" + URI + request.ApplicationPath;
            return URI;
        }
    }
    [Serializable]
    public class MessageParams : IDto, IModel
    {
        /// <summary>
        /// Set to 1 for notices in the approval flow and to 2 for notices to the accepter.
        /// </summary>
        public int MessageType { get; set; }
        public int Sender { get; set; }
        public DateTime SendTime { get; set; }
        public string Message { get; set; }
        public string Recipients { get; set; }
        public long BillNumberID { get; set; }
        /// <summary>
        /// Not assigned anywhere in this file, so messages built here pass the default 0 to the
        /// stored procedure.
        /// </summary>
        public int DetailID { get; set; }
        public int BillType { get; set; }

        /// <summary>
        /// 是否需要推送物联通
        /// </summary>
        public bool IsNotify { get; set; } = true;
    }

    /// <summary>
    /// Input to the sending methods: bill keys, the current step status, an optional step to notify
    /// and an optional operator ID.
    /// </summary>
    public class AuditingMessageParams
    {
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public Auditing_StepStatus StepStatus { get; set; }
        /// <summary>
        /// Used by GetMessageReception for internal plans when Maker is positive: 0 means use the
        /// step stored on the bill, and -1 means no step remains.
        /// </summary>
        public int NextBillAuditStepID { get; set; } = 0;
        /// <summary>
        /// A value above 0 marks a call that carries its own operator ID. It becomes the sender of
        /// the first notice and the operator in the StepStatus lookup.
        /// </summary>
        public int Maker { get; set; } = 0;
    }
}
