/*
 * Re-saves a subcontract receive bill through the all-modify path of a provider that has already
 * passed the bill, as one part of a partial class whose base supplies Table_Suffix, the modified
 * bill's key (AllModifyBillNumberId/AllModifyBillType) and the hook order. Before commit, it runs
 * three SQL batches: one lines up post and bill times across the index and stock tables, one
 * recomputes invoice status and one re-points attached fee rows to their source product rows.
 * After save, it calls the Web_UpdateBill stored procedure, stops on a negative return code and
 * then refreshes the last purchasing unit on the bill's serials. Every statement runs on the
 * current transaction of the context or db passed in. Operation-log entries go through
 * CommonDomainService.
 */
using AutoMapper;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using TelriDor.Web.Models;
using JalviTec.ORM;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Transactions;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// 保存方式二次审核-提供者
    /// </summary>
    public partial class SubContract_ReceiveBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractReceiveBillIndex_SaveDto, Bill_SubcontractIndex_Entity>, Galbenia.Dependency.IPerThreadDependency
    {
        /// <summary>
        /// Runs three SQL batches in a fixed order and only then calls the base step. The first
        /// batch reads the global temporary table named ##ModifyTable_SubcontractIndex_ plus
        /// Table_Suffix, so that table must already hold the modified bills' keys and their new
        /// posttime. If it holds no rows, the first batch changes nothing. The other two batches
        /// use AllModifyBillNumberId and AllModifyBillType from the base class instead.
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // The first six statements copy the edited posttime onto the bill's own index row and
            // its rows in each stock table, so every copy agrees. The last six touch only bills
            // generated from it (ImportType = -609, linked through FromBillNumberID/FromBillType).
            // They put each generated bill one second earlier than its source. For example, a
            // source with BillTime 10:00:00 gives a generated BillTime of 09:59:59. The generated
            // index row also gets posttime minus one second. The generated stock-table rows take
            // the posttime and billtime of their own index row.
            var sql = string.Format(@"update A set a.posttime=b.posttime
                        from Bill_SubcontractIndex A inner join ##ModifyTable_SubcontractIndex_{0} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_SubcontractIndex_{1} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_workshop A inner join ##ModifyTable_SubcontractIndex_{2} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_allot A inner join ##ModifyTable_SubcontractIndex_{3} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_subcontract A inner join ##ModifyTable_SubcontractIndex_{4} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_first A inner join ##ModifyTable_SubcontractIndex_{5} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update a set a.posttime=dateadd(ss,-1,b.posttime),a.billtime=(select dateadd(ss,-1,c.BillTime) from Bill_SubcontractIndex c where c.billnumberid=b.BillNumberID and c.billtype=b.billtype )
                        from Bill_SubcontractIndex a
                        inner join ##ModifyTable_SubcontractIndex_{6} b on a.FromBillNumberID=b.BillNumberID and a.FromBillType=b.BillType
                        where a.ImportType = -609;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from Main_InOutStockTable A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractIndex_{7} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_workshop A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractIndex_{8} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_allot A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractIndex_{9} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_subcontract A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractIndex_{10} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_first A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractIndex_{11} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;"
                        , Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix,
                        Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);

            // Table_Suffix is passed twelve times, once for each placeholder {0} through {11}, and
            // all twelve statements go as one command on db.Transaction. The generated bills'
            // index update must come before their five stock-table updates, because those copy
            // posttime and BillTime from the generated index row once it has been shifted.
            db.Execute(sql, transaction: db.Transaction);



            //更新发票状态
            sql = @"IF EXISTS(
		                SELECT BillNumberID
		                FROM Bill_SubcontractIndex
		                WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND MakeOutMode=1  AND IsInvoiceStop=0
	                )
	                BEGIN
		                UPDATE a
		                SET IsInvoiceDone=CASE WHEN a.NTotalMoney-a.NPreferenceMoney>a.NInvoiceMoney AND (a.NInvoiceMoney>0) THEN 1 WHEN a.NTotalMoney-a.NPreferenceMoney<=a.NInvoiceMoney THEN 2 ELSE 0 END
		                FROM Bill_SubcontractIndex a
		                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType
	                END
	                ELSE IF EXISTS(
		                SELECT BillNumberID
		                FROM Bill_SubcontractIndex
		                WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND MakeOutMode=2 AND IsInvoiceStop=0
	                )
	                BEGIN
		                --按商品
		                UPDATE a
		                SET IsInvoiceDone=CASE WHEN a.Qty>a.InvoiceMQty AND a.InvoiceMQty>0 THEN 1 WHEN a.Qty<=a.InvoiceMQty THEN 2 ELSE 0 END
		                FROM Bill_SubcontractReceiveBill_Product a
		                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType
		                IF EXISTS(
			                SELECT a.BillNumberID
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractReceiveBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND (b.IsInvoiceDone=1 OR b.IsInvoiceDone=0)
			                )
		                )
		                BEGIN
			                --未开票完成
			                UPDATE a
			                SET IsInvoiceDone=1
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractReceiveBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND (b.IsInvoiceDone=1 OR b.IsInvoiceDone=0)
			                )
		                END
		                IF EXISTS(
			                SELECT a.BillNumberID
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND NOT EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractReceiveBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND b.IsInvoiceDone<>0
			                )
		                )
		                BEGIN
			                --未开票
			                UPDATE a
			                SET IsInvoiceDone=0
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND NOT EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractReceiveBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND b.IsInvoiceDone<>0
			                )
		                END
		                IF EXISTS(
			                SELECT a.BillNumberID
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND NOT EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractReceiveBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND (b.IsInvoiceDone=0 OR b.IsInvoiceDone=1)
			                )
		                )
		                BEGIN
			                --开票完成
			                UPDATE a
			                SET IsInvoiceDone=2
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND NOT EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractReceiveBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND (b.IsInvoiceDone=0 OR b.IsInvoiceDone=1)
			                )
		                END
	                END";
            // Invoice status is recomputed only for a bill whose IsInvoiceStop is 0. For
            // MakeOutMode 1 the index row uses money: with total 100 and preference 10 the net is
            // 90, so invoiced 50 gives 1, invoiced 90 or more gives 2 and invoiced 0 gives 0. For
            // MakeOutMode 2, each product row first gets 0, 1 or 2 from Qty against InvoiceMQty.
            // The three IF blocks then run in sequence, so the last match wins. If all rows are 0,
            // the index ends at 0; if any row is 0 or 1 alongside a 2, it ends at 1; if all rows
            // are 2, or there are no rows, it ends at 2. Any other MakeOutMode leaves the status
            // alone.
            db.Execute(sql, new { BillNumberId=base.AllModifyBillNumberId,BillType=base.AllModifyBillType}, transaction: db.Transaction);



            //更新附加费用的来源项次
            sql = @"update A set A.Kid=C.KID,A.CargoId=C.CargoId
                    from Main_InOutStockTable A 
                    inner join Bill_SubcontractShareFeeBill B on A.Billnumberid=B.Billnumberid and A.billtype=B.Billtype AND A.ID=B.ID
                    inner join Bill_SubcontractReceiveBill_Product C on B.ReceiveBillNumberID=C.BillnumberId and B.ReceiveBillType=C.BillType and B.ReceiveBillID=C.ID
                    where C.BillnumberId=@BillnumberId and C.BillType=@BillType;
                    update A set A.Kid=C.KID,A.CargoId=C.CargoId
                    from main_inoutstocktable_allot A 
                    inner join Bill_SubcontractShareFeeBill B on A.Billnumberid=B.Billnumberid and A.billtype=B.Billtype AND A.ID=B.ID
                    inner join Bill_SubcontractReceiveBill_Product C on B.ReceiveBillNumberID=C.BillnumberId and B.ReceiveBillType=C.BillType and B.ReceiveBillID=C.ID
                    where C.BillnumberId=@BillnumberId and C.BillType=@BillType;
                    update A set A.Kid=C.KID,A.CargoId=C.CargoId
                    from main_inoutstocktable_first A 
                    inner join Bill_SubcontractShareFeeBill B on A.Billnumberid=B.Billnumberid and A.billtype=B.Billtype AND A.ID=B.ID
                    inner join Bill_SubcontractReceiveBill_Product C on B.ReceiveBillNumberID=C.BillnumberId and B.ReceiveBillType=C.BillType and B.ReceiveBillID=C.ID
                    where C.BillnumberId=@BillnumberId and C.BillType=@BillType;";
            // For each Bill_SubcontractShareFeeBill row that points at a product row of this bill
            // (ReceiveBillNumberID, ReceiveBillType, ReceiveBillID), copies that product row's KID
            // and CargoId onto the fee bill's stock row with the same BillNumberID, BillType and
            // ID. This happens in Main_InOutStockTable and in the allot and first stock tables;
            // the workshop and subcontract stock tables are not touched here.
            db.Execute(sql, new { BillNumberId = base.AllModifyBillNumberId, BillType = base.AllModifyBillType }, transaction: db.Transaction);


            // The base pre-commit step runs last, so it sees the times, invoice states and fee
            // locations set above.
            base.AllModifyCommit_Before(db);
        }

        /// <summary>
        /// An empty override: the base version's pre-save step is not called for this bill.
        /// </summary>
        protected override void AllModifySaveBefore(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
        }

        /// <summary>
        /// Three steps run in order on context.dbContext.Transaction: the Web_UpdateBill procedure,
        /// the serial LastBuyEID refresh and then the base post-save step. A negative return code
        /// from the procedure stops the sequence before the serial update.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<Bill_SubcontractIndex_Entity> context,
                                                   SubcontractReceiveBillIndex_SaveDto input)
        {
            // Every procedure parameter except the operator and the fixed values below is taken
            // from this saved entity.
            Bill_SubcontractIndex_Entity x = context.Entity;
            // Gets its real value from the @strMsg output parameter once the procedure has run.
            var strMsg = string.Empty;
            // 调用存储过程更新单据
            SqlDbParameters parameter = new SqlDbParameters();
            // The operator comes from the session, while @EID below is the bill's own EID.
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@BillNumberId", x.BillNumberID);
            parameter.Add("@BillDate", x.BillDate);
            parameter.Add("@BillCode", x.BillCode);
            parameter.Add("@EID", x.EID);
            parameter.Add("@Explain", x.Explain);
            parameter.Add("@Comment", x.Comment);
            parameter.Add("@AlertDay", x.AlertDay);
            parameter.Add("@DID", x.DID);
            // The three contact fields are sent as empty strings rather than values from the bill.
            parameter.Add("@Linkman", "");
            parameter.Add("@Linktel", "");
            parameter.Add("@Linkaddr", "");
            parameter.Add("@Wxman", null); //微信提醒暂时为空
            // @Errdes is always sent empty by this path.
            parameter.Add("@Errdes", "");
            parameter.Add("@BillType", x.BillType);
            parameter.Add("@SID", x.SID);
            parameter.Add("@Monthmodifyday", 0);
            // @isAllModify is set to 1 on this all-modify path, and @Monthmodifyday above is fixed
            // at 0.
            parameter.Add("@isAllModify", 1);
            // Output parameter that holds the status code; it is read back right after the call.
            parameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            // Output parameter for the message that is shown when the code is negative.
            parameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);


            // Runs as a stored procedure on the same transaction as the rest of the save.
            context.dbContext.Execute("Web_UpdateBill", parameter, transaction: context.dbContext.Transaction, commandType: CommandType.StoredProcedure);
            int intReturn = parameter.Get<int>("@intReturn");
            strMsg = parameter.Get<string>("@strMsg");
            // Only a negative code counts as failure; zero or any positive value lets the save go
            // on.
            if (intReturn < 0)
            {
                // The procedure's message is wrapped in 【】 brackets, so "X" is shown as 【X】.
                BillHandleResultException.ThrowError(true, string.Format("【{0}】", strMsg));
            }


            //审核的时候根据单据日期判断是否更新串号的最后购进往来单位为该单据的往来单位，老的系统存在bug，每次审核修改时间为更新串号的时间
            var sql = string.Format(@"UPDATE Main_CruPtypeSerial
                SET LastBuyEID=b.EID
                FROM 
                (
	                SELECT a.Serial,c.EID,c.Posttime
	                FROM {0} a
	                INNER JOIN {1} b
	                ON a.BillNumberID=b.BillNumberId
	                AND a.BillDetailID=b.ID
	                INNER JOIN {2} c
	                ON b.BillNumberId=c.BillNumberId
	                AND b.BillType=c.BillType
	                WHERE a.BillNumberID=@intBillNumberID and a.InorOut=0
                ) b
                WHERE Main_CruPtypeSerial.Serial=b.Serial
                AND NOT EXISTS(
	                SELECT x.Serial FROM Main_InoutPtypeSerial x
	                INNER JOIN V_Serial_BillIndex y
	                ON x.BillNumberID=y.BillNumberId AND x.BillType=y.BillType
	                WHERE y.Draft=0 AND y.RedWord=0 AND x.Serial=b.Serial
	                AND y.Posttime>b.Posttime
                    AND x.KInID>0
                    AND y.BillType IN (34,161,201,14,16,45,215,160,705,804)
                )",BillTypeOfTable.GetSerialDetailTable(context.Entity.BillType.ToBillType()), BillTypeOfTable.GetDetailTable2(context.Entity.BillType.ToBillType()), BillTypeOfTable.GetIndexTable(context.Entity.BillType.ToBillType()));
            // Table names come from BillTypeOfTable for this bill's type: serial detail, detail
            // and index. For each serial on this bill's inbound rows (InorOut = 0), LastBuyEID is
            // set to the bill's EID. A serial is skipped when it also appears, with KInID > 0, in
            // a non-draft, non-red bill of one of the listed types that has a later Posttime. For
            // example, if this bill posts at 10:00 and such a bill holds the same serial at 11:00,
            // that serial keeps its current LastBuyEID. The check compares Posttime, not the bill
            // date.
            context.dbContext.Execute(sql, new { intBillNumberID = context.Entity.BillNumberID }, transaction: context.dbContext.Transaction);


            // The base post-save step runs only after the procedure and the serial update have
            // both succeeded.
            base.AllModifySaveAfter(context, input);
        }

        /// <summary>
        /// The eid argument is logged as the operator under "operateeid", while "eid" holds the
        /// bill's own EID. Draft state and the client IP from GetIP are recorded with the operation
        /// type.
        /// </summary>
        protected override void RecordBillOperationLog(Bill_SubcontractIndex_Entity input, int eid, BillOperationType type)
        {
            // A new CommonDomainService is created for each log call, and that same instance also
            // supplies the IP.
            var service = new CommonDomainService();
            // Keys are lower-case names, and the bill fields are copied from input as they are at
            // log time.
            service.RecordBillOperationLog(new HashObject
            {
                {"billnumberid", input.BillNumberID},
                {"billtype", input.BillType},
                {"billcode", input.BillCode},
                {"billdate", input.BillDate},
                {"eid", input.EID},
                {"did", input.DID},
                {"operationtype", type},
                {"operateeid", eid},
                {"draft", input.Draft},
                { "ip", service.GetIP() }
            });
        }

    }
}
