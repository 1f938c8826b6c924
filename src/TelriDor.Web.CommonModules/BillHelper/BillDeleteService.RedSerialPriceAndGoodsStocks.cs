/*
 * Helpers for deleting and voiding bills in the partial BillDeleteService. They find a bill's
 * upstream bill code, read its draft and audit flags, and undo related data when a bill is voided:
 * serial-number prices, zero-balance stock rows and self-made dispatch references.
 * GetFeeSourceBillCode, GetDraft and GetIfAudit each open and dispose their own context. They
 * locate the bill's index table from a fixed bill-type map or from Sys_billname. The update
 * methods instead run several statements in order on the IDbContext the caller passes in, so they
 * share whatever transaction that context carries. HandleCommitAfter logs its own failures instead
 * of passing them on.
 */
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// 获取当前单据上游单据编号
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public string GetFeeSourceBillCode(long billnumberid, int billtype)
        {
            // Opens a separate context that is disposed at the end of the using block, so this
            // lookup does not run on any context or transaction the caller holds.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only five bill types have a known index table here: expense, credence and three
                // money types. Every other type returns an empty string at once, without touching
                // the database.
                string indextablename = "";
                if(billtype== (int)BillType.EXPENSE_VCHTYPE)
                {
                    indextablename = "dbo.bill_fundindex";
                }
                else if(billtype== (int)BillType.ACCOUNT_CREDENCE_VCHTYPE)
                {
                    indextablename = "dbo.bill_credenceindex";
                }
                else if(billtype== (int)BillType.PUTMONEY_ADD_VCHTYPE || billtype== (int)BillType.PAYMENT_VCHTYPE || billtype== (int)BillType.GETMONEY_ADD_VCHTYPE)
                {
                    indextablename = "dbo.bill_arapindex";
                }
                else
                {
                    return "";
                }

                // The table name can only be one of the three literals chosen above. The bill
                // number and type are passed as parameters.
                string sql = @"select frombillnumberid,frombilltype from " + indextablename + " where billnumberid = @billnumberid and billtype = @billtype ";

                var builder = new SqlDbParameters();
                builder.Add("@billnumberid", billnumberid);
                builder.Add("@billtype", billtype);

                // Only the first matching row is read. No row at all falls through to the
                // empty-string return.
                var result = dbContext.SelectFirstRow(sql, builder);
                if (result != null)
                {
                    long frombillnumberid = result.GetValue<long>("frombillnumberid");
                    int frombilltype = result.GetValue<int>("frombilltype");
                    // An upstream reference counts only when both parts are positive. For example,
                    // frombillnumberid 0 with frombilltype 34 still yields an empty string.
                    if(frombillnumberid>0 && frombilltype > 0)
                    {
                        // Returns the code of the source bill, looked up by GetBillCode from the
                        // upstream pair, not the code of the bill that was passed in.
                        return GetBillCode(frombillnumberid, frombilltype);
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// Returns null rather than an empty JSON array when the table has no rows, so callers must
        /// check for null before using the result.
        /// </summary>
        public static String DataTableToJson(DataTable dt)
        {
            string Jsonstr = string.Empty;

            if (dt.Rows.Count > 0)
            {
                // Newtonsoft serializes a DataTable as a JSON array holding one object per row,
                // with column names as keys.
                string strJson = JsonConvert.SerializeObject(dt);
                return strJson;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 作废单据时，对该单据引用的销售单/零售单中的序列号，
        /// 若其后没有更晚的出库记录，则按原单重算Main_CruPtypeSerial中该序列号的SaleFeePrice
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="dbContext"></param>
        public void RedSerialSaleFeePrice(long billnumberid, int billtype, IDbContext dbContext)
        {
            // One parameter set serves both updates below, because both filter on the same voided
            // bill number and type.
            var builder = new SqlDbParameters();
            builder.Add("@intBillNumberID", billnumberid);
            builder.Add("@intBillType", billtype);

            // The subquery takes the serials on sale-bill detail rows that the voided bill cites
            // through Bill_SharedSourceBill with FromBillType 11. Their unit price is
            // F_RoundPrice((TotalFee+ShareFee)/Qty); for example, TotalFee 100, ShareFee 20 and
            // Qty 4 give 30 before rounding. NOT EXISTS skips any serial that has an outbound
            // record (KOutID>0) on a later-posted, non-draft, non-red bill of type 11, 305 or 160,
            // so a newer sale price is left in place.
            string sql = $@" UPDATE Main_CruPtypeSerial
			                SET SaleFeePrice=b.SaleFeePrice
			                FROM 
			                (
				                SELECT a.Serial,dbo.F_RoundPrice((b.TotalFee+b.ShareFee)/b.Qty) SaleFeePrice,c.PostTime
				                FROM Bill_SaleBill_Serial a
				                INNER JOIN Bill_SaleBill b
				                ON a.BillNumberID=b.BillNumberId
				                AND a.BillDetailID=b.ID
				                INNER JOIN dbo.Bill_SharedSourceBill d ON d.FromBillNumberId=b.BillNumberId AND d.FromBillType=b.BillType and d.FromBillID=b.ID
				                INNER JOIN dbo.Bill_SaleIndex c ON b.BillNumberId=c.BillNumberID AND b.BillType=c.BillType
				                WHERE  d.BillNumberId=@intBillNumberID and d.BillType=@intBillType AND d.FromBillType=11
			                ) b
			                WHERE Main_CruPtypeSerial.Serial=b.Serial
			                AND NOT EXISTS(
                                SELECT x.Serial FROM Main_InoutPtypeSerial x
                                INNER JOIN V_Serial_BillIndex y
                                ON x.BillNumberID=y.BillNumberId AND x.BillType=y.BillType
                                WHERE y.Draft=0 AND y.RedWord=0 AND x.Serial=b.Serial
                                AND y.Posttime>b.Posttime
                                AND x.KOutID>0
                                AND y.BillType IN (11,305,160)
                                )";

            // Runs on the caller's context, so the update commits or rolls back with the caller's
            // work.
            dbContext.Execute(sql, builder);

            // Same rule as the sale-bill statement, but reads retail detail and index tables and
            // matches FromBillType 305. Both statements always run in this order.
            sql = $@"UPDATE Main_CruPtypeSerial
			                SET SaleFeePrice=b.SaleFeePrice
			                FROM 
			                (
				                SELECT a.Serial,dbo.F_RoundPrice((b.TotalFee+b.ShareFee)/b.Qty) SaleFeePrice,c.PostTime
				                FROM Bill_RetailBill_Serial a
				                INNER JOIN Bill_RetailBill b
				                ON a.BillNumberID=b.BillNumberId
				                AND a.BillDetailID=b.ID
				                INNER JOIN dbo.Bill_SharedSourceBill d ON d.FromBillNumberId=b.BillNumberId AND d.FromBillType=b.BillType and d.FromBillID=b.ID
				                INNER JOIN dbo.Bill_RetailIndex c ON b.BillNumberId=c.BillNumberID AND b.BillType=c.BillType
				                WHERE  d.BillNumberId=@intBillNumberID and d.BillType=@intBillType AND d.FromBillType=305
			                ) b
			                WHERE Main_CruPtypeSerial.Serial=b.Serial
			                AND NOT EXISTS(
                                SELECT x.Serial FROM Main_InoutPtypeSerial x
                                INNER JOIN V_Serial_BillIndex y
                                ON x.BillNumberID=y.BillNumberId AND x.BillType=y.BillType
                                WHERE y.Draft=0 AND y.RedWord=0 AND x.Serial=b.Serial
                                AND y.Posttime>b.Posttime
                                AND x.KOutID>0
                                AND y.BillType IN (11,305,160)
                                )";

            dbContext.Execute(sql, builder);
        }

        /// <summary>
        /// 作废单据时，对该单据引用的来源单据中的序列号，
        /// 若其后没有更晚的入库记录，则按原单重算Main_CruPtypeSerial中该序列号的LastBuyPrice
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="dbContext"></param>
        public void RedSerialLastBuyPrice(long billnumberid, int billtype, IDbContext dbContext)
        {
            string sql = @"select FromBillNumberId,FromBillType from dbo.Bill_SharedSourceBill where BillNumberID = @billnumberid and BillType = @billtype and (FromBillType = 34 or FromBillType = 16)";

            var builder = new SqlDbParameters();
            builder.Add("@intBillNumberID", billnumberid);
            builder.Add("@intBillType", billtype);
            // The subquery takes serials from buy-bill detail rows cited with FromBillType 34 and
            // uses SumSharedPrice as the new LastBuyPrice. A serial is left alone when it has an
            // inbound record (KInID>0) on a later-posted, non-draft, non-red bill whose type is in
            // the listed set.
            sql = $@"UPDATE Main_CruPtypeSerial
			        SET LastBuyPrice=b.DiscountPrice
			        FROM 
			        (
				        SELECT a.Serial,b.SumSharedPrice DiscountPrice,c.PostTime
				        FROM Bill_BuyBill_Serial a
				        INNER JOIN Bill_BuyBill b
				        ON a.BillNumberID=b.BillNumberId
				        AND a.BillDetailID=b.ID
				        INNER JOIN dbo.Bill_SharedSourceBill d ON d.FromBillNumberId=b.BillNumberId AND d.FromBillType=b.BillType and d.FromBillID=b.ID
				        INNER JOIN dbo.Bill_BuyIndex c ON b.BillNumberId=c.BillNumberID AND b.BillType=c.BillType
				        WHERE  d.BillNumberId=@intBillNumberID  and d.BillType=@intBillType	AND d.FromBillType=34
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
						        )";

            // Executes with the intBillNumberID and intBillType parameters built just above.
            dbContext.Execute(sql, builder);

            // Same last-buy-price rule applied to packet bills cited with FromBillType 16. Only
            // detail rows with InOrOut=0 take part, and their post time comes from Bill_StockIndex
            // rather than Bill_BuyIndex.
            sql = $@"UPDATE Main_CruPtypeSerial
			        SET LastBuyPrice=b.DiscountPrice
			        FROM 
			        (
				        SELECT a.Serial,b.SumSharedPrice DiscountPrice,c.PostTime
				        FROM Bill_PacketBill_Serial a
				        INNER JOIN Bill_PacketBill b
				        ON a.BillNumberID=b.BillNumberId
				        AND a.BillDetailID=b.ID
				        INNER JOIN dbo.Bill_SharedSourceBill d ON d.FromBillNumberId=b.BillNumberId AND d.FromBillType=b.BillType and d.FromBillID=b.ID
				        INNER JOIN dbo.Bill_StockIndex c ON b.BillNumberId=c.BillNumberID AND b.BillType=c.BillType
				        WHERE  d.BillNumberId=@intBillNumberID  and d.BillType=@intBillType	AND d.FromBillType=16 AND b.InOrOut=0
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
                                  )";

            dbContext.Execute(sql, builder);
        }

        /// <summary>
        /// The result is also written to the ref argument. The listed bill types always give 1
        /// without a database call. For other types, the caller's incoming draft value is returned
        /// unchanged when the index table has no draft column or no matching row.
        /// </summary>
        public int GetDraft(long billnumberid, int billtype, ref int draft)
        {
            if (billtype == (int)BillType.PRICEQUERY_VCHTYPE || billtype == (int)BillType.PRICERESPONSE_VCHTYPE || billtype == (int)BillType.BUYREQUESTBILL_VCHTYPE || billtype == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE || billtype == (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE || billtype == (int)BillType.SELFMADE_TICKET_VCHTYPE || billtype == (int)BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE)
            {
                draft = 1;
                return draft;
            }

            string index_tablename = "";
            string sql_table = @"select IndexTable from Sys_billname where billtype = @BillType";
            var builderTable = new SqlDbParameters(); 
            builderTable.Add("@BillType", billtype);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Finds which index table holds this bill type by reading the IndexTable column of
                // Sys_billname.
                index_tablename = dbContext.SelectFirstRow(sql_table, builderTable).GetValue<string>("indextable");

                // SQL Server's COL_LENGTH returns NULL when the table or column does not exist. In
                // that case the select is skipped, no rows come back, and the draft value keeps
                // its incoming value.
                string sql = @"IF COL_LENGTH('" + index_tablename + @"', 'draft') IS NOT NULL 
                           BEGIN
                           select draft from " + index_tablename + @" where billnumberid = @billnumberid and billtype = @billtype
                           END ";

                var builder = new SqlDbParameters();
                builder.Add("@billnumberid", billnumberid);
                builder.Add("@billtype", billtype);

                var data = dbContext.Select(sql, builder);

                // Only the first returned row is read. An empty result leaves draft as the caller
                // supplied it.
                if (data.Count > 0)
                {
                    draft = data[0].GetValue<int>("draft");
                }
            }

            return draft;
        }

        /// <summary>
        /// Finds the index table the same way GetDraft does and reads ifaudit for the bill. The
        /// result is 0 when the COL_LENGTH guard fails or no row matches.
        /// </summary>
        public int GetIfAudit(long billnumberid, int billtype)
        {
            int ifaudit = 0;
            string index_tablename = "";
            string sql_table = @"select IndexTable from Sys_billname where billtype = @BillType";
            var builderTable = new SqlDbParameters();
            builderTable.Add("@BillType", billtype);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                index_tablename = dbContext.SelectFirstRow(sql_table, builderTable).GetValue<string>("indextable");

                // The table name comes from Sys_billname and is concatenated into the statement.
                // The bill keys are passed as parameters.
                string sql = @"IF COL_LENGTH('" + index_tablename + @"', 'draft') IS NOT NULL 
                           BEGIN
                           select ifaudit from " + index_tablename + @" where billnumberid = @billnumberid and billtype = @billtype
                           END ";

                var builder = new SqlDbParameters();
                builder.Add("@billnumberid", billnumberid);
                builder.Add("@billtype", billtype);

                var data = dbContext.Select(sql, builder);

                if (data.Count > 0)
                {
                    // Only the first row's ifaudit is used.
                    ifaudit = data[0].GetValue<int>("ifaudit");
                }
            }

            return ifaudit;
        }

        /// <summary>
        /// 删除GoodsStocks表相关数据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="dbContext"></param>
        public void DeleteGoodsStocks(long billnumberid, int billtype, IDbContext dbContext)
        {
            // Stays empty for bill types outside the list below, and then the method does nothing.
            string detail_tablename = "";

            // Only these stock-moving bill types have their zero-balance stock rows cleaned up.
            // Any other bill type leaves the GoodsStocks tables untouched.
            if (billtype == (int)BillType.采购单 ||
                billtype == (int)BillType.盘盈入库单 ||
                billtype == (int)BillType.PACKET_VCHTYPE ||
                billtype == (int)BillType.销售发货单 ||
                 billtype == (int)BillType.OTHERINBILLL_VCHTYPE ||
                 billtype == (int)BillType.OTHEROUTBILL_VCHTYPE ||
                 billtype == (int)BillType.拆分单 ||
                 billtype == (int)BillType.入库上架 ||
                 billtype == (int)BillType.出库下架 ||
                 billtype == (int)BillType.移库下架 ||
                 billtype == (int)BillType.PICKBILL_VCHTYPE ||
                 billtype == (int)BillType.退库上架 ||
                 billtype == (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE ||
                 billtype == (int)BillType.资产领料单 || 
                 //生产工序工单
                 billtype == (int)BillType.生产领料单 ||
                 billtype == (int)BillType.生产退料单||
                 billtype == (int)BillType.生产补料单 ||
                 billtype == (int)BillType.生产完工确认 ||
                 //委外工单
                 billtype == (int)BillType.委外领料单 ||
                 billtype == (int)BillType.委外退料单 ||
                 //生产自制单 
                 billtype == (int)BillType.生产领料单_自制 ||
                 billtype == (int)BillType.生产完工确认_自制)
            {
                // One Sys_billname read gives the detail table names. Only detailtable and
                // detailtable2 are used below.
                string sql = @"select IndexTable,DetailTable,DetailTable2,UserDefineIndexTable,UserDefineDetailTable,SerialDetailTable 
                from Sys_billname where billtype = @BillType";

                var builderTable = new SqlDbParameters();
                builderTable.Add("@BillType", billtype);
                var dataTable = dbContext.SelectFirstRow(sql, builderTable);
                //完工确认单取第二明细表
                if (billtype == (int)BillType.生产完工确认 || billtype == (int)BillType.生产完工确认_自制)
                {
                    // Both completion-confirmation bill types keep their PIDs in the second detail
                    // table, so detailtable2 is read for them.
                    detail_tablename = dataTable.GetValue<string>("detailtable2");
                }
                else
                {
                    detail_tablename = dataTable.GetValue<string>("detailtable");
                }

                // An empty detail table name skips every check and delete below, including the
                // workshop and subcontract branches.
                if (!string.IsNullOrEmpty(detail_tablename))
                {
                    var builder = new SqlDbParameters();
                    builder.Add("@billnumberid", billnumberid);
                    builder.Add("@billtype", billtype);

                    // 如果该PID在库存明细账若其他单据有使用过 那么不删除GoodsStocks表中数据
                    sql = @"select top 1 * from dbo.main_inoutstocktable where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) 
                              and ((billnumberid <> @billnumberid and billnumberid not in (select redbillnumberid from main_redwordbill where bluebillnumberid = @billnumberid and billtype = @billtype) ) 
                              or billtype <> @billtype) ";
                    // The query looks for any main ledger row that shares a PID with this bill's
                    // details but belongs to another bill. That means either a different bill
                    // type, or a different bill number that is not one of this bill's red
                    // (reversal) bills from main_redwordbill. The delete runs only when no such
                    // row exists.
                    if (dbContext.Select(sql, builder).Count == 0)
                    {
                        // Only rows whose balances are already zero are deleted: qty 0 and
                        // costtotal 0 in Main_GoodsStocks, qty 0 in Main_GoodsStocks_Qty. The
                        // COL_LENGTH guard skips the deletes when the detail table has no PID
                        // column.
                        sql = @"IF COL_LENGTH('" + detail_tablename + @"', 'PID') IS NOT NULL 
                           BEGIN
                           delete from dbo.Main_GoodsStocks where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) and qty = 0 and costtotal = 0
                           delete from dbo.Main_GoodsStocks_Qty where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) and qty = 0
                           END ";
                        dbContext.Execute(sql, builder);
                    }

                    // Production pick, return and supplement bills also write the workshop ledger.
                    // That ledger is checked and cleaned on its own, whatever the main ledger
                    // check decided.
                    if (billtype == (int)BillType.生产领料单 || billtype == (int)BillType.生产退料单 || billtype == (int)BillType.生产补料单)
                    {
                        // 如果该PID在库存明细账若其他单据有使用过 那么不删除GoodsStocks表中数据
                        sql = @"select top 1 * from dbo.main_inoutstocktable_workshop where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) 
                              and ((billnumberid <> @billnumberid and billnumberid not in (select redbillnumberid from main_redwordbill where bluebillnumberid = @billnumberid and billtype = @billtype) ) 
                              or billtype <> @billtype) ";
                        // Uses the same "no other bill uses these PIDs" rule as the main ledger,
                        // applied to the workshop ledger.
                        if (dbContext.Select(sql, builder).Count == 0)
                        {
                            sql = @"IF COL_LENGTH('" + detail_tablename + @"', 'PID') IS NOT NULL 
                           BEGIN
                           delete from dbo.Main_GoodsStocks_workshop where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) and qty = 0 and costtotal = 0
                           delete from dbo.Main_GoodsStocks_Qty_workshop where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) and qty = 0
                           END ";
                            dbContext.Execute(sql, builder);
                        }
                    }

                    // Subcontract pick and return bills, and the self-made production pick bill,
                    // also keep subcontract stock tables. These are cleaned by the same rule.
                    if (billtype == (int)BillType.委外领料单 || billtype == (int)BillType.委外退料单 || billtype == (int)BillType.生产领料单_自制)
                    {
                        // 如果该PID在库存明细账若其他单据有使用过 那么不删除GoodsStocks表中数据
                        sql = @"select top 1 * from dbo.main_inoutstocktable_subcontract where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) 
                              and ((billnumberid <> @billnumberid and billnumberid not in (select redbillnumberid from main_redwordbill where bluebillnumberid = @billnumberid and billtype = @billtype) ) 
                              or billtype <> @billtype) ";
                        // Zero rows in the subcontract ledger means no other bill shares these
                        // PIDs there, so the zero-balance subcontract rows may go.
                        if (dbContext.Select(sql, builder).Count == 0)
                        {
                            sql = @"IF COL_LENGTH('" + detail_tablename + @"', 'PID') IS NOT NULL 
                           BEGIN
                           delete from dbo.Main_GoodsStocks_subcontract where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) and qty = 0 and costtotal = 0
                           delete from dbo.Main_GoodsStocks_Qty_subcontract where pid in (select pid from " + detail_tablename + @" where billnumberid = @billnumberid and billtype = @billtype) and qty = 0
                           END ";
                            dbContext.Execute(sql, builder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs follow-up handling for deleted bills, grouped by bill type. Any exception is logged
        /// and not rethrown, so the caller still sees the deletion as successful.
        /// </summary>
        public void HandleCommitAfter(Dictionary<BillType, List<long>> deleteBills)
        {
            try
            {
                if (deleteBills.ContainsKey(BillType.生产发料单) || deleteBills.ContainsKey(BillType.资产发料单))
                {
                    // Each of the two issue-bill types passes its own id list together with its
                    // type. A type missing from the dictionary is skipped.
                    if (deleteBills.TryGetValue(BillType.生产发料单, out List<long> ids))
                        HandleACAssetBillDelete(ids, BillType.生产发料单);
                    if (deleteBills.TryGetValue(BillType.资产发料单, out List<long> assetids))
                        HandleACAssetBillDelete(assetids, BillType.资产发料单);
                }

                // Runs for the whole dictionary, whether or not either issue-bill type was
                // present.
                HandleACBillDelete(deleteBills);
            }
            catch (Exception ex)
            {
                // The exception is logged with a message saying the deletion succeeded but the
                // follow-up logic failed. Nothing is rethrown.
                Logger.Error("删除单据成功，但处理成功后的逻辑失败！", ex);
            }
        }

        /// <summary>
        /// 自制发运单作废前检查逻辑
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="dbContext"></param>
        public void HandleSelfMadeDispatchBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            // The order is: check downstream references, then clear the reference flags, then,
            // only for audited bills, subtract dispatched quantities. All steps run on the
            // caller's context.
            var builder = new SqlDbParameters();
            builder.Add("@BillNumberID", billnumberid);
            builder.Add("@BillType", billtype);

            //被交接单,收发货上架，工票引用时不允许作废
            string sql = string.Empty;
            // Three probes are joined with union all: handover bills citing this bill's
            // procedure-flow rows, receive-product rows citing the bill itself, and tickets citing
            // its detail rows. A single returned row from any probe counts as a reference.
            sql = @"select top 1 A.billnumberid from bill_selfmadehandoverbill A inner join bill_SelfMadeDispatchBill_ProcedureFlow B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillID = B.ID AND A.FromBillType = B.BillType where B.BillNumberID = @BillNumberID AND B.BillType = @BillType
                    union all 
                    select top 1 billnumberid from bill_selfmadereceivebill_product where FromBillNumberID = @BillNumberID AND FromBillType = @BillType
                    union all
                    select top 1 A.billnumberid from bill_selfmadeticketbill A inner join Bill_SelfMadeDispatchBill B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillID = B.ID AND A.FromBillType = B.BillType where B.BillNumberID = @BillNumberID AND B.BillType = @BillType ";

            string billName = string.Empty;
            //系统参数启用自制送检
            if (UserConfigSetting.AllowSelfMadeQC)
            {
                // When the self-made QC setting is on, a fourth probe for QC send bills is added.
                // The error text then also names that bill kind through billName.
                sql = sql + @"union all
                         select top 1 A.billnumberid from Bill_SelfMadePQSendBill A inner join bill_SelfMadeDispatchBill B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillID = B.ID AND A.FromBillType = B.BillType where B.BillNumberID = @BillNumberID AND B.BillType = @BillType";
                billName = "/送检单";
            }

            var dataTable = dbContext.Select(sql, builder);
            // Any reference row leads to an error naming the referencing bill kinds. This check
            // comes before every update in the method.
            if (dataTable != null && dataTable.Count > 0)
            {
                //单据已被下游工序交接单/完工验收单/工票，无法删除
                BillHandleResultException.ThrowError(true, string.Format("单据已被下游工序交接单/完工验收单/工票{0}调用，无法删除！", billName));
            }

            // 自制发运单作废移除与自制订单的关联
            sql = $@"Update A SET A.IsDispatchRefer = CASE WHEN EXISTS(SELECT 1 From bill_SelfMadeDispatchBill WHERE FromBillID = A.ID AND FromBillNumberID = A.BillNumberID AND FromBillType = A.BillType and BillNumberID <> @BillNumberID) THEN 1 ELSE 0 END 
                           FROM Bill_SelfMadeTaskBill_Product A 
                           INNER JOIN bill_SelfMadeDispatchBill B ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                           where B.BillNumberID = @BillNumberID and B.BillType = @BillType;
                           Update A SET A.IsRefer = CASE WHEN EXISTS(SELECT 1 From Bill_SelfMadeDispatchBill_ProcedureFlow WHERE FromBillID = A.ID AND FromBillNumberID = A.BillNumberID AND FromBillType = A.BillType and BillNumberID <> @BillNumberID) THEN 1 ELSE 0 END 
                           FROM Bill_SelfMadeTaskBill_ProcedureFlow A 
                           INNER JOIN bill_SelfMadeDispatchBill_ProcedureFlow B ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                           where B.BillNumberID = @BillNumberID and B.BillType = @BillType;
                    Update A SET A.IsDispatchRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeOrderIndex A 
                    LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeDispatchBill Where BillNumberID<>@BillNumberID Group By FromBillNumberID,FromBillType) B 
                    ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType";
            dbContext.Execute(sql, builder);

            //已审核自制发运单作废移除与自制订单的发运单累计数量
            sql = @"select ifaudit from bill_selfmadedispatchindex where billnumberid=@BillNumberID and BillType = @BillType";

            // Reads the dispatch bill's audit flag from its own index table. Only the value 1
            // triggers the quantity rollback below.
            int result = dbContext.QueryFirstOrDefault<int>(sql, builder);
            if (result == 1) 
            {
                // Subtracts the voided bill's quantities from the task rows it came from, skipping
                // stopped rows (IsStop = 0 only). For example, DispatchQty 10 with a voided row
                // Qty of 4 leaves 6. Procedure-flow rows check the stop flag on their matching
                // product row, through RelativeProductRowID.
                sql = $@"Update A SET A.DispatchQty=A.DispatchQty-B.Qty,A.DispatchFloatQty=A.DispatchFloatQty-B.FloatQty FROM Bill_SelfMadeTaskBill_Product A 
                    INNER JOIN bill_SelfMadeDispatchBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                    where B.BillNumberID=@BillNumberID and B.BillType=@BillType AND B.IsStop = 0;
                    Update A SET A.DispatchQty=A.DispatchQty-B.Qty FROM Bill_SelfMadeTaskBill_ProcedureFlow A 
                    INNER JOIN bill_SelfMadeDispatchBill_ProcedureFlow B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                    INNER JOIN Bill_SelfMadeDispatchBill C ON C.BillNumberID = B.BillNumberID AND C.RelativeProductRowID = B.RelativeProductRowID
                    where B.BillNumberID=@BillNumberID and B.BillType=@BillType AND C.IsStop = 0";
                // Unaudited dispatch bills never reach this update, so their source quantities
                // stay as they are.
                dbContext.Execute(sql, builder);
            }
        }
    }
}
