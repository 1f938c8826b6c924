/*
 * Writes an invoice's amounts back to the source documents it draws on, and keeps each source's
 * invoicing status and invoice mode in step. Each public entry point (Add, Substract, Delete)
 * groups the invoice lines by source document. For each source it resolves that source's index
 * table through GetTableName, then runs UPDATE statements on that table. All statements share the
 * configuration's IDbContext transaction, so the source updates for one invoice commit or roll
 * back together with the caller's work. Invoiced amounts move only when the invoice's audit status
 * is AuditedPass, but the MakeOutMode bookkeeping runs regardless of audit status.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
	/// <summary>
	/// 回写：源单-》开票索引  源单-》InvoiceBill
	/// </summary>
	public class InvoiceBillWriteBackToBillIndex : IInvoiceBillWriteBack
	{
		internal IDbContext dbContext { get; private set; }
		internal SqlDbParameters dbParameter { get; private set; }
		/// <summary>
		/// The invoice being written back; every public method returns without touching the
		/// database when its BillNumberID is zero or negative.
		/// </summary>
		internal Bill_InvoiceIndex_Entity Entity { get; private set; }

		protected InvoiceBillConfiguration Configuration { get; private set; }

		/// <summary>
		/// Only reachable inside the assembly; all state comes from the configuration, so the
		/// context, parameters and entity must be ready before construction.
		/// </summary>
		internal InvoiceBillWriteBackToBillIndex(InvoiceBillConfiguration configuration)
		{
			this.Configuration = configuration;
			this.dbContext = configuration.IDbContext;
			this.dbParameter = configuration.ToParameters(false);
			this.Entity = configuration.Entity;
		}

		#region 删除
		/// <summary>
		/// 1. 回写源单发票信息(只有审核的情况下才回写)  ，增加源单的可开票金额和可开票数量赋值为源单号：
		/// 2. 更新开票索引表 ：
		/// </summary>   
		public void Substract(bool isExSelf = false)
		{
			if (this.Entity.BillNumberID <= 0) return;
			var sourceBills = getSourceBill_Substract();
			// An invoice with no lines pointing to a source document has nothing to reverse.
			if (sourceBills == null || sourceBills.Count <= 0) return;
			foreach (var m in sourceBills)
			{
				var frombillnumberid = m.GetValue<long>("frombillnumberid", 0);
				var frombilltype = m.GetValue<int>("frombilltype", 0);
				int ifaudit = m.GetValue<int>("ifaudit", 0);//发票审核状态
				// GetTableName returns an empty string for a non-positive type, so a line without
				// a source type lands in this error branch rather than producing malformed SQL.
				var tbName = GetTableName(frombilltype);
				if (string.IsNullOrWhiteSpace(tbName))
				{
					BillHandleResultException.ThrowError($"按整单开票的情况下，引用源单的表名称不存在({frombilltype})");
				}
				// Amounts and IsInvoiceDone are recalculated first; the mode reset afterwards
				// depends only on which invoices still reference the source.
				updateSource_ToIndex(m);
				UpdateMakeoutModeToEmpty(isExSelf, tbName, frombillnumberid, frombilltype);
			}
		}
		/// <summary>
		/// 发送方临改情况下被改，删除表身的情况下计算剩余量
		/// </summary>
		/// <returns></returns>
		private IHashObjectList getSourceBill_Substract()
		{
			// Amounts are negated so that adding them back reverses the invoice. For types 160/161
			// the sign is kept, e.g. SUM -300 becomes +300; other types use the absolute value,
			// e.g. SUM 900 becomes -900.
			var sql = $@"SELECT   i.frombillnumberid
                                    ,i.frombilltype
                                    ,-1*(CASE WHEN i.frombilltype IN (160,161) THEN SUM(i.InvoiceMoney) ELSE ABS(SUM(i.InvoiceMoney)) END)  as invoicemoney
                                    ,-1*(CASE WHEN i.frombilltype IN (160,161) THEN SUM(i.NInvoiceMoney) ELSE ABS(SUM(i.NInvoiceMoney)) END)  as ninvoicemoney
                                    ,max(CAST(idx.ifaudit AS INT)) as  ifaudit --发票的审核状态
                            FROM Bill_InvoiceBill i
                                 INNER JOIN  Bill_InvoiceIndex  idx ON idx.billnumberid=i.billnumberid AND idx.billtype=i.billtype
                            WHERE   idx.billnumberid=@BillNumberID
                                    AND idx.billtype=@BillType
                            GROUP  BY i.Frombillnumberid, i.Frombilltype ";
			var dt = dbContext.Select(sql, dbParameter, dbContext.Transaction);
			if (dt == null || dt.Count <= 0) return new HashObjectList();
			return dt;
		}
		private void updateSource_ToIndex(IHashObject bill)
		{
			var frombillnumberid = bill.GetValue<long>("frombillnumberid", 0);
			var frombilltype = bill.GetValue<int>("frombilltype", 0);
			decimal invoicemoney = bill.GetValue<decimal>("invoicemoney", decimal.Zero);
			decimal ninvoicemoney = bill.GetValue<decimal>("ninvoicemoney", decimal.Zero);
			int ifaudit = bill.GetValue<int>("ifaudit", 0);// idx的审核状态
			//审核后才更新已开票金额(在审核通过的时候才回写源单的已开票数量和金额)
			if (ifaudit != (int)TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass) return;
			var tbName = GetTableName(frombilltype);
			StringBuilder strSql = new StringBuilder();
			// Table names cannot be SQL parameters, so the resolved index table is spliced in,
			// bracketed, while all values stay parameterised.
			strSql.AppendLine("UPDATE [" + tbName + "] SET ");
			strSql.AppendLine("InvoiceMoney=InvoiceMoney+(@invoicemoney)");
			strSql.AppendLine(" ,NinvoiceMoney=NinvoiceMoney+(@ninvoicemoney)");
			strSql.AppendLine("WHERE billnumberid=@frombillnumberid AND billtype=@frombilltype; ");
			//引用开票后，正式开票修改
			strSql.AppendLine(@" UPDATE  idx SET ");
			// Net total is ntotalmoney-npreferencemoney. Example: 1000-100=900; Ninvoicemoney 900
			// with a referencing invoice line gives 2, 500 gives 1 and 0 gives 0. For 160/161 a
			// net of -300 is met by Ninvoicemoney -300 because both sides are compared as absolute
			// values.
			strSql.AppendLine(@" IsInvoiceDone = CASE WHEN  idx.IsInvoicestop=1 THEN 2  WHEN ( ");
			strSql.AppendLine(@"                         ((idx.ntotalmoney-idx.npreferencemoney)<0  AND idx.billtype IN(160,161) AND (ABS(idx.Ninvoicemoney) >=ABS(idx.ntotalmoney-idx.npreferencemoney)))
			                                             OR ((idx.ntotalmoney-idx.npreferencemoney)>=0 AND idx.billtype IN(160,161) AND (idx.Ninvoicemoney >=idx.ntotalmoney-idx.npreferencemoney))
			                                             OR (idx.billtype NOT IN(160,161) AND (idx.Ninvoicemoney>=idx.ntotalmoney - idx.npreferencemoney)) ");
			// Reaching the amount alone is not enough for status 2; the source must also carry an
			// initial invoiced amount or be referenced by at least one invoice line of any type.
			strSql.AppendLine(@"                     ) AND( NiniInvoiceMoney>0 
                                                                    OR EXISTS( SELECT 1 FROM bill_Invoicebill  ib
                                                                                WHERE  ib.frombillnumberid=idx.billnumberid AND ib.frombilltype=idx.billtype) )");
			strSql.AppendLine("                                                  THEN 2 ");
			strSql.AppendLine("                      WHEN (idx.NInvoiceMoney) != 0 THEN 1    ");
			strSql.AppendLine("                      ELSE 0 END    ");
			strSql.AppendLine(" FROM   [" + tbName + "] idx ");
			strSql.AppendLine("WHERE idx.billnumberid=@frombillnumberid  AND idx.billtype=@frombilltype; ");
			var dbParam = new SqlDbParameters();
			dbParam.Add("@frombillnumberid", frombillnumberid);
			dbParam.Add("@frombilltype", frombilltype);
			dbParam.Add("@invoicemoney", invoicemoney);
			dbParam.Add("@ninvoicemoney", ninvoicemoney);
			dbContext.Execute(strSql.ToString(), dbParam, dbContext.Transaction);
		}
		/// <summary>
		/// 删除的时候开票方式改为空
		/// </summary> 
		private void UpdateMakeoutModeToEmpty(bool isExSelf, string tbName, long frombillnumberid, int frombilltype)
		{
			StringBuilder sbSqlUpdateMakeoutmode = new StringBuilder();
			// Clears the source's invoice mode only when no invoice of this entity's bill type
			// still has lines pointing at it, so a mode stays fixed while any invoice uses the
			// source.
			sbSqlUpdateMakeoutmode.AppendLine(@" IF NOT EXISTS(SELECT  1 FROM Bill_InvoiceIndex idx
                                                INNER JOIN  bill_InvoiceBill b ON idx.billnumberid = b.billnumberid AND idx.billtype = b.billtype");
			sbSqlUpdateMakeoutmode.AppendLine(@"             WHERE idx.billtype=@billtype  AND  b.frombillnumberid =@frombillnumberid AND b.frombilltype = @frombilltype");
			// With isExSelf the current invoice's own lines are ignored; without it, they keep the
			// mode in place as long as they still exist.
			if (isExSelf)
			{
				sbSqlUpdateMakeoutmode.AppendLine($@"            AND idx.billnumberid<> @billnumberid  ");
			}
			sbSqlUpdateMakeoutmode.AppendLine(@"    )  BEGIN ");
			// Sources carrying an initial invoiced amount keep their mode even when no invoice
			// references them.
			sbSqlUpdateMakeoutmode.AppendLine("          UPDATE  [" + tbName + "] SET MakeOutMode=0  WHERE  (NIniInvoiceMoney=0  AND IniInvoiceMoney=0) AND billnumberid = @frombillnumberid AND billtype = @frombilltype ");
			sbSqlUpdateMakeoutmode.AppendLine(@"      END ");
			var dbParam = new SqlDbParameters();
			dbParam.Add("@frombillnumberid", frombillnumberid);
			dbParam.Add("@frombilltype", frombilltype);
			dbParam.Add("@billnumberid", this.Entity.BillNumberID);
			dbParam.Add("@billtype", this.Entity.BillType);
			dbContext.Execute(sbSqlUpdateMakeoutmode.ToString(), dbParam, dbContext.Transaction);
		}
		private void CheckMakeoutmodeEq(string tbName, long frombillnumberid, long frombilltype)
		{
			// A mode of 0 means none has been chosen yet, so such rows, and missing sources, yield
			// no row and pass the check.
			var sqlGetMakeOutMode = $"SELECT TOP 1 makeoutmode,billcode FROM  [{tbName}] where makeoutmode<>0 AND  billnumberid=@frombillnumberid AND billtype=@frombilltype";
			var dbParam = new SqlDbParameters();
			dbParam.Add("@frombillnumberid", frombillnumberid);
			dbParam.Add("@frombilltype", frombilltype);
			var row = dbContext.SelectFirstRow(sqlGetMakeOutMode, dbParam, dbContext.Transaction);
			if (row == null) return;
			// A source already tied to a different invoice mode cannot be referenced; the error
			// names its bill code and the mode's description text.
			if (row.GetValue<int>("makeoutmode", 0) != (int)Configuration.MakeOutMode)
			{
				var makeOutMode = (Invoice_MakeOutMode)row.GetValue<int>("makeoutmode", 0);
				BillHandleResultException.ThrowError($"引用的源单据【{row.GetValue<string>("billcode", "")}】已经" + EnumDescriptionAttribute.GetFieldText(makeOutMode) + ",请确认后重新引入");
			}
		}
		#endregion

		#region 添加
		/// <summary>
		/// 1. 回写源单发票信息(只有审核的情况下才回写)  ，增加源单的可开票金额和可开票数量赋值为源单号：
		/// 2. 更新开票索引表 ： 开票方式(原来是未开票的时候,设置为目标的开票方式)
		/// </summary>   
		public void Add()
		{
			if (this.Entity.BillNumberID <= 0) return;
			var sb = new StringBuilder();
			// Unlike the removal query, sums are not negated, so the same sign rules add the
			// invoice to the source: types 160/161 keep their sign and others use the absolute
			// value.
			sb.AppendLine(@"SELECT   i.frombillnumberid
                                    ,i.frombilltype
                                    ,(CASE WHEN i.frombilltype IN (160,161) THEN SUM(i.InvoiceMoney) ELSE ABS(SUM(i.InvoiceMoney)) END)  as invoicemoney
                                    ,(CASE WHEN i.frombilltype IN (160,161) THEN SUM(i.nInvoiceMoney) ELSE  ABS(SUM(i.NInvoiceMoney)) END) as ninvoicemoney");
			// The invoice's own audit status is written into the SQL as a literal, so
			// updateSource_ToIndex applies the amounts only for an audited invoice.
			sb.AppendLine($"        ,{this.Entity.IfAudit} as ifaudit");
			sb.AppendLine(@" FROM @details i
                            GROUP BY i.Frombillnumberid, i.Frombilltype ");
			// The @details rowset read above must already be supplied through dbParameter, since
			// no other parameters reach this query.
			dbParameter.Add("@BillNumberID", this.Entity.BillNumberID);
			dbParameter.Add("@BillType", this.Entity.BillType);
			var dt = dbContext.Select(sb.ToString(), dbParameter, dbContext.Transaction);
			if (dt == null || dt.Count <= 0) return;
			foreach (var m in dt)
			{
				var frombillnumberid = m.GetValue<long>("frombillnumberid", 0);
				var frombilltype = m.GetValue<int>("frombilltype", 0);
				int invoiceifaudit = m.GetValue<int>("invoiceifaudit", 0);
				var tbName = GetTableName(frombilltype);
				if (string.IsNullOrWhiteSpace(tbName))
				{
					BillHandleResultException.ThrowError($"按整单开票的情况下，引用源单的表名称不存在({frombilltype})");
				}
				// The mode check runs before that source is updated, so a conflicting source is
				// reported before its amounts change; sources handled earlier in the loop have
				// already been updated.
				this.CheckMakeoutmodeEq(tbName, frombillnumberid, frombilltype);
				updateSource_ToIndex(m);
				// Stamping the mode after the amounts means the first invoice to reference a
				// source fixes its mode, and CheckMakeoutmodeEq then enforces it on later
				// invoices.
				updateMakeoutMode(tbName, frombilltype, frombillnumberid);
			}
		}

		/// <summary>
		/// 同一个源头只有一中开票方式
		/// 同一张(一组发票里面的记录)有两种开票方式(不可能出现这种情况)
		/// </summary>
		/// <param name="indexTBName"></param>
		/// <param name="frombilltype"></param>
		/// <param name="frombillnumberid"></param> 
		private void updateMakeoutMode(string indexTBName, int frombilltype, long frombillnumberid)
		{
			var sbSqlUpdateMakeoutmode = new StringBuilder();
			// The enum value is written as an integer literal; the MakeOutMode=0 filter below
			// keeps an existing mode from being overwritten.
			sbSqlUpdateMakeoutmode.AppendLine($"UPDATE idx SET idx.MakeOutMode={(int)Configuration.MakeOutMode}");
			sbSqlUpdateMakeoutmode.AppendLine($" FROM  [" + indexTBName + "] idx");
			sbSqlUpdateMakeoutmode.AppendLine($" WHERE idx.MakeOutMode=0  AND  idx.billtype=@frombilltype AND  idx.billnumberid=@frombillnumberid ");
			var dbParam = new SqlDbParameters();
			dbParam.Add("@frombillnumberid", frombillnumberid);
			dbParam.Add("@frombilltype", frombilltype);
			dbContext.Execute(sbSqlUpdateMakeoutmode.ToString(), dbParam, dbContext.Transaction);
		}
		#endregion


		internal string GetTableName(int billtype)
		{
			// Zero and negative types have no table, and callers treat the empty result as an
			// error.
			if (billtype <= 0) return string.Empty;
			return BillTypeOfTable.GetIndexTable((BillType)billtype);
		}

		#region 组合回写
		/// <summary>
		/// 删除的时候可以直接被已审核的其他单据引用，但是在已审核的情况下不能被删除(不用管其他单据被修改)
		/// 1) 此种情况不知道后续会不会被引入开票
		/// </summary>
		public void Delete()
		{
			if (this.Entity.BillNumberID <= 0) return;
			// Uses the same negated per-source totals as Substract, so the source amounts are
			// reduced by what this invoice contributed.
			var sourceBills = getSourceBill_Substract();
			if (sourceBills == null || sourceBills.Count <= 0) return;
			foreach (var m in sourceBills)
			{
				var frombillnumberid = m.GetValue<long>("frombillnumberid", 0);
				var frombilltype = m.GetValue<int>("frombilltype", 0);
				int ifaudit = m.GetValue<int>("ifaudit", 0);//发票的审核状态  
				string tbName = GetTableName(frombilltype);
				if (string.IsNullOrWhiteSpace(tbName))
				{
					BillHandleResultException.ThrowError($"按整单开票的情况下，引用源单的表名称不存在({frombilltype})");
				}
				//计算即可
				this.deleteSource_ToIndex(m);
				//Step1.0 当前源单剩余已被开票数量的-当前单据的已开票数量
				//Step1.1不存在被其他单引入开票的情况下开票方式为空（主要是为了可以多笔量开票）
				var sb = new StringBuilder();
				sb.AppendLine(@" IF NOT EXISTS(SELECT  1 FROM Bill_InvoiceIndex idx
                                                INNER JOIN  bill_InvoiceBill b ON idx.billnumberid = b.billnumberid AND idx.billtype = b.billtype");
				sb.AppendLine(@"         WHERE idx.billtype=@billtype AND  b.frombillnumberid =@frombillnumberid AND b.frombilltype = @frombilltype
                                                       AND idx.billnumberid<>@billnumberid  )");
				sb.AppendLine(@"     BEGIN ");
				// MakeOutMode<>0 skips rows that are already clear, and sources holding initial
				// invoiced amounts keep their mode.
				sb.AppendLine("          UPDATE  [" + tbName + "] SET MakeOutMode=0  WHERE  (NIniInvoiceMoney=0  AND IniInvoiceMoney=0) AND MakeOutMode<>0 AND billnumberid = @frombillnumberid AND billtype = @frombilltype ");
				sb.AppendLine(@"      END ");
				var dbparam = new SqlDbParameters();
				dbparam.Add("@frombillnumberid", frombillnumberid);
				dbparam.Add("@frombilltype", frombilltype);
				dbparam.Add("@billnumberid", this.Entity.BillNumberID);
				dbparam.Add("@billtype", this.Entity.BillType);
				dbContext.Execute(sb.ToString(), dbparam, dbContext.Transaction);
			}
		}

		/// <summary>
		/// 删除时回写源单：发票已审核时扣减源单的已开票金额，并重算源单的开票状态
		/// </summary> 
		private void deleteSource_ToIndex(IHashObject bill)
		{
			var frombillnumberid = bill.GetValue<long>("frombillnumberid", 0);
			var frombilltype = bill.GetValue<int>("frombilltype", 0);
			decimal invoicemoney = bill.GetValue<decimal>("invoicemoney", decimal.Zero);
			decimal ninvoicemoney = bill.GetValue<decimal>("ninvoicemoney", decimal.Zero);
			int ifaudit = bill.GetValue<int>("ifaudit", 0);// idx的审核状态
			var tbName = GetTableName(frombilltype);
			StringBuilder strSql = new StringBuilder();
			// Only an audited invoice moved the source amounts, so only then are they reversed;
			// otherwise just the status below is recomputed.
			if (ifaudit == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)//发票是被审核的情况下才回写
			{
				strSql.AppendLine("UPDATE [" + tbName + "] SET ");
				strSql.AppendLine("InvoiceMoney=InvoiceMoney+(@invoicemoney)");
				strSql.AppendLine(" ,NinvoiceMoney=NinvoiceMoney+(@ninvoicemoney)");
				strSql.AppendLine("WHERE billnumberid=@frombillnumberid AND billtype=@frombilltype; ");
			}
			strSql.AppendLine(@" UPDATE  idx SET ");
			strSql.AppendLine(@" IsInvoiceDone = CASE WHEN  idx.IsInvoicestop=1 THEN 2 
                                                         WHEN ( ");
			strSql.AppendLine(@"                         ((idx.ntotalmoney-idx.npreferencemoney)<0  AND idx.billtype IN(160,161) AND (ABS(idx.Ninvoicemoney) >=ABS(idx.ntotalmoney-idx.npreferencemoney)))
			                                             OR ((idx.ntotalmoney-idx.npreferencemoney)>=0 AND idx.billtype IN(160,161) AND (idx.Ninvoicemoney >=idx.ntotalmoney-idx.npreferencemoney))
			                                             OR (idx.billtype NOT IN(160,161) AND (idx.Ninvoicemoney>=idx.ntotalmoney - idx.npreferencemoney)) ");
			// The EXISTS ignores the invoice being deleted and counts only invoices of the same
			// bill type. This way a source kept at status 2 only by this invoice's lines falls
			// back to 1 or 0.
			strSql.AppendLine(@"                     ) AND( idx.NiniInvoiceMoney>0 
                                                                    OR EXISTS(SELECT 1  FROM bill_Invoicebill ib
                                                                                        WHERE  ib.billtype=@billtype AND ib.billnumberid<>@billnumberid AND ib.frombillnumberid=idx.billnumberid AND ib.frombilltype=idx.billtype) )");
			strSql.AppendLine("                                                  THEN 2 ");
			strSql.AppendLine("                      WHEN  (idx.NInvoiceMoney != 0) THEN 1 ");
			strSql.AppendLine("                      ELSE 0 END    ");
			strSql.AppendLine(" FROM   [" + tbName + "] idx ");
			strSql.AppendLine("WHERE idx.billnumberid=@frombillnumberid  AND idx.billtype=@frombilltype; ");
			var dbParam = new SqlDbParameters();
			dbParam.Add("@frombillnumberid", frombillnumberid);
			dbParam.Add("@frombilltype", frombilltype);
			dbParam.Add("@billnumberid", this.Entity.BillNumberID);
			dbParam.Add("@billtype", this.Entity.BillType);
			dbParam.Add("@invoicemoney", invoicemoney);
			dbParam.Add("@ninvoicemoney", ninvoicemoney);
			dbContext.Execute(strSql.ToString(), dbParam, dbContext.Transaction);
		}
		#endregion
	}
}
