/*
 * Loads purchase-request bills with their details, imports a bill inside a database transaction,
 * writes the bill operation log, and inserts or updates the bill's index row. The two LoadBill
 * overloads read a header and its detail rows through stored procedures. Both then compact each
 * detail's comma-separated source-bill lists into unique entries. ImportBill stores the entity
 * through SaveCore, saves custom columns and possibly the code seed, runs the audit check and then
 * logs the import. BillIndexSave either inserts a new index row or updates an existing one, and
 * how many columns it updates depends on the bill's audit and plan state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using JalviTec.ORM;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    public partial class BuyRequestBillDomainService : BillBaseDominService, IBuyRequestBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Throws when no header exists. If there are no detail rows, the header comes back with an
        /// empty Details list.
        /// </summary>
        public BuyRequestBillOutputEntity LoadBill(long billNumberID)
        {
            var outputDo = new BuyRequestBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                // Only the first header row is used; any further rows returned by the procedure
                // are ignored.
                var head = dbContext.Query<BuyRequestBillOutputEntity>(
                    "Web_Stat_BuyRequestBillIndexDraftQuery", new { billNumberID = billNumberID },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
                // Throws a MessageException saying the bill does not exist, so callers never get
                // an empty header from this overload.
                if (head == null) throw new MessageException("单据不存在");
                outputDo                       = head;

                var details = dbContext.Query<BuyRequestBillOutputDetailEntity>(
                    "Web_Stat_BuyRequestBillDetailDraftQuery",
                    new { billNumberID = billNumberID, billType = BillType.BUYREQUESTBILL_VCHTYPE },
                    commandType: CommandType.StoredProcedure).ToList();
                outputDo.Details = details;

                // Each detail carries three parallel comma-separated lists (source bill ids,
                // source bill types, source bill codes), and position i in each list describes the
                // same source bill.
                foreach (var d in outputDo.Details)
                {
                    if (!string.IsNullOrEmpty(d.relationBillNumberId))
                    {
                        var relations = new List<BuyRequestBillOutputDetailEntity>();
                        // The loop runs over the id list and reads the type and code lists at the
                        // same index. Each id must parse as a long and each type as an int.
                        var numIds = d.relationBillNumberId.Split(',');
                        var types = d.relationBilltype.Split(',');
                        var codes = d.FromBillCode.Split(',');
                        for (var i = 0; i < numIds.Length; i++)
                        {
                            relations.Add(new BuyRequestBillOutputDetailEntity
                            {
                                FromBillNumberID = long.Parse(numIds[i]),
                                FromBillType     = int.Parse(types[i]),
                                FromBillCode     = codes[i]
                            });
                        }
                        // Duplicates are removed with CompareFromBill's equality. Example: ids
                        // "5,5,7", types "1,1,2" and codes "A,A,B" become "5,7", "1,2" and "A,B"
                        // if the two entries for 5 compare equal. Distinct keeps first-seen order,
                        // so the three rewritten lists stay aligned.
                        relations = relations.Distinct(new CompareFromBill()).ToList();
                        d.FromBillCode       = string.Join(",", relations.Select(relation => relation.FromBillCode));
                        d.relationBillNumberId = string.Join(",", relations.Select(relation => relation.FromBillNumberID));
                        d.relationBilltype   = string.Join(",", relations.Select(relation => relation.FromBillType));
                    }
                }
            }
            return outputDo;
        }

        /// <summary>
        /// Unlike the other overload, a missing header does not throw. A missing header or an empty
        /// Ids list returns a blank entity with no header data.
        /// </summary>
        public BuyRequestBillOutputEntity LoadBill(OrderQueryInput input)
        {
            var outputDo = new BuyRequestBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", input.BillNumberId);
                var head = dbContext.Query<BuyRequestBillOutputEntity>(
                    "Web_Stat_BuyRequestBillIndexDraftQuery", parameters,
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The header is queried before this check, so the query still runs even when no
                // detail ids were supplied.
                if (input.Ids.Count <= 0 || head == null)
                    return outputDo;

                outputDo = head;
                // The selected detail ids go to the procedure as one comma-joined string, for
                // example ids 3 and 8 become "3,8". The current session's EID is passed with them
                // as the operator.
                var idList = string.Join(",", input.Ids);
                var procParams = new SqlDbParameters();
                procParams.Add("@ids", idList);
                procParams.Add("@OperatorID", SessionManager.EID);
                var details = dbContext.Query<BuyRequestBillOutputDetailEntity>(
                    "Gp_LoadUpBill_BuyRequestBillDetails", procParams,
                    commandType: CommandType.StoredProcedure).ToList();
                outputDo.Details = details;

                foreach (var d in outputDo.Details)
                {
                    if (!string.IsNullOrEmpty(d.relationBillNumberId))
                    {
                        var relations = new List<BuyRequestBillOutputDetailEntity>();
                        var numIds = d.relationBillNumberId.Split(',');
                        var types = d.relationBilltype.Split(',');
                        var codes = d.FromBillCode.Split(',');
                        for (var i = 0; i < numIds.Length; i++)
                        {
                            relations.Add(new BuyRequestBillOutputDetailEntity
                            {
                                FromBillNumberID = long.Parse(numIds[i]),
                                FromBillType     = int.Parse(types[i]),
                                FromBillCode     = codes[i]
                            });
                        }
                        relations = relations.Distinct(new CompareFromBill()).ToList();
                        d.FromBillCode = string.Join(",", relations.Select(relation => relation.FromBillCode));
                        d.relationBillNumberId = string.Join(",", relations.Select(relation => relation.FromBillNumberID));
                        d.relationBilltype = string.Join(",", relations.Select(relation => relation.FromBillType));
                    }
                }
            }
            return outputDo;
        }

        /// <summary>
        /// Returns a ResultInfo instead of throwing for bill-handling failures. Any other exception
        /// type passes through this method unchanged.
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, BuyRequestBillEntity entity)
        {
            var context = dbContext;
            // A transaction is started only if the caller has not opened one. The commit and
            // rollback below act only on a transaction started here, never on one the caller
            // owns.
            var ownsTransaction = !dbContext.HasBeginTransaction();
            if (ownsTransaction) dbContext.BeginTransaction();

            var result = new ResultInfo();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            try
            {
                // Marks the entity as imported before SaveCore runs, so the save path sees the
                // import marker.
                entity.ImportType = -989;
                this.buyRequestBillEntity = entity;
                var domainContext = new DomainEntityContext<BuyRequestBillEntity>(dbContext);
                domainContext.Entity = entity;
                // SaveCore receives the wrapped entity and may fill in fields such as
                // BillNumberId. The steps below therefore read those values from
                // domainContext.Entity after it returns.
                SaveCore(domainContext);

                // BaseUtil is replaced with a service bound to the caller's context, so the
                // custom-column and seed writes share its connection and transaction.
                BaseUtil = new BaseDomainService(context);
                BaseUtil.CustomColumnsSave(domainContext.Entity.BillNumberId, (int)domainContext.Entity.BillType,
                    domainContext.Entity.UserDefineIndex, domainContext.Entity.UserDefineDetail);
                // The code seed is saved only when the BillCodeCreateTime setting is "0" or "2".
                // For any other value this step is skipped.
                if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
                {
                    BaseUtil.SaveSeed(domainContext.Entity.BillNumberId, domainContext.Entity.BillDate, domainContext.Entity.BillType,
                        domainContext.Entity.BillCode);
                }

                // Runs the audit check on the same context before the log entry is written.
                UpdateBillAuditState(dbContext, entity);
                RecordBillOperationLog(buyRequestBillEntity.BillNumberId, (int)buyRequestBillEntity.BillType, entity.BillCode,
                    entity.BillDate, buyRequestBillEntity.DealBID, buyRequestBillEntity.EID, buyRequestBillEntity.DID,
                    buyRequestBillEntity.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.BillImport, true);

                result.Success("");

                // Commits only a transaction this method opened. When the caller owns the
                // transaction, the caller decides whether to commit.
                if (ownsTransaction && dbContext.HasBeginTransaction()) dbContext.Commit();

                return result;
            }
            catch (BillHandleResultException billEx)
            {
                // A message asking whether the system should generate a new bill number is
                // replaced with a plain duplicate-bill-number import failure, since an import
                // cannot answer that prompt.
                var message = billEx.HandleResult.Message;
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }
                if (ownsTransaction && dbContext.HasBeginTransaction()) dbContext.Rollback();
                result.Error(message);
                return result;
            }
        }

        /// <summary>
        /// Runs GP_BillAuditCheck for this bill against the Bill_RequestIndex table, inside the
        /// context's current transaction.
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, BuyRequestBillEntity entity)
        {
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@BillNumberId", entity.BillNumberId);
            dbParameters.Add("@BillType", (int)entity.BillType);
            dbParameters.Add("@DID", entity.DID);
            dbParameters.Add("@TableName", "Bill_RequestIndex");
            dbContext.Execute("GP_BillAuditCheck", dbParameters, dbContext.Transaction,
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// The eid argument is logged as the bill's employee. The user performing the action is
        /// logged separately as operateeid, taken from the session.
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid,
            int eid, int did, decimal totalmoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, bool draft)
        {
            using (IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The logger is looked up by name and writes only when it exists and IsWrite
                // allows that key. Otherwise the call does nothing.
                var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                if (logger != null && logger.IsWrite("BillOperationLogExecute"))
                {
                    IHashObject logData = new HashObject();
                    logData.Add("billnumberid", BillNumberID);
                    logData.Add("billtype", BillType);
                    logData.Add("billcode", BillCode);
                    logData.Add("billdate", BillDate);
                    logData.Add("dealbid", dealbid);
                    logData.Add("eid", eid);
                    logData.Add("did", did);
                    logData.Add("totalmoney", totalmoney);
                    logData.Add("operationtype", type);
                    logData.Add("operateeid", SessionManager.EID);
                    logData.Add("draft", draft);
                    // GetIP never returns null. Outside a request it returns an empty string.
                    logData.Add("ip", GetIP());

                    LogWrite.BillOperation(logData);
                }
            }
        }

        private string GetIP()
        {
            if (HttpContext.Current == null) return string.Empty;

            var request = HttpContext.Current.Request;
            if (request == null) return string.Empty;

            // Sources are tried in order: the X-Forwarded-For header, then REMOTE_ADDR, then
            // UserHostAddress. A later source is read only when every earlier one is empty.
            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            const string ipRegex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, ipRegex))
            {
                return ip;
            }

            return "127.0.0.1";
        }

        /// <summary>
        /// A BillNumberId of zero or less means the bill is new and gets a new index row. A
        /// positive id means the existing row with that id and BillType is updated.
        /// </summary>
        private void BillIndexSave(DomainEntityContext<BuyRequestBillEntity> doMainContext)
        {
            if (doMainContext.Entity.BillNumberId <= 0)
            {
                var billNumberId = 0; 
                try
                {
                    doMainContext.Entity.CreateDate = DateTime.Now;
                    // BillTime is the bill date combined with the clock time of CreateDate. If the
                    // record is created at 14:05:09, BillTime is BillDate at 14:05:09. BillDate
                    // must be a string DateTime.Parse can read, or the catch below reports the
                    // failure.
                    var billTime = DateTime.Parse(doMainContext.Entity.BillDate);
                    billTime = billTime.AddHours(doMainContext.Entity.CreateDate.Hour);
                    billTime = billTime.AddMinutes(doMainContext.Entity.CreateDate.Minute);
                    doMainContext.Entity.BillTime = billTime.AddSeconds(doMainContext.Entity.CreateDate.Second);

                    // The id returned by the insert becomes the bill's BillNumberId and is used by
                    // the later steps.
                    billNumberId = doMainContext.dbContext.Insert<BuyRequestBillEntity>(doMainContext.Entity, doMainContext.dbContext.Transaction);
                }
                catch (Exception e)
                {
                    this.Logger.Log(LogLevel.Error, e.Message, e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative id returned by the insert is reported as a failure, and the value is
                // included in the message.
                if (billNumberId < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", billNumberId));
                }
                doMainContext.Entity.BillNumberId = billNumberId;
            }
            else
            {
                try
                {
                    // TotalQty and TotalMoney are always updated. The remaining index columns are
                    // added only when the checks below allow it.
                    var dbParameters = new SqlDbParameters();
                    var strSql = "update dbo.Bill_RequestIndex set\r\n" +
                                 "                                        TotalQty=@TotalQty,\r\n" +
                                 "                                        TotalMoney=@TotalMoney";
                    dbParameters.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                    dbParameters.Add("@BillType", doMainContext.Entity.BillType);
                    // When IfAudit is 1, 2 or 6, the header columns are left as they are and only
                    // the totals change.
                    if (doMainContext.Entity.IfAudit != 1 && doMainContext.Entity.IfAudit != 2 && doMainContext.Entity.IfAudit != 6)
                    {
                        // Counts detail rows whose PlanState is 8, 9, 2, 5 or 6. A count of 0
                        // means no detail row is in any of those states.
                        var sqlOrder = "select Sum(case when a.PlanState=8 or a.PlanState=9 or a.PlanState=2 or a.PlanState=5 or a.PlanState=6 then 1 else 0 end) from Bill_BuyRequestBill a\r\n" +
                                       "                                    inner join Bill_RequestIndex b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType where a.BillNumberID=@BillNumberId and a.BillType=@BillType\r\n" +
                                       "                                    Group by a.BillNumberID,a.BillType";
                        var PlanState = doMainContext.dbContext.QuerySingle<int>(sqlOrder, dbParameters, doMainContext.dbContext.Transaction);
                        // The header columns are rewritten only when that count is 0. Otherwise
                        // only the totals are updated.
                        if (PlanState == 0)
                        {
                            // BillTime is rebuilt in SQL from the date part of @BillDate (style
                            // 23) and the current server time (style 14). LastUpdateTime is set
                            // from getdate() rather than taken from the entity.
                            strSql = strSql + ",BillDate=@BillDate,\r\n" +
                                     "                                        BillCode=@BillCode,\r\n" +
                                     "                                        Comment=@Comment,\r\n" +
                                     "                                        SID=@SID,\r\n" +
                                     "                                        DID=@DID,\r\n" +
                                     "                                        EID=@EID,\r\n" +
                                     "                                        Reviser=@Reviser,\r\n" +
                                     "                                        RequestDate=@RequestDate,\r\n" +
                                     "                                        DealBID=@DealBID,\r\n" +
                                     "                                        SuggestOrderDate=@SuggestOrderDate,\r\n" +
                                     "                                        Explain=@Explain,\r\n" +
                                     "                                        BillTime=convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101),\r\n" +
                                     "                                        LastUpdateTime=getdate(),\r\n" +
                                     "                                        ImportType=@ImportType,\r\n" +
                                     "                                        PrePriceNum=@PrePriceNum,\r\n" +
                                     "                                        Tax=@Tax,\r\n" +
                                     "\t\t\t                            IfAudit = @IfAudit,\r\n" +
                                     "                                        Discount=@Discount";
                            dbParameters.Add("@BillDate", doMainContext.Entity.BillDate);
                            dbParameters.Add("@BillCode", doMainContext.Entity.BillCode);
                            dbParameters.Add("@Comment", doMainContext.Entity.Comment);
                            dbParameters.Add("@SID", doMainContext.Entity.SID);
                            dbParameters.Add("@DID", doMainContext.Entity.DID);
                            dbParameters.Add("@EID", doMainContext.Entity.EID);
                            dbParameters.Add("@Reviser", session.UserId);
                            dbParameters.Add("@RequestDate", doMainContext.Entity.RequestDate);
                            dbParameters.Add("@DealBID", doMainContext.Entity.DealBID);
                            dbParameters.Add("@SuggestOrderDate", doMainContext.Entity.SuggestOrderDate);
                            dbParameters.Add("@Explain", doMainContext.Entity.Explain);
                            dbParameters.Add("@LastUpdateTime", doMainContext.Entity.LastUpdateTime);
                            dbParameters.Add("@ImportType", doMainContext.Entity.ImportType);
                            dbParameters.Add("@PrePriceNum", doMainContext.Entity.PrePriceNum);
                            dbParameters.Add("@Tax", doMainContext.Entity.Tax);
                            dbParameters.Add("@IfAudit", doMainContext.Entity.IfAudit);
                            dbParameters.Add("@Discount", doMainContext.Entity.Discount);
                        }
                    }
                    // The WHERE clause is appended after the optional columns so that it always
                    // ends the statement.
                    strSql = strSql + " where BillNumberId=@BillNumberId and BillType=@BillType";
                    dbParameters.Add("@TotalQty", doMainContext.Entity.TotalQty);
                    dbParameters.Add("@TotalMoney", doMainContext.Entity.TotalMoney);
                    // Runs inside the context's transaction, so the update commits or rolls back
                    // together with the rest of the save.
                    doMainContext.dbContext.Execute(strSql, dbParameters, doMainContext.dbContext.Transaction);
                }
                catch (Exception ex)
                {
                    // The original exception text is only logged. The caller receives a generic
                    // failure through BillHandleResultException.ThrowError.
                    this.Logger.Error("保存请购单失败！" + ex.Message);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }
    }
}
