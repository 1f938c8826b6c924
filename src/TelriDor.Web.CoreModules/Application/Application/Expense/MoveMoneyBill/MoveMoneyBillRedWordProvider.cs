/*
 * Creates the red (reversing) bill for a money-transfer bill within the shared RedWordBaseProvider
 * flow. HandleInsertBill creates the red bill on the provider's open transaction and stores the
 * new id. HandleCommitAfter then clears cached data for the original bill. Both overrides read
 * state kept by the base class: the blue bill id, the bill type and the reason.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.RedWord;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill
{
    /// <summary>
    /// 红冲单据生成D蓝冲信息
    /// </summary>
    public class MoveMoneyBillRedWordProvider : RedWordBaseProvider, ITransientDependency
    {
        public MoveMoneyBillRedWordProvider()
        {
            _logger = IocInstance.Resolve<ILogger>("");
        }

        protected override void HandleInsertBill()
        {
            // The one parameter set serves both the lookup and the stored procedure, so
            // @BillNumberID and @BillType added here also reach Gp_RedWord_InsertBill.
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", RedWordBlueBillnumberId);
            param.Add("@BillType", RedWordBillType);
            // Only the table name, chosen from the bill type by BillTypeOfTable, is formatted into
            // the SQL; the id and the type stay bound parameters.
            string sql = string.Format("select BillDate,SID from {0} where BillnumberId=@BillNumberID and BillType=@BillType", 
                BillTypeOfTable.GetIndexTable(RedWordBillType));
            // The lookup runs on the current transaction, and its BillDate and SID are passed to
            // the procedure so that the red bill takes the blue bill's date and branch.
            var model = _dbContext.QueryFirstOrDefault(sql, param, _dbContext.Transaction);
            param.Add("@BillDate", model.BillDate);
            param.Add("@EID", RedWordBillType);
            param.Add("@SID", model.SID);
            param.Add("@redreason", RedReason);
            // These output parameters receive the new bill id, a return code and a message from
            // the procedure.
            param.Add("@NewBillNumberID", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            _dbContext.Execute("Gp_RedWord_InsertBill", param, _dbContext.Transaction, null, CommandType.StoredProcedure);
            // The condition is true only when @intReturn is nonzero and @strMsg is non-empty; a
            // nonzero code with an empty message goes on to the id read below.
            BillHandleResultException.ThrowError(param.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(param.Get<string>("@strMsg")), param.Get<string>("@strMsg"));
            RedWordRedBillnumberId = param.Get<int>("@NewBillNumberID");
        }

        /// <summary>
        /// 提交后删除之前缓存的临时历史数据,因为在此处有历史记录，历史信息保存已经不正确了，所以只能删缓存数据
        /// </summary>
        protected override void HandleCommitAfter()
        {
            // Base handling runs first, and the cache cleanup follows it.
            base.HandleCommitAfter();
            var deleter = new BillDeleteService();
            // Only the blue bill's id is passed, keyed by the red-word bill type; the new red bill
            // id is not in the dictionary.
            deleter.HandleCommitAfter(new Dictionary<BillType, List<long>>()
                    {
                        {RedWordBillType,new List<long>{RedWordBlueBillnumberId } }
                    });
        }

    }
}
