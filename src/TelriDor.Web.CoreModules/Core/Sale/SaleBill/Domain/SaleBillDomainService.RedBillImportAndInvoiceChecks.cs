/*
 * Saves, audits and checks sale bills, and handles their red (reversing) bills, as part of a
 * partial domain service. The private red-bill helpers and ImportBill work through the IDbContext
 * and SaleBillEntity fields of this service and its current transaction, so both fields must be
 * set before those helpers run. RedBill asks a stored procedure to build a red bill.
 * DeleteRedBill, SetBlueBillDraft and UpdateReferQty remove the red bill's rows, put the blue bill
 * back to draft and add its quantities to ReferQty on the order lines it refers to. IfBillExists
 * and GetConfig read invoice, settlement and user-setting state through contexts of their own. The
 * check methods compare a loaded bill with an edited entity and put the first blocked change into
 * showError, leaving it empty when the edit may go ahead.
 */
using TelriDor.DbConnection;
using SaleStockInBillDetails = System.Collections.Generic.List<TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain.SaleBillDetailEntity>;
using System.Collections.Generic;
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Billings.Exceptions;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService : ISaleBillDomainService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 生成红字退货单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        private void RedBill(long billnumberid, int billtype, ref int returnValue, ref string returnMsg)
        {
            // The stored procedure Gp_RedWord does the red-bill work; this method only fills its
            // inputs and reads back its two output parameters.
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            long id = billnumberid;
            parameters.Add("@intBlueBillNumberID", id);
            parameters.Add("@intEID", SessionManager.EID);
            // The red reason and the IsAllModify flag come from the current SaleBillEntity, so
            // that field must be set before this method is called.
            parameters.Add("@strRedReason", this.SaleBillEntity.RedReason);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@isAllModify", this.SaleBillEntity.IsAllModify);
            // Output parameters are created with defaults of 0 and empty; they hold the
            // procedure's own result only after Execute returns.
            parameters.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
            // Runs on IDbContext.Transaction, so the red bill commits or rolls back together with
            // the caller's other work. The value 3600 is passed on with the call.
            IDbContext.Execute("Gp_RedWord", parameters, IDbContext.Transaction, 3600, System.Data.CommandType.StoredProcedure);
            // The code and message go back through the ref arguments, and this method does not
            // judge them; the caller decides what a given returnValue means.
            returnValue = parameters.Get<int>("@intReturn");
            returnMsg = parameters.Get<string>("@strMsg");
        }

        /// <summary>
        /// Deletes each red bill linked to the current blue bill, and then deletes the link rows
        /// themselves; all of it runs in the shared transaction.
        /// </summary>
        private void DeleteRedBill()
        {
            // Each link row becomes one string "red,blue". For example, red 205 and blue 101 give
            // "205,101".
            string sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";

            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@intBillNumberID", this.SaleBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)this.SaleBillEntity.BillType);

            // Zero link rows means the loop does nothing, and only the final delete of link rows
            // runs.
            var dt = IDbContext.Select(sql, parameters, IDbContext.Transaction);
            foreach (IHashObject item in dt)
            {
                // The pair string is split, each part is parsed as a long and the parts are joined
                // again. Only integer text reaches the IN lists that string.Format builds, and a
                // part that is not numeric throws FormatException.
                string ids = item.GetValue<string>("billids");
                ids = string.Join<long>(",", Array.ConvertAll(ids.Split(','), long.Parse));

                // A new parameter set is built for each row, so that the Execute calls do not
                // share one parameter collection.
                parameters = new TelriDor.DbConnection.SqlDbParameters();
                parameters.Add("@intBillNumberID", this.SaleBillEntity.BillNumberId);
                parameters.Add("@BillType", (int)this.SaleBillEntity.BillType);
                // The same id list fills all thirteen placeholders. Main_InOutStockTable and
                // Main_ListTable lose rows for both ids, the blue bill included. The serial and
                // Bill_* deletes leave out the current bill id, so with ids "205,101" and the
                // current bill 101 only the rows of 205 go from those tables. The last statement
                // uses its own BillType filter and does not depend on the id list.
                IDbContext.Execute(
                    string.Format(@"
                                    DELETE Main_InOutStockTable  WHERE BillNumberId in ({0}) AND BillType=@BillType 
                                    DELETE Main_ListTable  WHERE BillNumberId in ({1}) AND BillType=@BillType
                                    DELETE Main_InoutPtypeSerial  WHERE BillNumberId in ({2}) AND BillType=@BillType AND BillNumberID<>@intBillNumberID  
                                    

                                    DELETE Bill_SaleIndex WHERE BillNumberId in ({3}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_SaleBill WHERE BillNumberId in ({4}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({5}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE Bill_SaleFeeBill WHERE BillNumberId in ({6}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_FeeAccount WHERE BillNumberId in ({7}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_FeeAccount_UserDefine WHERE BillNumberId in ({8}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_FeeMulAccount WHERE BillNumberId in ({9}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE Bill_SaleIndex_UserDefine WHERE BillNumberId in ({10}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_SaleBill_UserDefine WHERE BillNumberId in ({11}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_SaleBill_Serial WHERE BillNumberID in({12}) AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE Bill_MulAccount WHERE BillType=36 AND BillNumberID NOT IN (SELECT BillNumberID FROM Bill_FundIndex WHERE BillType=36)

	                                ", ids, ids, ids, ids, ids, ids, ids, ids, ids, ids, ids, ids, ids),
                    parameters, IDbContext.Transaction);

            }

            // Removes every link row in which the current bill is either the blue or the red side,
            // for its bill type. This runs after the loop, because the loop reads those rows to
            // find which red bills to delete.
            sql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@BillNumberId", this.SaleBillEntity.BillNumberId);
            parameters.Add("@BillType", (int)this.SaleBillEntity.BillType);
            IDbContext.Execute(sql, parameters, IDbContext.Transaction);
        }

        /// <summary>
        /// 蓝字单变草稿
        /// </summary>
        private void SetBlueBillDraft()
        {
            // Clears Redword and sets Draft=1 on the index row first; the second statement below
            // does the same on the detail rows of Bill_SaleBill.
            string sql = @"UPDATE  Bill_SaleIndex SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType ";
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@intBillNumberID", this.SaleBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)this.SaleBillEntity.BillType);
            IDbContext.Execute(sql, parameters, IDbContext.Transaction);

            // Reuses the parameter collection of the first update, which already holds both values
            // for this bill.
            sql = @"UPDATE  Bill_SaleBill SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType ";

            parameters.Add("@intBillNumberID", this.SaleBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)this.SaleBillEntity.BillType);
            IDbContext.Execute(sql, parameters, IDbContext.Transaction);
        }

        /// <summary>
        /// 修改表身参考数量
        /// </summary>
        private void UpdateReferQty()
        {
            string sql = @"UPDATE  a
                                SET ReferQty=ISNULL(a.ReferQty,0)+ISNULL(b.Qty,0)
                                FROM Bill_OrderBill a
                                INNER JOIN 
                                (
                                    SELECT OrderBillNumberID,OrderBillType,OrderBillID,SUM(Qty) Qty
                                    FROM Bill_SaleBill 
                                    WHERE BillNumberId = @intBillNumberId and BillType = @intBillType
                                    AND OrderBillNumberID>0
                                    GROUP BY OrderBillNumberID,OrderBillType,OrderBillID
                                ) b
                                ON b.OrderBillNumberID=a.BillNumberID AND b.OrderBillType=a.BillType AND b.OrderBillID=a.ID
                                ";
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@intBillNumberID", this.SaleBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)this.SaleBillEntity.BillType);

            // Runs in the shared transaction, so the ReferQty change is rolled back together with
            // the rest of the bill work.
            IDbContext.Execute(sql, parameters, IDbContext.Transaction);
        }

        /// <summary>
        /// Imports one bill in a single transaction: save, then audit, then log, then commit. On a
        /// BillHandleResultException it rolls back and returns an error ResultInfo; other exception
        /// types are not caught here.
        /// </summary>
        public TelriDor.ResultInfo ImportBill(TelriDor.DbConnection.IDbContext dbContext, SaleBillEntity entity)
        {
            TelriDor.ResultInfo result = new TelriDor.ResultInfo();

            // Sets the shared context before anything else, because SaveCore, UpdateBillAuditState
            // and the other helpers run through this field.
            IDbContext = dbContext;

            // Starts a transaction only if none is open. Later the method commits or rolls back
            // whatever transaction is open, including one the caller started.
            if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();

            // The null check comes after the transaction may have started, and this exception is
            // outside the try below.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            try
            {
                // ImportType is set before the entity is stored and saved, so SaveCore sees the
                // marker.
                entity.ImportType = -989;//导入单据虚拟的单据服务类型
                this.SaleBillEntity = entity;
                // The save writes the bill inside the open transaction; its
                // BillHandleResultException is handled by the catch below.
                SaveCore(true);

                //审核
                UpdateBillAuditState(dbContext, entity);

                // Writes an import entry in the operation log. Most values come from
                // this.SaleBillEntity, which SaveCore may have filled in, such as BillNumberId.
                RecordBillOperationLog(this.SaleBillEntity.BillNumberId, (int)this.SaleBillEntity.BillType, entity.BillCode,
                    entity.BillDate, this.SaleBillEntity.DealBID, this.SaleBillEntity.BID, this.SaleBillEntity.EID, this.SaleBillEntity.DID, this.SaleBillEntity.NTotalMoney, BillOperationLog.BillOperationType.BillImport, true);

                // Success is set with an empty message before the commit.
                result.Success("");

                if (dbContext.HasBeginTransaction()) dbContext.Commit();
                return result;
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
            {
                // The message of the handling result is passed through to the caller, except in
                // one case.
                string message = ex.HandleResult.Message;
                // When the message contains the prompt about having the system generate a new bill
                // code, it is replaced with a plain duplicate-code failure. An import cannot
                // answer that prompt.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }

                // Rolls back only if a transaction is still open, then reports the error instead
                // of throwing it again.
                if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                result.Error(message);
                return result;
            }
        }

        /// <summary>
        /// Runs the audit-check procedure for the given bill against the Bill_SaleIndex table.
        /// </summary>
        public void UpdateBillAuditState(TelriDor.DbConnection.IDbContext dbContext, SaleBillEntity entity)
        {
            //使用传进来的IDbContext，保证业务处理和审核处理同事物
            TelriDor.DbConnection.SqlDbParameters parameter = new TelriDor.DbConnection.SqlDbParameters();
            parameter.Add("@BillNumberId", entity.BillNumberId);
            parameter.Add("@BillType", (int)entity.BillType);
            parameter.Add("@DID", entity.DID);
            // The table name is passed to the procedure as a parameter, so the same procedure can
            // serve other bill families.
            parameter.Add("@TableName", "Bill_SaleIndex");

            // Executes through the IDbContext field but with the transaction of the dbContext
            // argument, so the field has to point at that same context. ImportBill makes sure of
            // this by setting the field first.
            IDbContext.Execute("GP_BillAuditCheck", parameter, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// Reports whether the bill row exists and, if it does, fills in its MakeOutMode, the first
        /// settlement bill code and the first invoice code. The ref values are reset first, so a
        /// false return leaves them as 0 and empty.
        /// </summary>
        public bool IfBillExists(SaleBillEntity entity, ref int makeOutMode, ref string settleBillCode, ref string invoiceBillCode)
        {
            makeOutMode = 0;
            settleBillCode = string.Empty;
            invoiceBillCode = string.Empty;


            // Opens a fresh context from the factory and outside any current transaction, so it
            // sees only committed data. The using block disposes it.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
                // The outer query returns at most one row for the bill. Subquery b takes the
                // earliest linked AR/AP bill with RedWord=0, by BillDate and then BillCode.
                // Subquery c takes the earliest invoice found through either invoice-line table,
                // and only when MakeOutMode is not 0; otherwise the invoice code comes back as
                // empty.
                string sql = @"
                    SELECT Top 1 a.BillNumberID,a.MakeOutMode,ISNULL(b.SettleBillCode,'') SettleBillCode,ISNULL(c.InvoiceBillCode,'') InvoiceBillCode
	                FROM Bill_SaleIndex a
	                LEFT JOIN 
	                (
		                SELECT TOP 1 a.BillNumberID,a.BillType,a.MakeOutMode,ISNULL(c.BillCode,'') SettleBillCode
		                FROM Bill_SaleIndex a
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
                        FROM Bill_SaleIndex a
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
	                WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType
                ";
                parameters.Add("@billnumberid", entity.BillNumberId);
                parameters.Add("@billtype", entity.BillType);

                IHashObject row = new HashObject();
                // SelectFirstRow replaces the empty HashObject built on the line above. A null
                // result means no Bill_SaleIndex row matched the id and type.
                row = dbContext.SelectFirstRow(sql, parameters);

                if (row == null)
                {
                    return false;
                }
                else
                {
                    // The ISNULL calls in the query turn missing settlement and invoice codes into
                    // empty strings instead of nulls.
                    makeOutMode = row.GetValue<int>("makeoutmode");
                    settleBillCode = row.GetValue<string>("settlebillcode");
                    invoiceBillCode = row.GetValue<string>("invoicebillcode");
                    return true;
                }
            }
        }

        /// <summary>
        /// Reads four invoice and settlement edit settings from Sys_Userconfig as one row; the
        /// entity argument is not used.
        /// </summary>
        public IHashObject GetConfig(SaleBillEntity entity)
        {
            // Each column is a scalar subquery, so a setting with no row gives NULL. Because there
            // is no FROM clause, the query itself yields a single row.
            string sql = @"
                                SELECT
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='salebillinvoicemodify'
                                )   billinvoicemodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='salebillinvoicemodifyoption'
                                )   billinvoicemodifyoption,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='salebillsettlementmodify'
                                )   billsettlementmodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='salebillsettlementmodifyoption'
                                )   billsettlementmodifyoption
                                

                                
                                
                                ";
            // Uses its own context from the factory, outside the service's transaction, and
            // disposes it when done.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject row = new HashObject();
                row = dbContext.SelectFirstRow(sql);

                // A null result becomes an empty HashObject, so callers always get a row object
                // back.
                if (row == null)
                {
                    row = new HashObject();
                }
                return row;
            }
        }

        /// <summary>
        /// 销售单据修改校验
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode"></param>
        /// <param name="showError"></param>
        public void ModifyIndexCheck(string checkMode, SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, string promptbillcode, ref string showError)
        {
            // Empty showError means the check passed; every check method in this file uses the
            // same rule.
            showError = string.Empty;

            // checkMode is the table name given by the caller, with the prompt bill code added in
            // brackets for the message.
            checkMode = checkMode + "【" + promptbillcode + "】";

            // Compares CID first. The BID comparison runs only if CID matched, so at most one
            // message is set, and both cases share the same text.
            if (billData.CID != entity.CID)
            {
                showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，币种），不能全面修改该单据！";
            }

            if (showError == string.Empty && billData.BID != entity.BID)
            {
                showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，币种），不能全面修改该单据！";
            }
        }

        /// <summary>
        /// 全面修改销售发票校验 MakeOutMode=1
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode"></param>
        /// <param name="showError"></param>
        public void FullInvoiceCheck(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;

            // tableName and inOutMode are used only to build the user-facing messages below.
            string tableName = "销售发票", inOutMode = "开票";

            // The header check runs first; every later step is skipped once it sets showError.
            ModifyIndexCheck(tableName, billData, entity, promptbillcode, ref showError);

            //校验明细行增加、减少、不一致
            if (showError == string.Empty)
            {
                // With full invoicing the line count must not change, so adding or removing a
                // detail line fails here before any values are compared.
                if (billData.Details.Count != entity.Details.Count)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，商品明细不允许添加、删除！";
                    return;
                }
            }

            //表尾数据
            if (showError == string.Empty)
            {
                // Total money is checked before the rounding-off amount, so when both changed only
                // the total is reported.
                if (billData.NTotalMoney != entity.NTotalMoney)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，不允许修改金额！";
                    return;
                }

                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，不允许修改表尾抹零金额！";
                    return;
                }
            }

            //明细行数据
            if (showError == string.Empty)
            {
                // bill1Dts holds the saved lines and bill2Dts the edited lines. Each saved line is
                // looked up by ID in the edited list.
                List<SaleBillOutputDetailEntity> bill1Dts = billData.Details;
                SaleStockInBillDetails bill2Dts = entity.Details;
                for (int i = 0; i < bill1Dts.Count && showError == string.Empty; i++)
                {
                    bool isFind = false;
                    // The inner loop does not stop at the first ID match; if IDs repeat, every
                    // matching edited line is compared.
                    for (int j = 0; j < bill2Dts.Count && showError == string.Empty; j++)
                    {
                        if (bill1Dts[i].ID == bill2Dts[j].ID)
                        {
                            isFind = true;
                            // Any change to the product, any price or amount (in both currency
                            // columns), Qty, MQty, FloatQty, Discount or Tax blocks the edit.
                            // Fields not listed here may still change.
                            if (bill1Dts[i].PID != bill2Dts[j].PID ||   //商品编号
                            bill1Dts[i].Price != bill2Dts[j].Price ||                        //价格
                            bill1Dts[i].NPrice != bill2Dts[j].NPrice ||                      //本币价格
                            bill1Dts[i].Total != bill2Dts[j].Total ||                        //金额
                            bill1Dts[i].NTotal != bill2Dts[j].NTotal ||                      //本币金额
                            bill1Dts[i].DiscountPrice != bill2Dts[j].DiscountPrice ||        //折后单价
                            bill1Dts[i].NDiscountPrice != bill2Dts[j].NDiscountPrice ||      //本币折后单价
                            bill1Dts[i].DiscountTotal != bill2Dts[j].DiscountTotal ||        //折后金额
                            bill1Dts[i].NDiscountTotal != bill2Dts[j].NDiscountTotal ||      //本币折后金额
                            bill1Dts[i].TaxPrice != bill2Dts[j].TaxPrice ||                  //单价
                            bill1Dts[i].NTaxPrice != bill2Dts[j].NTaxPrice ||                //本币单价
                            bill1Dts[i].TaxTotal != bill2Dts[j].TaxTotal ||                  //金额
                            bill1Dts[i].NTaxTotal != bill2Dts[j].NTaxTotal ||                //本币金额
                            bill1Dts[i].NTaxMoney != bill2Dts[j].NTaxMoney ||                //本币税额
                            bill1Dts[i].TaxMoney != bill2Dts[j].TaxMoney ||                  //税额
                            bill1Dts[i].Qty != bill2Dts[j].Qty ||                            //数量
                            bill1Dts[i].MQty != bill2Dts[j].MQty ||                          //辅助数量
                            bill1Dts[i].FloatQty != bill2Dts[j].FloatQty ||                  //尾差数量
                            bill1Dts[i].Discount != bill2Dts[j].Discount ||                  //折扣
                            bill1Dts[i].Tax != bill2Dts[j].Tax)                              //税率
                            {
                                // i+1 is the 1-based position in the saved list; for example a
                                // change on the third saved line reports 3.
                                showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！！原第【" + (i + 1).ToString() + "】行已被修改！";
                                return;
                            }

                        }

                    }

                    //未找到明细行
                    if (!isFind)
                    {
                        // A saved line whose ID is not among the edited lines counts as deleted,
                        // and the error names its 1-based position.
                        showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，明细行不能被删除！原第【" + (i + 1).ToString() + "】行已被修改！";
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// 按往来发票修改销售发票校验MakeOutMode=3
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode"></param>
        /// <param name="showError"></param>
        public void PTypeInvoiceCheck(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;

            string tableName = "销售发票", inOutMode = "开票";

            // Unlike the full-invoice check, this one does not compare line counts or NTotalMoney;
            // only the rounding-off amount and the invoiced lines are fixed.
            ModifyIndexCheck(tableName, billData, entity, promptbillcode, ref showError);

            //表尾数据
            if (showError == string.Empty)
            {
                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，不允许修改表尾抹零金额！";
                    return;
                }
            }

            //明细行数据
            if (showError == string.Empty)
            {
                // Lines may be added here, because only saved lines are looped over and new edited
                // lines are never checked.
                List<SaleBillOutputDetailEntity> bill1Dts = billData.Details;
                SaleStockInBillDetails bill2Dts = entity.Details;
                for (int i = 0; i < bill1Dts.Count && showError == string.Empty; i++)
                {
                    // Only saved lines with IfInvoice equal to 1 are checked, so lines without
                    // that flag may be changed or removed freely.
                    if (bill1Dts[i].IfInvoice == decimal.One)
                    {
                        bool isFind = false;
                        // As in the full check, every edited line with a matching ID is compared.
                        for (int j = 0; j < bill2Dts.Count && showError == string.Empty; j++)
                        {
                            if (bill1Dts[i].ID == bill2Dts[j].ID)
                            {
                                isFind = true;
                                if (bill1Dts[i].PID != bill2Dts[j].PID ||   //商品编号
                                bill1Dts[i].Price != bill2Dts[j].Price ||                        //价格
                                bill1Dts[i].NPrice != bill2Dts[j].NPrice ||                      //本币价格
                                bill1Dts[i].Total != bill2Dts[j].Total ||                        //金额
                                bill1Dts[i].NTotal != bill2Dts[j].NTotal ||                      //本币金额
                                bill1Dts[i].DiscountPrice != bill2Dts[j].DiscountPrice ||        //折后单价
                                bill1Dts[i].NDiscountPrice != bill2Dts[j].NDiscountPrice ||      //本币折后单价
                                bill1Dts[i].DiscountTotal != bill2Dts[j].DiscountTotal ||        //折后金额
                                bill1Dts[i].NDiscountTotal != bill2Dts[j].NDiscountTotal ||      //本币折后金额
                                bill1Dts[i].TaxPrice != bill2Dts[j].TaxPrice ||                  //单价
                                bill1Dts[i].NTaxPrice != bill2Dts[j].NTaxPrice ||                //本币单价
                                bill1Dts[i].TaxTotal != bill2Dts[j].TaxTotal ||                  //金额
                                bill1Dts[i].NTaxTotal != bill2Dts[j].NTaxTotal ||                //本币金额
                                bill1Dts[i].NTaxMoney != bill2Dts[j].NTaxMoney ||                //本币税额
                                bill1Dts[i].TaxMoney != bill2Dts[j].TaxMoney ||                  //税额
                                bill1Dts[i].Qty != bill2Dts[j].Qty ||                            //数量
                                bill1Dts[i].MQty != bill2Dts[j].MQty ||                          //辅助数量
                                bill1Dts[i].FloatQty != bill2Dts[j].FloatQty ||                  //尾差数量
                                bill1Dts[i].Discount != bill2Dts[j].Discount ||                  //折扣
                                bill1Dts[i].Tax != bill2Dts[j].Tax)                              //税率
                                {
                                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1).ToString() + "】行已被修改！";
                                    return;
                                }
                            }
                        }

                        //未找到明细行
                        if (!isFind)
                        {
                            // An invoiced line missing from the edited list fails with its 1-based
                            // position in the saved list.
                            showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，明细行不能被删除！原第【" + (i + 1).ToString() + "】行已被修改！";
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 销售单据收款结算单修改校验
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode"></param>
        /// <param name="showError"></param>
        public void ifSettleBillInvalidModify(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, string promptbillcode, ref string showError)
        {
            // Follows the same order of checks as the full-invoice check, with the receipt table
            // name and settlement wording in the messages.
            showError = string.Empty;
            string tableName = "收款单", inOutMode = "结算";

            ModifyIndexCheck(tableName, billData, entity, promptbillcode, ref showError);

            //校验明细行增加、减少、不一致
            if (showError == string.Empty)
            {
                // Once a bill is settled, detail lines cannot be added or removed, and the next
                // block fixes the totals as well.
                if (billData.Details.Count != entity.Details.Count)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，商品明细不允许添加、删除！";
                    return;
                }
            }

            //表尾数据
            if (showError == string.Empty)
            {
                if (billData.NTotalMoney != entity.NTotalMoney)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，不允许修改金额！";
                    return;
                }

                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，不允许修改表尾抹零金额！";
                    return;
                }
            }

            //明细行数据
            if (showError == string.Empty)
            {
                List<SaleBillOutputDetailEntity> bill1Dts = billData.Details;
                SaleStockInBillDetails bill2Dts = entity.Details;
                // isFind is reset for each saved line, and the inner loop also stops at the first
                // matching ID.
                bool isFind = false;
                for (int i = 0; i < bill1Dts.Count && showError == string.Empty; i++)
                {
                    isFind = false;
                    for (int j = 0; j < bill2Dts.Count && showError == string.Empty && !isFind; j++)
                    {
                        if (bill1Dts[i].ID == bill2Dts[j].ID)
                        {
                            isFind = true;
                            // The same field list as the invoice checks, without MQty, so a change
                            // to the auxiliary quantity alone passes this check.
                            if (bill1Dts[i].PID != bill2Dts[j].PID ||   //商品编号
                            bill1Dts[i].Price != bill2Dts[j].Price ||                        //价格
                            bill1Dts[i].NPrice != bill2Dts[j].NPrice ||                      //本币价格
                            bill1Dts[i].Total != bill2Dts[j].Total ||                        //金额
                            bill1Dts[i].NTotal != bill2Dts[j].NTotal ||                      //本币金额
                            bill1Dts[i].DiscountPrice != bill2Dts[j].DiscountPrice ||        //折后单价
                            bill1Dts[i].NDiscountPrice != bill2Dts[j].NDiscountPrice ||      //本币折后单价
                            bill1Dts[i].DiscountTotal != bill2Dts[j].DiscountTotal ||        //折后金额
                            bill1Dts[i].NDiscountTotal != bill2Dts[j].NDiscountTotal ||      //本币折后金额
                            bill1Dts[i].TaxPrice != bill2Dts[j].TaxPrice ||                  //单价
                            bill1Dts[i].NTaxPrice != bill2Dts[j].NTaxPrice ||                //本币单价
                            bill1Dts[i].TaxTotal != bill2Dts[j].TaxTotal ||                  //金额
                            bill1Dts[i].NTaxTotal != bill2Dts[j].NTaxTotal ||                //本币金额
                            bill1Dts[i].NTaxMoney != bill2Dts[j].NTaxMoney ||                //本币税额
                            bill1Dts[i].TaxMoney != bill2Dts[j].TaxMoney ||                  //税额
                            bill1Dts[i].Qty != bill2Dts[j].Qty ||                            //数量
                            bill1Dts[i].FloatQty != bill2Dts[j].FloatQty ||                  //尾差数量
                            bill1Dts[i].Discount != bill2Dts[j].Discount ||                  //折扣
                            bill1Dts[i].Tax != bill2Dts[j].Tax)                              //税率
                            {
                                showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1).ToString() + "】行已被修改！";
                                return;
                            }

                        }

                    }

                    //未找到明细行
                    if (!isFind)
                    {
                        // For a missing line the message says the line was deleted, giving its
                        // 1-based position in the saved list.
                        showError = "该单据已被" + tableName + "【" + promptbillcode + "】等" + inOutMode + "，明细行不能被删除！原第【" + (i + 1).ToString() + "】行已被删除！";
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// 判断是否有已生成的发票，或是否有过收款结算行为
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="MakeOutMode">0未开票 1全额开票  3按往来发票开票</param>
        /// <param name="promptbillcode"></param>
        /// <param name="showError"></param>
        public void IfInvoiceValidModify(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, int MakeOutMode, string promptbillcode, ref string showError)
        {
            // Chooses the invoice check by MakeOutMode. The parameter doc lists 0, 1 and 3.
            showError = string.Empty;

            // Only a value of 1 selects the full-invoice check.
            if (MakeOutMode == 1)
            {
                FullInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
            else
            {
                // Every other value, 0 and 3 included, goes to the per-invoiced-line check.
                PTypeInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
        }
    }
}
