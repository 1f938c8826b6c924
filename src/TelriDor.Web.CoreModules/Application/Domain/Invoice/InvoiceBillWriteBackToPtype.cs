/*
 * Writes an invoice bill's quantities, amounts and invoicing state back to the source bills its
 * lines reference, and reverses that when the invoice is reduced or deleted. Add, Substract and
 * Delete each obtain grouped invoice lines, one per source detail row, and pass them to
 * updateSourceBill_ToDetails. That method adjusts each source detail row when the invoice is
 * audited and groups the source bill ids by source bill type. The caller then reworks the index
 * rows for each source bill type. Add sums positive amounts and locks the source bills to the
 * configured MakeOutMode, while Substract and Delete read the stored lines as negative amounts and
 * clear MakeOutMode once nothing references the bill. All SQL runs on dbContext.Transaction, with
 * table names chosen from the source bill type.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{

    /// <summary>
    /// 开票单据回写到源单
    /// </summary>
    public class InvoiceBillWriteBackToPtype : IInvoiceBillWriteBack
    {
        internal IDbContext dbContext { get; private set; }
        internal SqlDbParameters dbParameter { get; private set; }
        internal Bill_InvoiceIndex_Entity Entity { get; private set; }

        /// <summary>
        /// Supplies MakeOutMode, the invoicing mode that Add checks the source bills against and
        /// writes into them.
        /// </summary>
        protected InvoiceBillConfiguration Configuration { get; private set; }

        public InvoiceBillWriteBackToPtype(InvoiceBillConfiguration configuration)
        {
            this.Configuration = configuration;
            dbContext = configuration.IDbContext;
            // ToParameters(false) builds the shared parameter set; Add later appends
            // @BillNumberID, @BillType and @invoiceIfAuditState to this same instance.
            dbParameter = configuration.ToParameters(false);
            Entity = configuration.Entity;
        }

        /// <summary>
        /// 删除源单的开票信息
        /// </summary>
        public void Substract(bool isExSelf = false)
        {
            // An invoice without a positive id has no stored lines to reverse, so nothing is
            // written.
            if (Entity.BillNumberID <= 0) return;
            var sourceBill = this.getSourceBill_Substract();
            // Detail rows are reversed first, so the index recomputation in the loop aggregates
            // the already reduced detail quantities and amounts.
            var invoceBillnumberIDs = updateSourceBill_ToDetails(sourceBill);

            foreach (var invoce in invoceBillnumberIDs)
            {
                //invoce.Key 为来源单据的单据类型编号
                var fromBillType = invoce.Key;
                // A source bill with several referenced detail rows appears once per row, so this
                // id list can repeat; the IN and EXISTS filters in the SQL tolerate repeats.
                string allfromBillnumberIDs = string.Join(",", invoce.Value.ToArray());
                if (string.IsNullOrWhiteSpace(allfromBillnumberIDs))
                {
                    continue;
                }
                var indexTableName = this.GetIndexTableName(invoce.Key);
                var detailTableName = this.GetDetailsTableName(invoce.Key);
                //回写源单的处理状态
                this.updateSourceBill_IndexState(indexTableName, detailTableName, allfromBillnumberIDs, fromBillType);

                //只有当前历史开票数量<=0时才需要取消开票模式
                this.updateSourceBill_MakeoutModeToEmpty(isExSelf, indexTableName, detailTableName, allfromBillnumberIDs, fromBillType);
            }
        }
        /// <summary>
        /// 获取开票单据引用的源单记录(数量、金额取负数)
        /// </summary>
        private IHashObjectList getSourceBill_Substract()
        {
            // Groups this invoice's stored lines per source bill, type and detail row and turns
            // the sums negative, so the adders in updateSourceBillDetails_SQL subtract. Example:
            // lines of 30 and -10 on one detail row sum to 20, ABS keeps 20, and the row carries
            // -20. ifaudit is the stored header's audit flag, taken as MAX over the joined rows.
            string sql = @"SELECT   i.frombillnumberid
                                    ,i.frombilltype
                                    ,i.frombillid 
                                    ,(-1*ISNULL(ABS(SUM(i.InvoiceMoney)) ,0)) as invoicemoney
                                    ,(-1*ISNULL(ABS(SUM(i.NInvoiceMoney)),0)) as ninvoicemoney
                                    ,(-1*ABS(ISNULL(SUM(i.InvoiceMQty) ,0))) as  invoicemqty
                                    ,max(CAST(idx.ifaudit AS INT)) as  ifaudit --发票的审核状态
                            FROM Bill_Invoice_PType i
                                    INNER JOIN  Bill_InvoiceIndex  idx ON idx.billnumberid=i.billnumberid AND idx.billtype=i.billtype
                            WHERE   idx.billnumberid=@BillNumberID
                                    AND idx.billtype=@BillType
                            GROUP  BY i.Frombillnumberid, i.Frombilltype,i.FromBillID ";
            IHashObjectList rows = dbContext.Select(sql, dbParameter, dbTransaction: dbContext.Transaction);
            // Callers iterate the result, so a null or empty select yields an empty list instead.
            if (rows == null || rows.Count <= 0) return new HashObjectList();
            return rows;
        }


        /// <summary>
        /// 回写到源单的MakeOutMode为空
        /// </summary> 
        private void updateSourceBill_MakeoutModeToEmpty(bool isExSelf, string indexTBName, string detailTbName, string formbillnumberids, int frombilltype)
        {
            StringBuilder sql = new StringBuilder();
            // Resets MakeOutMode to 0 only when no Bill_Invoice_PType line of this invoice bill
            // type and source type still references the source bill; otherwise the current mode is
            // kept.
            sql.AppendLine("UPDATE idx SET idx.MakeOutMode=CASE WHEN NOT EXISTS(SELECT 1  FROM Bill_Invoice_PType b");
            sql.AppendLine("         WHERE b.billtype=@billtype AND  b.frombilltype=@frombilltype AND b.frombillnumberid=idx.billnumberid ");
            // With isExSelf the current invoice's own lines are ignored, so the mode can clear
            // while those lines still exist; without it they keep the mode set.
            if (isExSelf)
            {
                sql.AppendLine("            AND b.billnumberid<> @billnumberid  ");
            }
            sql.AppendLine("         ) THEN 0 ELSE idx.MakeOutMode END");
            sql.AppendLine("FROM  [" + indexTBName + "] idx ");
            // The join with the IniInvoiceMqty=0 filter limits the reset to source bills that have
            // at least one detail row with IniInvoiceMqty 0. Several matching detail rows just
            // repeat the same update of one index row.
            sql.AppendLine("  INNER JOIN [" + detailTbName + "]  dl ON idx.billnumberid=dl.billnumberid AND idx.billtype=dl.billtype ");
            sql.AppendLine("WHERE  dl.IniInvoiceMqty=0 AND  idx.billtype=@frombilltype AND  idx.billnumberid IN (SELECT a  FROM  dbo.f_split(@formbillnumberids,','))");

            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@formbillnumberids", formbillnumberids);
            parm.Add("@frombilltype", frombilltype);
            parm.Add("@billnumberid", Entity.BillNumberID);
            parm.Add("@billtype", Entity.BillType);

            this.dbContext.Execute(sql.ToString(), parm, transaction: dbContext.Transaction);
        }

        /// <summary>
        /// 历史的MQTY对应的字段
        /// </summary>
        /// <param name="frombilltype"></param>
        /// <returns></returns>
        private string mqtyColumn(int frombilltype)
        {
            // Source bill types 804 and 805 compare against the qty column and every other type
            // against mqty; the result is spliced into SQL as a column name.
            int[] pricebilltype = new int[] { 804, 805 };
            return Array.IndexOf(pricebilltype, frombilltype) >= 0 ? "qty" : "mqty";
        }


        /// <summary>
        /// Recomputes the index rows of the listed source bills of one type from their detail rows.
        /// IsInvoiceDone becomes 2 when the MIN of detail states, with stopped rows counted as 2,
        /// is 2; otherwise it is 1 if doneCount is above 0, else 0. Money totals are replaced by
        /// the detail sums rather than incremented. Example: a row invoiced 5 of mqty 5 (state 2)
        /// and a row invoiced 0 of 3 (state 0) give isdone 0 and doneCount 1, so the index gets 1.
        /// </summary>
        private void updateSourceBill_IndexState(string indexTableName, string detailTBName, string fromBillnumberIDs, int frombilltype)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("UPDATE  idx SET ");
            sql.AppendLine(" idx.IsInvoiceDone=(CASE WHEN  dtl.isdone=2 THEN 2 ELSE  ");
            sql.AppendLine("                               CASE WHEN doneCount>0 THEN 1 ELSE 0 END  ");
            sql.AppendLine("   END) ");
            sql.AppendLine(" ,idx.InvoiceMoney= dtl.InvoiceMoney ");
            sql.AppendLine(" ,idx.NInvoiceMoney= dtl.ninvoicemoney ");
            sql.AppendLine(" FROM  [" + indexTableName + "] idx");
            // doneCount counts detail rows with any invoiced quantity, or whose invoiced quantity
            // reaches the mqtyColumn quantity, so a row with both at 0 also counts.
            sql.AppendLine(@" INNER JOIN (
						  SELECT b.billnumberid
									 ,b.billtype
									 ,MIN(CASE WHEN  b.IsInvoicestop=1   THEN  2 ELSE  b.IsInvoiceDone END ) as isdone
									 ,sum(CASE WHEN (ABS(b.InvoiceMQty)>0 OR ABS(b.InvoiceMQty)>=ABS(b." + this.mqtyColumn(frombilltype) + ")) THEN 1 ELSE 0 END) doneCount");
            // For source types 160 and 161, money on rows of type 160 with inorOut 0 and type 161
            // with inorOut 1 is negated before summing. Example: 100 on such a row and 30 on
            // another row give -70.
            if (Array.IndexOf(new[] { 160, 161 }, frombilltype) >= 0)
            {//红蓝金额取反处理
                sql.AppendLine(@"             ,ISNULL(SUM((CASE WHEN(billtype = 160 AND inorOut = 0) OR (billtype = 161 AND inorOut = 1)  THEN - 1 * nInvoiceMoney ELSE nInvoiceMoney END)),0) as ninvoicemoney
                                                    ,ISNULL(SUM((CASE WHEN(billtype = 160 AND inorOut = 0) OR (billtype = 161 AND inorOut = 1)  THEN - 1 * InvoiceMoney ELSE InvoiceMoney END)),0) as invoicemoney");
            }
            else
            {
                sql.AppendLine(@"             ,ISNULL(SUM(nInvoiceMoney),0) as ninvoicemoney
                                                    ,ISNULL(SUM(InvoiceMoney),0) as invoicemoney");
            }
            // InvoiceMQty is summed in the derived table but is not assigned to the index row.
            sql.AppendLine(@", sum(InvoiceMQty) as InvoiceMQty");
            sql.AppendLine("       FROM [" + detailTBName + "] b");
            sql.AppendLine("       WHERE  EXISTS(SELECT a FROM dbo.f_split(@fromBillnumberIDs, ',') WHERE a=b.billnumberid ) ");
            // Because of the INNER JOIN, an index row without matching detail rows is left
            // unchanged.
            sql.AppendLine("       AND  b.billtype=@frombilltype GROUP BY b.billnumberid,b.billtype ) dtl ON idx.billnumberid = dtl.billnumberid AND idx.billtype = dtl.billtype ");
            sql.AppendLine(" WHERE EXISTS(SELECT a FROM dbo.f_split(@fromBillnumberIDs, ',') where a=idx.billnumberid ) AND    idx.billtype=@frombilltype");
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@fromBillnumberIDs", fromBillnumberIDs);
            parm.Add("@frombilltype", frombilltype);
            dbContext.Execute(sql.ToString(), parm, transaction: dbContext.Transaction);
        }

        /// <summary>
        /// 当没有按商品明细对应时，直接更新销售源单
        /// </summary>
        /// <param name="item"></param>
        private void updateSourceBillIndex_SQL(IHashObject item)
        {
            // Adds the item's signed amounts onto one source bill's index totals, leaving detail
            // rows and IsInvoiceDone as they are.
            long frombillnumberid = item.GetValue<long>("frombillnumberid", 0);
            int frombilltype = item.GetValue<int>("frombilltype", 0);
            int fromBillID = item.GetValue<int>("frombillid", 0);
            decimal invoicemoney = item.GetValue<decimal>("invoicemoney", 0m);
            decimal ninvoicemoney = item.GetValue<decimal>("ninvoicemoney", 0m);
            decimal invoicemqty = item.GetValue<decimal>("invoicemqty", 0);
            string detailTableName = this.GetDetailsTableName(frombilltype);
            string indexTableName = this.GetIndexTableName(frombilltype);

            StringBuilder sqlIndex = new StringBuilder();
            sqlIndex.AppendLine("UPDATE [" + indexTableName + "] SET ");
            sqlIndex.AppendLine(" InvoiceMoney=InvoiceMoney+(@invoicemoney)");
            sqlIndex.AppendLine(" ,NinvoiceMoney=NinvoiceMoney+(@ninvoicemoney)");
            sqlIndex.AppendLine("WHERE   billnumberid=@frombillnumberid AND billtype=@frombilltype; ");
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@invoicemoney", invoicemoney);
            parm.Add("@ninvoicemoney", ninvoicemoney);
            parm.Add("@frombillnumberid", frombillnumberid);
            parm.Add("@frombilltype", frombilltype);
            dbContext.Execute(sqlIndex.ToString(), parm, transaction: dbContext.Transaction);
        }
        /// <summary>
        /// 回写销售源单的 开票状态(按商品明细更新)
        /// </summary>
        /// <param name="item"></param>
        private void updateSourceBillDetails_SQL(IHashObject item)
        {
            // Amounts arrive signed, positive from Add and negative from getSourceBill_Substract,
            // so the same statements both record and reverse invoicing on one source detail row.
            long frombillnumberid = item.GetValue<long>("frombillnumberid", 0);
            int frombilltype = item.GetValue<int>("frombilltype", 0);
            int fromBillID = item.GetValue<int>("frombillid", 0);
            int invoiceifaudit = item.GetValue<int>("invoiceifaudit", 0);
            decimal invoicemoney = item.GetValue<decimal>("invoicemoney", 0m);
            decimal ninvoicemoney = item.GetValue<decimal>("ninvoicemoney", 0m);
            decimal invoicemqty = item.GetValue<decimal>("invoicemqty", 0);

            string detailTableName = this.GetDetailsTableName(frombilltype);
            string indexTableName = this.GetIndexTableName(frombilltype);
            // A source type of 0 or less yields empty table names, and the code throws before any
            // SQL is built with them.
            if (string.IsNullOrWhiteSpace(detailTableName) || string.IsNullOrWhiteSpace(indexTableName))
            {
                BillHandleResultException.ThrowError("按商品明细开票的情况下，引用源单的表名称不存在(" + frombilltype + ")");
            }

            StringBuilder sqlDetail = new StringBuilder();
            sqlDetail.AppendLine("UPDATE [" + detailTableName + "] SET ");
            sqlDetail.AppendLine(" InvoiceMQty=InvoiceMQty+(@invoicemqty)");
            //只有已审核的开票单才会先回写到[订单]=[源单]
            sqlDetail.AppendLine(" ,InvoiceMoney=InvoiceMoney+(@invoicemoney)");
            sqlDetail.AppendLine(" ,NinvoiceMoney=NinvoiceMoney+(@ninvoicemoney)");
            // Matches a single detail row by its ID together with the source bill id and type.
            sqlDetail.AppendLine("WHERE ID=@fromBillID AND  billnumberid=@frombillnumberid AND billtype=@frombilltype; ");
            // This second statement runs after the increment in the same batch, so it reads the
            // new InvoiceMQty. Stopped rows stay 2, reaching the mqtyColumn quantity gives 2, any
            // quantity gives 1 and none gives 0. Example: mqty 10 with 4 invoiced plus 6 reaches
            // 10, state 2; reversing the 6 later drops it to 4, state 1.
            sqlDetail.AppendLine(" UPDATE  [" + detailTableName + "] SET ");
            sqlDetail.AppendLine(" IsInvoiceDone = CASE WHEN IsInvoicestop=1 THEN 2  WHEN ABS(InvoiceMQty)>= ABS(" + this.mqtyColumn(frombilltype) + @")  THEN 2 
                                                        WHEN ABS(InvoiceMQty) > 0 THEN 1  
                                                        ELSE 0 END    ");
            sqlDetail.AppendLine("WHERE  ID=@fromBillID AND billnumberid=@frombillnumberid AND billtype=@frombilltype; ");
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@invoicemqty", invoicemqty);
            parm.Add("@invoicemoney", invoicemoney);
            parm.Add("@ninvoicemoney", ninvoicemoney);
            parm.Add("@fromBillID", fromBillID);
            parm.Add("@frombillnumberid", frombillnumberid);
            parm.Add("@frombilltype", frombilltype);
            dbContext.Execute(sqlDetail.ToString(), parm, transaction: dbContext.Transaction);
        }

        /// <summary>
        /// 回写明细并按源单类型汇总源单编号
        /// (开票单已审核时按商品明细回写到源单)
        /// </summary>
        /// <param name="rows"></param>
        private Dictionary<int, IList<long>> updateSourceBill_ToDetails(IHashObjectList rows)
        {
            // Maps each source bill type to the source bill ids seen, in row order and with
            // repeats. This map is what carries the rows from the per-row detail writes to the
            // per-type index passes of the callers.
            Dictionary<int, IList<long>> invoceBillnumberIDs = new Dictionary<int, IList<long>>();
            foreach (var item in rows)
            {
                long frombillnumberid = item.GetValue<long>("frombillnumberid", 0);
                int frombilltype = item.GetValue<int>("frombilltype", 0);
                int fromBillID = item.GetValue<int>("frombillid", 0);
                int ifaudit = item.GetValue<int>("ifaudit", 0);

                //开票单审核状态为1才更新(引入源单)

                if (ifaudit == 1)
                {
                    this.updateSourceBillDetails_SQL(item);
                }
                if (!invoceBillnumberIDs.ContainsKey(frombilltype))
                {
                    List<long> itemNumber = new List<long>();
                    itemNumber.Add(frombillnumberid);
                    invoceBillnumberIDs.Add(frombilltype, itemNumber);
                }
                else
                    invoceBillnumberIDs[frombilltype].Add(frombillnumberid);
            }
            return invoceBillnumberIDs;
        }
        #region 新增记录

        /// <summary>
        /// 更新源单的开票信息
        /// </summary>
        public void Add()
        {
            // An invoice without a positive id writes nothing back.
            if (Entity.BillNumberID <= 0) return;
            //销售源单更新，如果是按客户性质更新，FromBillID=0，FromBillType取明细的FromBillType回写对应的销售源单
            string sqlSum = @"SELECT   i.frombillnumberid
                                    ,i.frombilltype
                                    ,i.frombillid 
                                    ,ISNULL(ABS(SUM(i.InvoiceMoney)),0)  as invoicemoney
                                    ,ISNULL(ABS(SUM(i.NInvoiceMoney)),0) as ninvoicemoney
                                    ,ABS(ISNULL(SUM(i.InvoiceMQty),0)) as invoicemqty";
            sqlSum += "                ,@invoiceIfAuditState as ifaudit";
            // Reads from the @details table parameter held in dbParameter, so the totals come from
            // the lines being saved, not from Bill_Invoice_PType.
            sqlSum += @"       FROM @details i
                            GROUP BY i.Frombillnumberid, i.Frombilltype,i.FromBillID ";

            // These are appended to the shared dbParameter set before the select runs.
            dbParameter.Add("@BillNumberID", Entity.BillNumberID);
            dbParameter.Add("@BillType", Entity.BillType);
            dbParameter.Add("@invoiceIfAuditState", Entity.IfAudit);
            IHashObjectList rows = dbContext.Select(sqlSum, dbParameter, dbTransaction: dbContext.Transaction);
            var invoceBillnumberIDs = updateSourceBill_ToDetails(rows);
            Add_StateUpdate(invoceBillnumberIDs);
        }
        /// <summary>
        /// For each source bill type, index state is recomputed only for audited invoices, while
        /// MakeOutMode is checked and set whatever the audit state.
        /// </summary>
        private void Add_StateUpdate(Dictionary<int, IList<long>> billnumberIDArry)
        {
            foreach (var invoce in billnumberIDArry)
            {
                int fromBillType = invoce.Key;
                string allfromBillnumberIDs = string.Join(",", invoce.Value.ToArray());
                if (string.IsNullOrWhiteSpace(allfromBillnumberIDs))
                {
                    continue;
                }
                var indexTableName = this.GetIndexTableName(invoce.Key);
                var detailTableName = this.GetDetailsTableName(invoce.Key);
                if (this.Entity.IfAudit == 1)
                {//审核通过才回写源单状态
                    this.updateSourceBill_IndexState(indexTableName, detailTableName, allfromBillnumberIDs, fromBillType);
                }

                //校验模式是否相等
                CheckMakeoutmodeEq(indexTableName, allfromBillnumberIDs, fromBillType);

                //更新源单中的makeoutmode(开票模式)
                this.updateMakeoutMode(indexTableName, allfromBillnumberIDs, fromBillType);
            }
        }

        /// <summary>
        /// 检测单据的开票模式是否相等
        /// </summary>
        /// <param name="indexTBName">销售源单index表</param>
        /// <param name="frombillnumberids"></param>
        private void CheckMakeoutmodeEq(string indexTBName, string frombillnumberids, int frombilltype)
        {
            // Looks for one referenced source bill whose mode is set, meaning non-zero, and
            // differs from Configuration.MakeOutMode; mode 0 never counts as a conflict.
            string sql = $@"SELECT TOP 1 makeoutmode,billcode FROM  [{indexTBName}]  where  makeoutmode<>@makeoutmode";
            sql += @" AND  makeoutmode<>0 AND billnumberid IN (SELECT a  FROM  dbo.f_split(@frombillnumberids,','))   AND billtype=@frombilltype";
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@makeoutmode", (int)Configuration.MakeOutMode);
            parm.Add("@frombillnumberids", frombillnumberids);
            parm.Add("@frombilltype", frombilltype);
            var rows = dbContext.SelectFirstRow(sql, parm, dbTransaction: dbContext.Transaction);
            // No row means every referenced bill is either unset or already matches the configured
            // mode.
            if (rows == null) return;
            if (rows.GetValue<int>("makeoutmode", 0) != (int)Configuration.MakeOutMode)
            {
                var makeOutMode = (Invoice_MakeOutMode)rows.GetValue<int>("makeoutmode", 0);
                // The message names the bill code and the description text of the conflicting
                // mode.
                BillHandleResultException.ThrowError("引用的源单据【" + rows.GetValue<string>("billcode", "") + "】已经" + EnumDescriptionAttribute.GetFieldText(makeOutMode) + ",请确认后重新引入");
            }
        }


        /// <summary>
        /// 将销售订单 发票起开模式更新为 按明细开票or按客户开票（makeoutmode）
        /// </summary>
        /// <param name="indexTBName">源单－单据头的表名称</param>
        /// <param name="billnumberids"></param>
        /// <param name="frombilltype"></param>
        private void updateMakeoutMode(string indexTBName, string billnumberids, int frombilltype)
        {
            // Writes the configured mode onto the listed source bills of one type that have no
            // mode yet; bills already holding any mode are left alone.
            StringBuilder sqlUpdate = new StringBuilder();
            sqlUpdate.AppendLine("UPDATE idx SET idx.MakeOutMode=@makeoutmode");
            sqlUpdate.AppendLine(" FROM  [" + indexTBName + "] idx");
            sqlUpdate.AppendLine(" WHERE idx.MakeOutMode=0  AND  idx.billtype=@frombilltype AND  idx.billnumberid IN (SELECT a  FROM  dbo.f_split(@billnumberids,','))");
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@makeoutmode", (int)Configuration.MakeOutMode);
            parm.Add("@frombilltype", frombilltype);
            parm.Add("@billnumberids", billnumberids);
            this.dbContext.Execute(sqlUpdate.ToString(), parm, transaction: this.dbContext.Transaction);
        }

        internal string GetIndexTableName(int billtype)
        {
            // Non-positive types map to an empty name. Callers splice the result into brackets in
            // SQL, and only updateSourceBillDetails_SQL checks for an empty name.
            if (billtype <= 0)
            {
                return string.Empty;
            }
            var enumBillType = (BillType)billtype;
            return BillTypeOfTable.GetIndexTable(enumBillType);
        }
        internal string GetDetailsTableName(int billtype)
        {
            if (billtype <= 0)
            {
                return string.Empty;
            }
            var enumBillType = (BillType)billtype;
            // The two subcontract receive and back types take their detail table from
            // GetDetailTable2; every other type uses GetDetailTable.
            if (billtype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE
                || billtype == (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE)
            {
                return BillTypeOfTable.GetDetailTable2(enumBillType);
            }
            else
                return BillTypeOfTable.GetDetailTable(enumBillType);
        }
        #endregion


        #region 删除记录时
        /// <summary>
        /// 删除操作
        /// </summary>
        public void Delete()
        {
            // An invoice without a positive id writes nothing back.
            if (Entity.BillNumberID <= 0) return;

            //销售源单更新，如果是按客户性质更新，FromBillID=0，FromBillType取明细的FromBillType回写对应的销售源单
            var sourceBill_ptype = this.getSourceBill_Substract();
            if (sourceBill_ptype == null || sourceBill_ptype.Count <= 0) return;
            var invoceBillnumberIDs = updateSourceBill_ToDetails(sourceBill_ptype);

            foreach (var invoce in invoceBillnumberIDs)
            {
                int fromBillType = invoce.Key;
                string allfromBillnumberIDs = string.Join(",", invoce.Value.ToArray());
                if (string.IsNullOrWhiteSpace(allfromBillnumberIDs))
                {
                    continue;
                }
                var indexTableName = this.GetIndexTableName(invoce.Key);
                var detailTableName = this.GetDetailsTableName(invoce.Key);
                // The index state is recomputed whatever the audit flag, as in Substract.
                this.updateSourceBill_IndexState(indexTableName, detailTableName, allfromBillnumberIDs, fromBillType);

                //只有当前历史开票数量<=0时才需要取消开票模式
                StringBuilder sqlClear = new StringBuilder();
                sqlClear.AppendLine("UPDATE idx SET idx.MakeOutMode=CASE WHEN NOT EXISTS(SELECT 1  FROM Bill_Invoice_PType b");
                // Works like updateSourceBill_MakeoutModeToEmpty with isExSelf true. This
                // invoice's own lines are excluded, so the mode clears once no other invoice of
                // the same bill type references the source bill.
                sqlClear.AppendLine("         WHERE b.billtype=@billtype AND b.billnumberid<>@billnumberid AND  b.frombilltype=@frombilltype AND b.frombillnumberid=idx.billnumberid) THEN 0 ELSE idx.MakeOutMode END");
                sqlClear.AppendLine("FROM  [" + indexTableName + "] idx");
                sqlClear.AppendLine(" INNER JOIN   [" + detailTableName + "] dl  ON idx.billnumberid=dl.billnumberid AND idx.billtype=dl.billtype ");
                sqlClear.AppendLine("WHERE dl.IniInvoiceMqty=0 AND  idx.billtype=@frombilltype AND  idx.billnumberid IN (SELECT a  FROM  dbo.f_split(@fromBillnumberIDs,','))");
                var parm = new SqlDbParameters();
                parm.Add("@billtype", Entity.BillType);
                parm.Add("@billnumberid", Entity.BillNumberID);
                parm.Add("@frombilltype", fromBillType);
                parm.Add("@fromBillnumberIDs", allfromBillnumberIDs);
                this.dbContext.Execute(sqlClear.ToString(), parm, transaction: this.dbContext.Transaction);

            }
        }

        #endregion

    }
}
