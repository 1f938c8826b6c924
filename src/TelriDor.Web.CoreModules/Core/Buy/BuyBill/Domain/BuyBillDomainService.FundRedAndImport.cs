/*
 * Reverses and cleans up the records tied to a purchase bill, and also imports purchase bills and
 * reads the links and settings that decide whether one may be modified. DealFundBill finds the
 * live fund bills raised from the current BuyBillEntity, reverses each one through RedBill, and
 * then deletes both the red and the blue fund bills. DeleteRedBill removes the purchase bill's own
 * red/blue pair rows but keeps rows with the bill's own id in most tables. These private steps
 * read BuyBillEntity and run on IDbContext under its current transaction, so both must be set
 * before they are called. ImportBill sets both, then saves, runs the audit check, logs, and
 * commits or rolls back; IfBillExists and GetConfig each open a separate context outside that
 * transaction.
 */
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.Standard;
using JalviTec.ORM;
using System.Data;
using TelriDor;
using AutoMapper;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.BillHelper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using Castle.Windsor;
using TelriDor.Web.Languages;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 处理费用相关单据
        /// </summary>
        private void DealFundBill(ref int returnValue, ref string returnMsg, ref long fundBillNumberID)
        {
            // Selects only fund bills whose source is this purchase bill and that are neither red
            // (RedWord=0) nor drafts (Draft=0), so fund bills that were already reversed are not
            // reversed again.
            string sql = @"SELECT BillNumberID,BillType 
                FROM Bill_FundIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", this.BuyBillEntity.BillNumberId);
            parameter.Add("@intBillType", (int)this.BuyBillEntity.BillType);
            IHashObjectList dataList = IDbContext.Select(sql, parameter, IDbContext.Transaction);

            // Collects the reversed fund bill ids as a comma-separated list, for example
            // "101,102", which later feeds both the delete service and the IN clause of the
            // red-pair lookup.
            string billumberids = string.Empty;
            int ntype = 36;
            // The out values are reset first, so an empty result leaves returnValue 0, returnMsg
            // empty and fundBillNumberID 0. After the loop fundBillNumberID holds the last id that
            // was processed.
            fundBillNumberID = 0;
            returnValue = 0;
            returnMsg = "";
            foreach (IHashObject item in dataList)
            {
                fundBillNumberID = item.GetValue<long>("billnumberid");
                // Every fund bill is reversed under the same fixed type ntype and not under the
                // type read from the row; RedBill writes the procedure's result code and message
                // into the caller's variables.
                this.RedBill(fundBillNumberID, ntype, ref returnValue, ref returnMsg);

                // A nonzero code stops the loop at the first failure, so the failing id is not
                // added to the list and the cleanup block below is skipped for every bill.
                if (returnValue != 0)
                    break;

                if (billumberids == "")
                    billumberids = fundBillNumberID.ToString();
                else
                    billumberids = billumberids + "," + fundBillNumberID.ToString();
            }

            // Cleanup runs only when at least one fund bill was found and all of the reversals
            // returned 0.
            if (dataList != null && dataList.Count != 0 && returnValue == 0)
            {
                BillDeleteService deleteService = new BillDeleteService();
                Dictionary<BillType, List<long>> deleteBills = new Dictionary<BillType, List<long>>();
                // The list string is split back into longs under the single type key, so "101,102"
                // becomes [101, 102].
                deleteBills.Add((BillType)ntype, billumberids.Split(new char[] { ',' }).Select(id => Convert.ToInt64(id)).ToList());
                // The delete service's after-commit handling gets the ids before their rows are
                // removed below.
                deleteService.HandleCommitAfter(deleteBills);

                // Each link row gives its red and blue ids joined as one string such as "205,101"
                // (red first). The blue side is matched against the ids reversed above, so the
                // result holds the red bills that Gp_RedWord generated for them.
                sql = string.Format(@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         WHERE BlueBillNumberId in ({0}) and BillType = @intBillType ", billumberids);
                parameter = new SqlDbParameters();
                parameter.Add("@intBillType", ntype);
                IHashObjectList redList = IDbContext.Select(sql, parameter, IDbContext.Transaction);
                foreach (IHashObject item in redList)
                {
                    string billids = item.GetValue<string>("billids");
                    parameter = new SqlDbParameters();
                    parameter.Add("@BillType", ntype);
                    // Deletes both the red and the blue fund bill of each pair from the list, fund
                    // index, account, money bill and their user-defined tables, and finally
                    // removes the red-word link rows themselves. All of it runs on the same
                    // transaction.
                    IDbContext.Execute(string.Format(@"
                                    DELETE Main_ListTable  WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Bill_FundIndex WHERE BillNumberId in ({0}) AND BillType=@BillType 
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({0}) AND BillType=@BillType 
                                    DELETE Bill_MoneyBill WHERE BillNumberId in ({0}) AND BillType = @BillType 
                                    DELETE Bill_FundIndex_UserDefine WHERE BillNumberId in ({0}) AND BillType = @BillType 
                                    DELETE Bill_MoneyBill_UserDefine WHERE BillNumberId in ({0}) AND BillType = @BillType 
                                    DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID in ({0}) or RedBillNumberID in ({0})) AND BillType=@BillType
	                                ", billids), parameter, IDbContext.Transaction);
                }
            }
        }

        /// <summary>
        /// 红冲单据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        private void RedBill(long billnumberid, int billtype, ref int returnValue, ref string returnMsg)
        {
            // Sends to the Gp_RedWord procedure the id of the bill to reverse, the session EID,
            // and the red reason and IsAllModify flag of the current purchase bill, so a fund bill
            // is reversed with the purchase bill's reason.
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@intBlueBillNumberID", billnumberid);
            parameter.Add("@intEID", SessionManager.EID);
            parameter.Add("@strRedReason", this.BuyBillEntity.RedReason);
            parameter.Add("@intBillType", billtype);
            parameter.Add("@isAllModify", this.BuyBillEntity.IsAllModify);

            // Output parameters carry the procedure's result code and message; callers treat 0 as
            // success.
            parameter.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parameter.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            // Runs inside the current transaction, with 3600 passed as the command timeout.
            IDbContext.Execute("Gp_RedWord", parameter, IDbContext.Transaction, 3600, CommandType.StoredProcedure);

            // The outputs are read only after Execute returns, which is when the procedure has
            // filled them in.
            returnValue = parameter.Get<int>("@intReturn");
            returnMsg = parameter.Get<string>("@strMsg");
        }

        /// <summary>
        /// 删除红冲产生的单据
        /// </summary>
        private void DeleteRedBill()
        {
            // Finds the red/blue pairs in which the current purchase bill is the blue bill, each
            // pair returned as one "red,blue" id string.
            string sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", this.BuyBillEntity.BillNumberId);
            parameter.Add("@intBillType", (int)this.BuyBillEntity.BillType);
            IHashObjectList dataList = IDbContext.Select(sql, parameter, IDbContext.Transaction);

            // One delete batch runs for each pair, so when a bill was reversed more than once,
            // each of its red bills is cleaned up.
            foreach (IHashObject item in dataList)
            {
                string billids = item.GetValue<string>("billids");
                parameter = new SqlDbParameters();
                parameter.Add("@intBillNumberID", this.BuyBillEntity.BillNumberId);
                parameter.Add("@BillType", (int)this.BuyBillEntity.BillType);
                // The pair string fills each IN clause, so both the red and the blue ids are
                // targeted. Most tables exclude the current bill's own id with NOT IN or <>, so
                // the red bill's rows go and the purchase bill's rows stay. Main_InOutStockTable
                // and Main_ListTable have no such exclusion, and Bill_BuyBill_Serial is filtered
                // by id alone, without bill type.
                IDbContext.Execute(string.Format(@"
                                    DELETE Main_InOutStockTable  WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Main_ListTable  WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Main_InoutPtypeSerial  WHERE BillNumberId in ({0}) AND BillType=@BillType AND BillNumberID<>@intBillNumberID

                                    DELETE Bill_BuyIndex WHERE BillNumberId in ({0}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_BuyBill WHERE BillNumberId in ({0}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({0}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE Bill_BuyFeeBill WHERE BillNumberId in ({0}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_FeeAccount WHERE BillNumberId in ({0}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_FeeAccount_UserDefine WHERE BillNumberId in ({0}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_FeeMulAccount WHERE BillNumberId in ({0}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE Bill_BuyIndex_UserDefine WHERE BillNumberId in ({0}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_BuyBill_UserDefine WHERE BillNumberId in ({0}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_BuyBill_Serial WHERE BillNumberID in({0}) AND BillNumberID NOT IN (@intBillNumberID)
	                                ", billids), parameter, IDbContext.Transaction);
            }

            // Once the paired rows are deleted, removes every red-word link in which the current
            // bill is either the blue or the red side.
            sql = "DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parameter = new SqlDbParameters();
            parameter.Add("@BillNumberId", this.BuyBillEntity.BillNumberId);
            parameter.Add("@BillType", (int)this.BuyBillEntity.BillType);
            IDbContext.Execute(sql, parameter, IDbContext.Transaction);
        }

        /// <summary>
        /// 审核时将蓝单置为 单据草稿
        /// </summary>
        private void SetBlueBillDraft()
        {
            // Sets the index row back to not-red and draft (Redword=0, Draft=1) for the current
            // bill id and type.
            string sql = @"UPDATE  Bill_BuyIndex SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType ";

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", this.BuyBillEntity.BillNumberId);
            parameter.Add("@intBillType", (int)this.BuyBillEntity.BillType);
            IDbContext.Execute(sql, parameter, IDbContext.Transaction);


            // The detail rows get the same flags, so the index and the details agree on the bill's
            // state.
            sql = @"UPDATE  Bill_BuyBill SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType ";
            parameter.Add("@intBillNumberID", this.BuyBillEntity.BillNumberId);
            parameter.Add("@intBillType", (int)this.BuyBillEntity.BillType);
            IDbContext.Execute(sql, parameter, IDbContext.Transaction);
        }

        /// <summary>
        /// 修改时要更新关联订单量
        /// </summary>
        private void UpdateReferQty()
        {
            string sql = @"UPDATE  a
                                SET ReferQty=ISNULL(a.ReferQty,0)+ISNULL(b.Qty,0)
                                FROM Bill_OrderBill a
                                INNER JOIN 
                                (
                                    SELECT OrderBillNumberID,OrderBillType,OrderBillID,SUM(Qty) Qty
                                    FROM Bill_BuyBill 
                                    WHERE BillNumberId = @intBillNumberId and BillType = @intBillType
                                    AND OrderBillNumberID>0
                                    GROUP BY OrderBillNumberID,OrderBillType,OrderBillID
                                ) b
                                ON b.OrderBillNumberID=a.BillNumberID AND b.OrderBillType=a.BillType AND b.OrderBillID=a.ID ";

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", this.BuyBillEntity.BillNumberId);
            parameter.Add("@intBillType", (int)this.BuyBillEntity.BillType);
            IDbContext.Execute(sql, parameter, IDbContext.Transaction);
        }

        /// <summary>
        /// 采购计划单执行状态
        /// </summary>
        private void WriteBuyRequestPlanState()
        {
            // The request-plan state is written only when at least one detail carries a full
            // source link (id, number id and type all above 0) or a full order link.
            if (this.BuyBillEntity.Details.Any(a =>
                    (a.FromBillID > 0 && a.FromBillNumberID > 0 && a.FromBillType > 0) ||
                    (a.OrderBillID > 0 && a.OrderBillNumberID > 0 && a.OrderBillType > 0)
            ))
            {
                // Passes the shared context and the whole entity, so the state is written inside
                // the same transaction.
                _ibuyRequestBillDomainService.WriteDetailPlanState(this.IDbContext, this.BuyBillEntity);
            }

        }

        /// <summary>
        /// 导入采购单，不需要返回单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, BuyBillEntity entity)
        {
            var result = new ResultInfo();
            // Assigning the instance context lets SaveCore and the helper methods use the caller's
            // connection. A transaction is started only when none is open, so the import can join
            // a transaction the caller already started.
            IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction())
                dbContext.BeginTransaction();

            if (entity == null)
                throw new NullReferenceException("entity");
            try
            {
                entity.ImportType = -989;  //EXCEL导入

                this.BuyBillEntity = entity;
                // Saves through the shared save path; the entity has to be assigned to
                // BuyBillEntity first, because SaveCore works on that field.
                SaveCore(true);

                // Runs the audit-state check procedure for the newly saved bill before the
                // operation is logged.
                UpdateBillAuditState(dbContext, this.BuyBillEntity);

                // Logs an Add operation with the saved bill's id, type, parties and total.
                this.RecordBillOperationLog(this.BuyBillEntity.BillNumberId, (int)this.BuyBillEntity.BillType, entity.BillCode, entity.BillDate,
                    this.BuyBillEntity.DealBID, this.BuyBillEntity.BID, this.BuyBillEntity.EID, this.BuyBillEntity.DID, this.BuyBillEntity.NTotalMoney,
                    TelriDor.Web.Logger.BillOperationLog.BillOperationType.Add, true);

                result.Success("");


                // Commits only when a transaction is still open, and the result reports success
                // with an empty message.
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();
                return result;
            }
            catch (BillHandleResultException ex)
            {
                // Only BillHandleResultException is caught here. The save path's question text
                // about automatically generating a new bill number is turned into a plain
                // "duplicate bill number, import failed" message, because an import cannot answer
                // that question.
                string msg = ex.HandleResult.Message;
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }

                // Rolls back the work of this import before returning the error result, so nothing
                // is left half saved.
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();

                result.Error(msg);
                return result;
            }

        }

        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, BuyBillEntity entity)
        {
            // Passes the bill's id, type and DID, with Bill_BuyIndex as the table to check, to the
            // GP_BillAuditCheck procedure.
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@BillNumberId", entity.BillNumberId);
            parameter.Add("@BillType", (int)entity.BillType);
            parameter.Add("@DID", entity.DID);
            parameter.Add("@TableName", "Bill_BuyIndex");

            // The command runs on the instance's IDbContext but with the transaction of the
            // dbContext argument. ImportBill sets both to the same context before it calls this.
            this.IDbContext.Execute("GP_BillAuditCheck", parameter, dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 单据操作检查
        /// 检查关联单据状态：是否已关联应收、发票、结转、费用、费用应收、费用发票、费用结转
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="makeOutMode"></param>
        /// <param name="settleBillCode"></param>
        /// <param name="chargeoffbillcode"></param>
        /// <param name="invoiceBillCode"></param>
        /// <param name="feeBillCode"></param>
        /// <param name="feeSettleBillCode"></param>
        /// <param name="feeChargeoffbillcode"></param>
        /// <returns></returns>
        public bool IfBillExists(BuyBillEntity entity, ref int makeOutMode, ref string settleBillCode, ref string invoiceBillCode, ref string chargeoffbillcode,
            ref string feeBillCode, ref string feeSettleBillCode, ref string feeChargeoffbillcode)
        {
            // Every out value is reset first, so callers get 0 and empty strings when no index row
            // exists.
            makeOutMode = 0;
            settleBillCode = string.Empty;
            invoiceBillCode = string.Empty;
            chargeoffbillcode = string.Empty;
            feeBillCode = string.Empty;
            feeSettleBillCode = string.Empty;
            feeChargeoffbillcode = string.Empty;
            // Opens a separate context from the factory, so the query reads outside any
            // transaction held by this service.
            using (IDbContext idbcontext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();
                // One row for the purchase bill, with the first linked settlement, invoice,
                // charge-off and fee bill codes. Each is the earliest by date and then code, and
                // takes '' through ISNULL when it is missing. Invoices count only when MakeOutMode
                // is not 0 and come from the union of both invoice detail tables. Fee bills are
                // the non-red fund bills raised from this bill, with their own settlement and
                // charge-off codes; the outer TOP 1 keeps one row.
                string sql = @"
                   
                    SELECT Top 1 a.BillNumberID,a.MakeOutMode,ISNULL(b.SettleBillCode,'') SettleBillCode,ISNULL(c.InvoiceBillCode,'') InvoiceBillCode,ISNULL(d.ChargeOffBillCode,'') ChargeOffBillCode,
                    ISNULL(e.FeeSettleBillCode,'') FeeSettleBillCode,ISNULL(e.FeeChargeOffBillCode,'') FeeChargeOffBillCode,ISNULL(e.FeeBillCode,'') FeeBillCode
                    FROM Bill_BuyIndex a
                    LEFT JOIN 
                    (
	                    SELECT TOP 1 a.BillNumberID,a.BillType,ISNULL(c.BillCode,'') SettleBillCode
	                    FROM Bill_BuyIndex a
	                    LEFT JOIN Bill_CompleteTotal b
	                    ON a.BillNumberID=b.GoodsBillNumberID AND a.BillType=b.BillType
	                    LEFT JOIN Bill_ARAPIndex	c
	                    ON b.MoneyBillNumberID=c.BillNumberID	
	                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND	c.RedWord=0
	                    ORDER BY c.BillDate,c.BillCode
                    ) b
                    ON	a.BillNumberId=b.BillNumberId AND a.BillType=b.BillType
                    LEFT JOIN
                    (
	                    SELECT TOP 1 a.BillNumberId,a.BillType,ISNULL(b.BillCode,'') InvoiceBillCode
                        FROM Bill_BuyIndex a
                        LEFT JOIN
                        (
	                        SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                        FROM
	                        (
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                        FROM Bill_Invoice_PType b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                        UNION
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                        FROM Bill_InvoiceBill b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                        ) b
	                        ORDER BY b.BillDate,b.BillCode
                        ) b
                        ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                        WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                        AND a.MakeOutMode<> 0
                    ) c
                    ON	a.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
                    LEFT JOIN 
                    (
	                    SELECT TOP 1 a.BillNumberID,a.BillType,ISNULL(c.BillCode,'') ChargeOffBillCode
	                    FROM Bill_BuyIndex a
	                    LEFT JOIN Bill_ChargeOffBill b
	                    ON a.BillNumberID=b.FromBillNumberID AND a.BillType=b.FromBillType
	                    LEFT JOIN Bill_ARAPIndex	c
	                    ON b.BillNumberID=c.BillNumberID	AND b.BillType=c.BillType
	                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND	c.RedWord=0
	                    ORDER BY c.BillDate,c.BillCode
                    ) d
                    ON	a.BillNumberId=d.BillNumberId AND a.BillType=d.BillType
                    LEFT JOIN
                    (
	                    SELECT a.FromBillNumberID,a.FromBillType,ISNULL(b.FeeSettleBillCode,'') FeeSettleBillCode,ISNULL(c.FeeChargeOffBillCode,'') FeeChargeOffBillCode,a.BillCode FeeBillCode
	                    FROM Bill_FundIndex a
	                    LEFT JOIN
	                    (
		                    SELECT TOP 1 a.BillNumberID,a.BillType,ISNULL(c.BillCode,'') FeeSettleBillCode
		                    FROM Bill_FundIndex a
		                    LEFT JOIN Bill_CompleteTotal b
		                    ON a.BillNumberID=b.GoodsBillNumberID AND a.BillType=b.BillType
		                    LEFT JOIN Bill_ARAPIndex	c
		                    ON b.MoneyBillNumberID=c.BillNumberID	
		                    WHERE a.FromBillNumberID=@BillNumberID AND a.FromBillType=@BillType AND	c.RedWord=0
		                    ORDER BY c.BillDate,c.BillCode
	                    ) b
	                    ON a.BillNumberId=b.BillNumberId AND a.BillType=b.BillType
	                    LEFT JOIN 
	                    (
		                    SELECT TOP 1 a.BillNumberID,a.BillType,ISNULL(c.BillCode,'') FeeChargeOffBillCode
		                    FROM Bill_FundIndex a
		                    LEFT JOIN Bill_ChargeOffBill b
		                    ON a.BillNumberID=b.FromBillNumberID AND a.BillType=b.FromBillType
		                    LEFT JOIN Bill_ARAPIndex	c
		                    ON b.BillNumberID=c.BillNumberID	AND b.BillType=c.BillType
		                    WHERE a.FromBillNumberID=@BillNumberID AND a.FromBillType=@BillType AND	c.RedWord=0
		                    ORDER BY c.BillDate,c.BillCode
	                    ) c
	                    ON a.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
	                    WHERE a.FromBillNumberID=@BillNumberID AND a.FromBillType=@BillType AND a.RedWord=0
                    ) e
                    ON a.BillNumberId=e.FromBillNumberID AND a.BillType=e.FromBillType
                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType
                   
                    
                    
                    


                ";

                parameter.Add("@billnumberid", entity.BillNumberId);
                parameter.Add("@billtype", entity.BillType);

                IHashObject data = new HashObject();
                data = idbcontext.SelectFirstRow(sql, parameter);
                // No row means the purchase bill is not in Bill_BuyIndex, so the method returns
                // false with the reset values.
                if (data == null)
                {
                    return false;
                }
                // Values are read by lowercase keys; the columns come back '' rather than NULL for
                // any link that is missing.
                makeOutMode = data.GetValue<int>("makeoutmode");
                settleBillCode = data.GetValue<string>("settlebillcode");
                invoiceBillCode = data.GetValue<string>("invoicebillcode");
                chargeoffbillcode = data.GetValue<string>("chargeoffbillcode");
                feeBillCode = data.GetValue<string>("feebillcode");
                feeSettleBillCode = data.GetValue<string>("feesettlebillcode");
                feeChargeoffbillcode = data.GetValue<string>("feechargeoffbillcode");

                return true;
            }


        }

        /// <summary>
        /// 获取采购单相关配置
        /// </summary>
        /// <param name="entity"></param>
        public IHashObject  GetConfig(BuyBillEntity entity)
        {
            // Reads four purchase-bill settings from Sys_Userconfig as scalar subqueries in a
            // single row. A setting that is not stored comes back as NULL in its column.
            string sql = @"
                                SELECT
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillinvoicemodify'
                                )   billinvoicemodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillinvoicemodifyoption'
                                )   billinvoicemodifyoption
,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillsettlementmodify'
                                )   billsettlementmodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillsettlementmodifyoption'
                                )   billsettlementmodifyoption
                                
                                
                                
                                ";

            // A separate context is used here as well, so the read does not join the service's
            // transaction.
            using (IDbContext idbcontext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                IHashObject co = new HashObject();
                co = idbcontext.SelectFirstRow(sql);
                // A null row is replaced by an empty HashObject, so callers always receive an
                // object and never null.
                if (co == null)
                {
                    co = new HashObject();
                }
                return co;
            }

        }

        /// <summary>
        /// 修改时检查关联单据的表头关键信息
        /// </summary>
        /// <param name="checkMode"></param>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode"></param>
        /// <param name="showError"></param>
        public void ModifyIndexCheck(string checkMode, BuyBill_LoadBillEntity billData, BuyBillEntity entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            // Appends the linked bill code inside 【】 to the check name, for example
            // "invoice【IN001】", so the message names the bill that blocks the change.
            checkMode = checkMode + "【" + promptbillcode + "】";

            // A settlement unit (CID) that differs from the loaded bill sets the error first; an
            // empty showError means the check passed.
            if (billData.CID != entity.CID)
                showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，币种），不能全面修改该单据！";
            if (showError == string.Empty)
            {
                // BID is compared only when CID matched, so only one message is produced and it is
                // the same text for both mismatches.
                if (billData.BID != entity.BID)
                    showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，币种），不能全面修改该单据！";
            }

        }
    }
}
