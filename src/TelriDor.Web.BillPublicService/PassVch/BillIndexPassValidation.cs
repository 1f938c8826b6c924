/*
 * Runs the checks a bill goes through before posting, each against the bill's index table or a
 * stored procedure, inside the caller's database transaction. CheckBillDate, AccountControl,
 * Pass_CheckAuditState and IsDraft stop the flow by throwing a PromptException or
 * BillHandleResultException that carries a message for the user. Exists and BillIsExists instead
 * return a bool for the caller to act on. The index table is resolved per bill type through
 * BillTypeOfTable.GetIndexTable, and lookups key on BillNumberID plus BillType. Query<T> alone
 * takes a DomainEntityContext and reads both the connection and the bill from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM.DapperExtensions;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// 单据过账验证
    /// </summary>
    public class BillIndexPassValidation : IBillIndexPassValidation
    {

        /// <summary>
        /// 查询单据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context"></param>
        /// <returns></returns>
        public T Query<T>(DomainEntityContext<BillIndexEntity> context) where T : class, IBillIndexEntity, new()
        {
            var db = context.dbContext;
            var be = context.Entity;
            // Both predicates are combined with AND, so a row must match the bill's BillNumberID
            // and BillType together.
            var p = new PredicateGroup()
            {
                Operator = GroupOperator.And,
                Predicates = new List<IPredicate>()
            };
            p.Predicates.Add(Predicates
                .Field<T>(f => f.BillNumberID, Operator.Eq, be.BillNumberID));
            p.Predicates.Add(Predicates
                .Field<T>(f => f.BillType, Operator.Eq, be.BillType));
            // Only the first matching row is returned; with no match, FirstOrDefault yields null
            // since T is a class.
            return db.GetList<T>(p).FirstOrDefault();
        }

        /// <summary>
        /// 验证权限
        /// </summary>
        /// <param name="db"></param>
        public void Validation_AllowUser(IDbContext db)
        {
        }
        /// <summary>
        /// 日期验证
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        public void CheckBillDate(IDbContext db, CheckBillDateEntity entity)
        {
            var dbPar = new SqlDbParameters();
            dbPar.Add("@intBillNumberID", entity.BillNumberID);
            dbPar.Add("@intSID", entity.SID);
            dbPar.Add("@intBillType", entity.BillType);
            dbPar.Add("@intDID", entity.DID);
            dbPar.Add("@datBillDate", entity.BillDate);
            dbPar.Add("@strBillCode", entity.BillCode);
            dbPar.Add("@isAllModify", entity.IsAllModify);
            // The procedure reports through two output parameters: @intReturn is a status code
            // where 0 means the date is accepted, and @strMsg is the text to show otherwise.
            dbPar.AddOutParams

                ("@intReturn", 0, System.Data.DbType.Int32);
            dbPar.AddOutParams("@strMsg", "", System.Data.DbType.String);
            db.Execute("GP_Post_CheckBillDate",
                     param: dbPar,
                     transaction: db.Transaction,
                     commandType: System.Data.CommandType.StoredProcedure);
            var intReturn = dbPar.Get<int>("@intReturn");
            var strMsg = dbPar.Get<string>("@strMsg");
            // Any nonzero code, for example -1, becomes a PromptException carrying that code and
            // the procedure's message, so the caller's work stops here.
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }
        }

        /// <summary>
        /// 判断是否已经审核通过
        /// </summary>
        /// <param name="ifAudit">审核状态</param>
        public void Pass_CheckAuditState(int ifAudit)
        {
            string message = "";
            // Only the Auditing and WaitAudit states block posting; any other value leaves message
            // empty and the method returns without throwing.
            if (ifAudit == IfAuditStatus.Auditing.To<int>())
            {
                message = "单据审核中，不能过账！";
            }
            else if(ifAudit == IfAuditStatus.WaitAudit.To<int>())
            {
                message = "单据待审核，不能过账！";
            }
            // Example: an ifAudit equal to WaitAudit sets the second message, which is then thrown
            // inside a BillHandleResult with State Exception and Type WithError.
            if (message.IsNotNullOrWhiteSpace())
            {
                throw new BillHandleResultException(
                new BillHandleResult()
                {
                    Message = message,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError
                });
            }
        }
        /// <summary>
        /// 判断是否已经审核通过
        /// </summary>
        /// <param name="db"></param>
        /// <param name="indexEntity"></param>
        public void Pass_CheckAuditState(IDbContext db, BillIndexEntity indexEntity)
        {
            #region 【MA 420 已审核单据的单据过账问题】
            // The table name comes from the bill type, so the query reads IfAudit from the index
            // table that holds this kind of bill.
            string indexTable = Models.BillTypeOfTable.GetIndexTable(indexEntity.ToEnum());
            string strSQL = "SELECT IfAudit FROM  dbo." + indexTable + " where BillNumberId=@billnumberid AND BillType=@billtype";

            SqlDbParameters dbProps = new SqlDbParameters();
            dbProps.Add("@billnumberid", indexEntity.BillNumberID);
            dbProps.Add("@billtype", indexEntity.BillType);

            var ifAudit =
                db.ExecuteSingle<Int32>(
                    0,
                    strSQL,
                    dbProps, db.Transaction);
            // Delegates to the int overload so both entry points share one rule for which audit
            // states block posting.
            Pass_CheckAuditState(ifAudit);
            #endregion
        }
        /// <summary>
        /// 是否草稿
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool IsDraft(IDbContext dbConn, PassBillIndexEntity entity)
        {
            // Both arguments are required; a missing one raises a FatalException naming this
            // method and the two parameters.
            if (entity == null || dbConn == null)
            {
                throw new FatalException(@"调用{0}方法时参数{1}错误。", "BillIndexPassValidation.IsDraft", string.Format("{0}或{1}", "entity", "dbConn"));
            }
            // The entity is read through its BillIndexEntity base, so it must be that type for
            // these casts to succeed.
            var billType = (BillType)((BillIndexEntity)entity).BillType;

            string indexTable = Models.BillTypeOfTable.GetIndexTable(billType);
            // Counts the rows for this bill that still have Draft = 1; a count of 1 or more means
            // the bill is a draft.
            string strSQL = "SELECT count(1) as rcount " +
              " FROM " + indexTable +
              "  WHERE BillNumberId = @BillnumberID AND BillType = @BillType AND Draft = 1";


            SqlDbParameters dbProps = new SqlDbParameters();
            dbProps.Add("@BillnumberID", ((BillIndexEntity)entity).BillNumberID);
            dbProps.Add("@BillType", ((BillIndexEntity)entity).BillType);
            var result =
                    dbConn.ExecuteSingle<int>(0, strSQL, dbProps, dbConn.Transaction) > 0;
            // The method never returns false: a missing or non-draft bill raises a PromptException
            // with code -1, so a return is itself confirmation.
            if (!result)
            {
                throw new PromptException(-1,"该单据不存在或不是草稿状态");
            }
            return result;
        }

        /// <summary>
        /// 判断草稿中是否存在
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="draftEntity"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        public bool Exists(IDbContext dbConn, Bill_DraftEntity draftEntity, int draft = 1)
        {
            // A null entity is an argument error, unlike a non-positive BillNumberID or an empty
            // table list, which both just answer false.
            if (draftEntity == null)
            {
                throw new System.ArgumentException("draftEntity");
            }
            if (draftEntity.BillNumberID <= 0)
            {
                return false;
            }

            // TBName lists the tables to search; null is treated as an empty list.
            IList<string> tableNames = draftEntity.TBName ?? new List<string>();
            if (tableNames.Count <= 0)
                return false;
            #region sql
            var strSQL = new StringBuilder();
            strSQL.AppendLine(@"IF EXISTS");
            strSQL.AppendLine("(");
            int i = 0;
            foreach (var tableName in tableNames)
            {
                // Example: for tables A and B the loop emits a SELECT from dbo.[A], then UNION
                // ALL, then a SELECT from dbo.[B], all inside one IF EXISTS.
                if (i > 0)
                {
                    strSQL.AppendLine("UNION ALL");
                }
                // Each name sits inside square brackets, and any closing bracket in it is doubled
                // so it stays part of the name; a null name becomes empty.
                strSQL.AppendLine(string.Format("SELECT 1   FROM dbo.[{0}] WHERE  Draft=@draft AND  BillNumberId=@billnumberid AND BillType=@billtype", (tableName ?? string.Empty).Replace("]", "]]")));
                i++;
            }
            strSQL.AppendLine(")");
            // The batch yields a single value: 1 when any listed table has a matching row, and 0
            // otherwise.
            strSQL.AppendLine(@"BEGIN
                                SELECT 1 AS exts
                             END
                             ELSE
                             BEGIN

                                SELECT 0 AS exts
                             END");

            #endregion
            SqlDbParameters dbProps = new SqlDbParameters();
            dbProps.Add("@billnumberid", draftEntity.BillNumberID);
            dbProps.Add("@billtype", draftEntity.BillType);
            dbProps.Add("@draft", draft);
            // The draft argument defaults to 1, so by default only draft rows count; callers can
            // pass another value to match other rows.
            var re = dbConn.ExecuteScalar<int>(strSQL.ToString(), dbProps, dbConn.Transaction);
            return re == 1;
        }
        /// <summary>
        /// 记账控制
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="indexEntity"></param>
        public void AccountControl(IDbContext dbContext, PassBillIndexEntity indexEntity)
        {
            var dbPar = new SqlDbParameters();
            dbPar.Add("@intBillNumberID", indexEntity.BillNumberID);
            dbPar.Add("@intBillType", indexEntity.BillType);
            dbPar.Add("@intSID", indexEntity.SID);
            // This follows the same output-parameter contract as CheckBillDate: 0 in @intReturn
            // lets posting go on, and anything else is thrown with @strMsg.
            dbPar.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            dbPar.AddOutParams("@strMsg", "", System.Data.DbType.String);
            dbContext.Execute("GP_Post_AccountControl",
                 param: dbPar,
                 transaction: dbContext.Transaction,
                 commandType: System.Data.CommandType.StoredProcedure);
            var intReturn = dbPar.Get<int>("@intReturn");
            var strMsg = dbPar.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }
        }

        /// <summary>
        /// 判断单据是否存在
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="indexEntity"></param>
        /// <returns></returns>
        public bool BillIsExists(IDbContext dbContext, IBillIndexEntity indexEntity)
        {
            // A BillNumberID of zero or below returns true without a query.
            if (indexEntity.BillNumberID <= 0)
            {
                return true;
            }
            var type = indexEntity.BillType.ToBillType();
            // A bill type that converts to NOT_VCHTYPE returns false without a query, since no
            // index table is looked up for it.
            if (type == BillType.NOT_VCHTYPE)
            {
                return false;
            }
            string indexTable = Models.BillTypeOfTable.GetIndexTable(type);
            string strSQL = " SELECT   COUNT(1) as rcount " +
              " FROM " + indexTable +
              " WHERE BillNumberId=@intBillNumberID AND BillType=@intBillType ";


            SqlDbParameters dbProps = new SqlDbParameters();
            dbProps.Add("@intBillNumberID", indexEntity.BillNumberID);
            dbProps.Add("@intBillType", indexEntity.BillType);

            var ct =
                dbContext.ExecuteSingle<int>(0, strSQL, dbProps, dbContext.Transaction);
            // Any positive count, including more than one matching row, counts as existing.
            return ct > 0;
        }

    }
}
