/*
 * Checks whether the current operator may audit a bill by calling the stored procedure
 * GP_BillAuditingCheck and turning its return code into an error message. The result starts as
 * SUCCESS and only changes to ERROR for the codes -10 through -19; any other value, 0 included,
 * counts as success. HandleType 3 is folded into 1. For HandleType 1 the message is plain; for
 * other values it begins with a {0} placeholder for the bill number, which is left unformatted
 * here. The procedure runs in its own transaction, which is committed after the mapping and rolled
 * back on any exception before rethrowing.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Web;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingAction
{
    public class BillAuditingCheck
    {
        /// <summary>
        /// 检测单据权限和单据装题
        /// </summary>
        /// <returns></returns>
        public AuditingWayResultData AuditingCheck(BillAuditingEntity entity, int HandleType)
        {
            AuditingWayResultData resultData = new AuditingWayResultData();
            resultData.Code = "SUCCESS";

            //HandleType 和库中统一
            if (HandleType == 3)
            {
                // Mapping 3 to 1 makes that case use the single-bill message texts; any other
                // value, such as 2, gets the numbered form.
                HandleType = 1;
            }

            // Creates its own context from the factory, so this check's transaction does not
            // depend on any other work in progress.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    int Return = 0;

                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@OperatorID", SessionManager.EID);
                    parameters.Add("@AuditingID", entity.AuditingID);
                    parameters.Add("@AuditingType", entity.AuditingType);
                    parameters.Add("@BillNumberId", entity.BillNumberID);
                    parameters.Add("@BillType", (int)entity.BillType);
                    var sqlTran = dbContext.BeginTransaction();
                    // The procedure's return value is the status code that the chain of checks
                    // below maps to a message.
                    Return = dbContext.ExecuteReturnValueProcedure("GP_BillAuditingCheck", parameters, sqlTran, 999);

                    // Each check is a separate if on the same value, so at most one branch matches
                    // and sets both Code and Msg.
                    if (Return == -10)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据已审核通过，无需再审核！";
                        }
                        else
                        {
                            // The {0} is not filled here; whoever shows this message must format
                            // it with the bill number.
                            resultData.Msg = "单据编号【{0}】失败原因：此单据已审核通过，无需再审核！";
                        }
                    }
                    if (Return == -11)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "没有审核此类单据的权限！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：没有审核此类单据的权限！";
                        }
                    }
                    // -12 is the sequential-approval failure, where the operator is not at the
                    // current level or does not meet that level.
                    if (Return == -12)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据审核类型为“顺序审批”，必须按顺序进行审核！原因可能如下：\n\n1) 还没有到您审核的级数\n2) 您没有审核此类单据的权限\n3) 此单据不满足您所在级别的审核原因\n4) 本级审核已完成，不可重复审核！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：此单据审核类型为“顺序审批”，必须按顺序进行审核！原因可能如下：\n\n1) 还没有到您审核的级数\n2) 您没有审核此类单据的权限\n3) 此单据不满足您所在级别) 本级审核已完成，不可重复审核！";
                        }
                    }
                    // -13 means the bill was already rejected in audit.
                    if (Return == -13)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "单据审核不通过，无需再审核！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：单据审核不通过，无需再审核！";
                        }
                    }
                    if (Return == -14)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据的审核记录不存在！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：此单据的审核记录不存在！";
                        }
                    }
                    if (Return == -15)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "您已经审核，无需再审核！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：您已经审核，无需再审核！";
                        }
                    }
                    // -16 means the bill is still an unsubmitted draft.
                    if (Return == -16)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据是原始草稿，请先提交审核！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：此单据是原始草稿，请先提交审核！";
                        }
                    }
                    // -17 is the countersign-approval failure, which covers permission, level
                    // reason, repeated audit and stock-audit ordering.
                    if (Return == -17)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据审核类型为“会签审批”原因可能如下：\n\n1) 您没有审核此类单据的权限\n2) 此单据不满足您所在级别的审核原因\n3) 本级审核已完成，不可重复审核！\n4) 启用了出入库审核，还没有到您审核的级数！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：此单据审核类型为“会签审批”原因可能如下：\n\n1) 您没有审核此类单据的权限\n2) 此单据不满足您所在级别的审核原因\n3) 本级审核已完成，不可重复审核！\n 4)启用了出入库审核，还没有到您审核的级数！";
                        }
                    }
                    if (Return == -18)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据无需审核！";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：此单据无需审核！";
                        }
                    }
                    // -19 is the general "no audit needed" case, which lists several possible
                    // states.
                    if (Return == -19)
                    {
                        resultData.Code = "ERROR";
                        if (HandleType == 1)
                        {
                            resultData.Msg = "此单据无需审核，原因可能如下：\n\n1) 此单据已审核通过\n2) 此单据审核不通过\n3) 此单据是原始草稿，请先提交审核\n4) 此单据无需审核";
                        }
                        else
                        {
                            resultData.Msg = "单据编号【{0}】失败原因：此单据无需审核，原因可能如下：\n\n1) 此单据已审核通过\n2) 此单据审核不通过\n3) 此单据是原始草稿，请先提交审核\n4) 此单据无需审核";
                        }
                    }
                    // Commit runs for error codes as well as success; a refusal is reported
                    // through resultData, not through an exception.
                    dbContext.Commit();
                }
                catch (Exception ex)
                {
                    // On failure the transaction is undone and the exception propagates, so the
                    // caller receives no result object.
                    dbContext.Rollback();
                    throw ex;
                }

            }

            return resultData;
        }
    }
}
