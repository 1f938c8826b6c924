/*
 * During a whole-bill modify commit of a subcontract-back bill, the first hook copies post times
 * from a global temporary table of modified bills onto the bill index and the stock movement
 * tables, including linked bills created from those bills. It then recalculates the invoice-done
 * status of the one bill being modified, using either money totals or product quantities. The save
 * hook passes the saved header fields to the stored procedure Web_UpdateBill and raises a bill
 * error when its return code is negative. Each database call joins the caller's transaction, and
 * each override calls its base method last.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    /// <summary>
    /// 单据保存（代入）
    /// </summary>
    public partial class SubcontractBackBillSavePassProvider: SubcontractBaseBillPassVchProvider<SubcontractBackBillIndex_SaveDto, SubcontractBackBillIndex_Entity>,IPerThreadDependency
    {

        #region 整单修改提交调用的方法

        /// <summary>
        /// 必须会被调用的提交之前
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // The first six statements copy posttime from
            // ##ModifyTable_SubcontractBackIndex_{Table_Suffix} onto rows matching on billnumberid
            // and billtype in Bill_SubcontractIndex and the five inout stock tables. Index rows
            // whose FromBillNumberID and FromBillType point at a modified bill, with ImportType
            // -609, are then set one second earlier, so a source time of 10:00:05 gives 10:00:04.
            // The last five statements read that shifted index time, so they must stay after that
            // update.
            string sql = $@"update A set a.posttime=b.posttime
                        from Bill_SubcontractIndex A inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_workshop A inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_allot A inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_subcontract A inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_first A inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update a set a.posttime=dateadd(ss,-1,b.posttime)
                        from Bill_SubcontractIndex a
                        inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} b on a.FromBillNumberID=b.BillNumberID and a.FromBillType=b.BillType
                        where a.ImportType = -609;

                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_workshop A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_allot A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_subcontract A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_first A 
                        inner join Bill_SubcontractIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SubcontractBackIndex_{Table_Suffix} c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -609;";

            // The batch takes no parameters and runs inside db.Transaction, so a failure here
            // rolls back together with the rest of the commit.
            db.Execute(sql, null, db.Transaction);

            // With MakeOutMode 1, the header is judged by money. Total minus preference above
            // invoiced, with some amount invoiced, gives 1; total minus preference at or below
            // invoiced gives 2; otherwise 0. For example, 100 total, 10 preference and 50 invoiced
            // gives 1; 90 invoiced gives 2; 0 invoiced gives 0. With MakeOutMode 2, each product
            // row is judged the same way by Qty against InvoiceMQty. The header becomes 1 if any
            // row is 0 or 1, then 0 if no row is nonzero, then 2 if no row is 0 or 1. When every
            // row is 0, the later check overrides the earlier 1. Bills with IsInvoiceStop set, or
            // with any other mode, are left unchanged.
            sql = $@"IF EXISTS(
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
		                FROM Bill_SubcontractBackBill_Product a
		                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType
		                IF EXISTS(
			                SELECT a.BillNumberID
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractBackBill_Product b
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
				                FROM Bill_SubcontractBackBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND (b.IsInvoiceDone=1 OR b.IsInvoiceDone=0)
			                )
		                END
		                IF EXISTS(
			                SELECT a.BillNumberID
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND NOT EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractBackBill_Product b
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
				                FROM Bill_SubcontractBackBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND b.IsInvoiceDone<>0
			                )
		                END
		                IF EXISTS(
			                SELECT a.BillNumberID
			                FROM Bill_SubcontractIndex a
			                WHERE a.BillNumberID=@BillNumberId AND a.BillType=@BillType AND a.IsInvoiceStop=0
			                AND NOT EXISTS(
				                SELECT b.BillNumberID
				                FROM Bill_SubcontractBackBill_Product b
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
				                FROM Bill_SubcontractBackBill_Product b
				                WHERE b.BillNumberID=@BillNumberId AND b.BillType=@BillType AND (b.IsInvoiceDone=0 OR b.IsInvoiceDone=1)
			                )
		                END
	                END";

            // Only the single bill in AllModifyBillNumberId and AllModifyBillType is recalculated
            // here. The post time statements above cover every row in the temporary table.
            db.Execute(sql, new { BillNumberId = AllModifyBillNumberId, BillType = AllModifyBillType }, db.Transaction);

            // The base commit step runs after both batches, in the same transaction.
            base.AllModifyCommit_Before(db);
        }

        /// <summary>
        /// 整单修改保存之前（即新增或者创建支持入库表之前）
        /// </summary>
        /// <param name="context"></param>
        protected override void AllModifySaveBefore(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
        }

        /// <summary>
        /// 整单修改保存之后（即新增或者创建支持入库表之后）
        /// </summary>
        /// <param name="context"></param>
        /// <param name="input"></param>
        protected override void AllModifySaveAfter(DomainEntityContext<SubcontractBackBillIndex_Entity> context, SubcontractBackBillIndex_SaveDto input)
        {
            // The entity holds the header values of the bill as just saved.
            var ds = context.Entity;

            // The empty value is replaced by the procedure's @strMsg output before it is used.
            string msg = string.Empty;

            // @OperatorID comes from the current session, while @EID is the employee stored on the
            // bill itself.
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillNumberId", ds.BillNumberID);
            parameters.Add("@BillDate", ds.BillDate);
            parameters.Add("@BillCode", ds.BillCode);
            parameters.Add("@EID", ds.EID);
            parameters.Add("@Explain", ds.Explain);
            parameters.Add("@Comment", ds.Comment);
            parameters.Add("@AlertDay", ds.AlertDay);
            parameters.Add("@DID", ds.DID);
            // Contact fields and @Errdes are sent as empty strings and @Wxman as null, so the
            // procedure gets no contact data from this path.
            parameters.Add("@Linkman", "");
            parameters.Add("@Linktel", "");
            parameters.Add("@Linkaddr", "");
            parameters.Add("@Wxman", null);
            parameters.Add("@Errdes", "");
            parameters.Add("@BillType", ds.BillType);
            parameters.Add("@SID", ds.SID);
            // On this path @Monthmodifyday is always 0 and @isAllModify is always 1.
            parameters.Add("@Monthmodifyday", 0);
            parameters.Add("@isAllModify", 1);
            // Both output parameters must be declared with ParameterDirection.Output so their
            // values can be read back after the call.
            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            // The procedure runs in the context's transaction, so its writes roll back with the
            // save if a later step throws.
            context.dbContext.Execute("Web_UpdateBill", parameters, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);

            // A negative return code means failure; zero or any positive value lets the save
            // continue.
            var re = parameters.Get<int>("@intReturn");
            // The procedure's message is read even on success, but it is only used when the return
            // code is negative.
            msg = parameters.Get<string>("@strMsg");
            if (re<0)
            {
                // The message is wrapped in corner brackets, so "X" becomes 【X】. Because this
                // throws, base.AllModifySaveAfter is skipped and the enclosing transaction can be
                // rolled back.
                BillHandleResultException.ThrowError(true, $"【{msg}】");
            }

            // The base save hook is reached only when Web_UpdateBill reported a non-negative
            // result.
            base.AllModifySaveAfter(context, input);
        }

        #endregion



    }
}
