/*
 * Posts apportioned fee amounts onto bill detail rows and recomputes their settlement states. Save
 * groups its input per bill and skips sale bills that GetFeePayType does not return. For each bill
 * it opens a transaction, overwrites row amounts, recomputes row and index SettleState and adjusts
 * one row to match the index. It rolls back if the summed detail amounts still differ from the
 * index. ExecApportionDetailAll instead passes each distinct bill to CalcuSettleStateService. Both
 * catch exceptions per bill and report that bill, so one failure does not undo the others.
 */
namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail
{
    using Galbenia.Dependency;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.CommonDomain;
    using TelriDor.Web.Core.BusinessLog;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.ReportModules.Arap.BillApportionDetail.Service;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using JalviTec.ORM;

    public class BillApportionDetailDomianService : IBillApportionDetailDomianService, ITransientDependency
    {
        protected CommonDomainService commonDomainService { get; }

        public BillApportionDetailDomianService()
        {
            this.commonDomainService = new CommonDomainService();
        }

        /// <summary>
        /// 分摊费入账保存
        /// </summary>
        public List<BillApportionDetailOutPut> Save(List<BillApportionDetailInput> input)
        {
            // Collects bills that threw or whose totals did not match. Skipped sale bills never
            // appear here, so an empty list does not prove that every input bill was processed.
            var outPut = new List<BillApportionDetailOutPut>();
            // Grouping by BillnumberId and BillType puts all rows of one bill into a single
            // transaction.
            var billNumberidAndtypes = input.GroupBy(item => new {
                item.BillnumberId,
                item.BillType
            }).ToList();

            // One context serves every group. Transactions begin and end on it per group, and the
            // using declaration disposes it when the method returns.
            using var db = IocInstance.Resolve<IDbContextFactory>().Create();
            try
            {
                // Loaded once, outside any transaction, and reused for every group.
                var feePayTypeIds = GetFeePayType(db);
                foreach (var groupItem in billNumberidAndtypes)
                {
                    var billNumberId = groupItem.Key.BillnumberId;
                    var billType = groupItem.Key.BillType;

                    // Sale bills missing from the list are skipped without being reported. For
                    // example, a sale bill with BillnumberId 500 that is absent from the list gets
                    // no update and no output entry.
                    if (billType == (int)BillType.SALE_VCHTYPE && !feePayTypeIds.Contains(billNumberId))
                    {
                        continue;
                    }

                    try
                    {
                        // Each bill gets its own transaction, so rolling back one bill never
                        // undoes a bill committed earlier.
                        db.BeginTransaction();
                        //循环固定信息明细明细
                        var indexItem = new BillApportionDetailInput();

                        // For each row, the amounts are written before the settle state, because
                        // UpdateDetailSettleState reads the NCashTotal and NPreferenceMoney just
                        // written. indexItem ends as the last row with a non-zero NCashtotal or
                        // NPreferencemoney. If no row qualifies, it stays a new input with default
                        // values.
                        foreach (var item in groupItem)
                        {
                            //1、更新明细表数据
                            UpdateDetailBill(item, db);
                            //2、计算明细表是否入账完成
                            UpdateDetailSettleState(item, db);
                            //保存抛转的信息
                            if(item.NCashtotal!=0|| item.NPreferencemoney != 0)
                                indexItem =item;
                        }
                        //当明细表的合计金额与主表不相等时
                        CheckUnEqualIndexDetailTotal(indexItem,db);
                        //3、 计算索引表是否入账完成 
                        UpdateIndexSettleState(billNumberId, billType, db);
                        //4、校验索引表和明细表的合计金额(金额数据类型不一样转换可能存在计算误差 所以这边进行校验，但当前是直接回滚 不去修正)
                        var result = CheckIndexAndDetailTotal(billNumberId, billType, db);
                        //4、提交数据
                        if (result.Count > 0)
                        {
                            // Reverts all of this bill's updates, then reports each mismatched
                            // index row with its BillCode and DataFiled.
                            db.Rollback();
                            outPut.AddRange(result);
                            continue;
                        }

                        //记录日志
                        BillOperationLogHandler.RecordBillOperationLog(billNumberId, billType, BillTypeOfTable.GetIndexTable(billType.ToBillType()), false, BillOperationType.BillApportionDetailIn, db);

                        // The operation log is written inside the same transaction, so committing
                        // keeps the amounts and the log entry together.
                        db.Commit();
                    }
                    catch (Exception)
                    {
                        // Any exception in this bill's steps rolls the bill back and reports it
                        // with only its number and type. The loop then moves on to the next bill.
                        db.Rollback();
                        outPut.Add(new BillApportionDetailOutPut() { BillnumberId = billNumberId, BillType = billType });
                        continue;
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            return outPut;
        }

        /// <summary>
        /// 获取收款单明细
        /// 费用单new则抛帐（为0代表是抛帐收款单） infeePayType则直入收款单（为1代表直入收款单）
        /// </summary>
        public List<long> GetFeePayType(IDbContext db)
        {
            // Selects sale index rows with BillType 11 where feepaytype is 1, or where feepaytype
            // is 0 and NTotalInMoney is 0. Only these sale bills pass the filter in Save and
            // ExecApportionDetailAll.
            string sql = "SELECT BillNumberId from Bill_SaleIndex where BillType = 11 and (feepaytype = 1 or (feepaytype = 0 and NTotalInMoney=0))  ";

            return db.Query<long>(sql).ToList();
        }

        /// <summary>
        /// 更新明细表金额
        /// </summary>
        public void UpdateDetailBill(BillApportionDetailInput item,IDbContext db)
        {
            // The amounts go in as parameters. Only the table name, from GetDetailTableName, is
            // built into the SQL text.
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@NCashtotal", item.NCashtotal);
            par.Add("@Cashtotal", item.Cashtotal);
            par.Add("@NPreferencemoney", item.NPreferencemoney);
            par.Add("@Preferencemoney", item.Preferencemoney);
            par.Add("@id", item.Id);

            var sql = "";
            // Overwrites, rather than adds to, the four amount columns of the one row with this
            // id. It runs inside the caller's open transaction.
            sql = $@" update { GetDetailTableName(item.BillType.ToBillType())} set NCashtotal= @NCashtotal,Cashtotal=@Cashtotal,NPreferencemoney=@NPreferencemoney,Preferencemoney=@Preferencemoney
                        where id = @id ";
            db.Execute(sql, par, db.Transaction);
        }

        /// <summary>
        /// 更新明细表结算状态
        /// </summary>
        public void UpdateDetailSettleState(BillApportionDetailInput item, IDbContext db)
        {
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@id", item.Id);
            par.Add("@billnumberid", item.BillnumberId);
            par.Add("@billtype", item.BillType);

            // The remaining amount is measured against NTaxTotal, or against TaxTotal+OtherFee for
            // subcontract receive and back bills.
            var totalSql = "NTaxTotal";

            if (item.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE || item.BillType == (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE)
            {
                totalSql = "TaxTotal+OtherFee";
            }
            var sql = "";
            // State is 0 when nothing is completed, cashed or discounted, 1 while some amount
            // remains, and 2 otherwise. Example: total 100, NCompleteTotal 30, NCashTotal 50 and
            // NPreferenceMoney 0 leave 20, giving 1. NPreferenceMoney 20 leaves 0, giving 2; any
            // overpayment also gives 2.
            sql = $@" update b set SettleState= 
						case when NCompleteTotal = 0 and NCashTotal= 0  and NPreferenceMoney = 0 then 0
						when {totalSql} - NCompleteTotal - NCashTotal - NPreferenceMoney > 0 then 1
						else 2 end 
						from {GetDetailTableName(item.BillType.ToBillType())} b 
                        where id =@id and BillNumberId = @billnumberid and billtype = @billtype ";
            db.Execute(sql, par, db.Transaction);
        }

        /// <summary>
        /// 更新索引表结算状态
        /// </summary>
        public void UpdateIndexSettleState(long billnumberid, int billtype, IDbContext db)
        {
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@billnumberid", billnumberid);
            par.Add("@billtype", billtype);

            var sql = "";
            // Must run after the detail states are updated. Subcontract bills count every detail
            // row, while other bills count only rows with IsGift = 0.
            if (billtype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE)
            {
                // The index gets 0 when no counted row has a state other than 0, and 2 when every
                // counted row is 2; otherwise it gets 1. For example, rows in states 2, 2 and 0
                // give 1. With no counted rows at all, the first test holds and the state is 0.
                sql = $@"
                        UPDATE bsi  SET bsi.SettleState = 
                            CASE 
                                WHEN NOT EXISTS (
                                    SELECT 1 FROM {GetDetailTableName(billtype.ToBillType())} bs
                                    WHERE bs.BillNumberId = @billnumberid 
                                      AND bs.BillType = @billtype
                                      AND bs.SettleState <> 0
                                ) THEN 0
                                WHEN NOT EXISTS (
                                    SELECT 1 FROM {GetDetailTableName(billtype.ToBillType())} bs
                                    WHERE bs.BillNumberId = @billnumberid 
                                      AND bs.BillType = @billtype
                                      AND bs.SettleState <> 2
                                ) THEN 2
                                ELSE 1
                            END                        
                        FROM {BillTypeOfTable.GetIndexTable(billtype.ToBillType())} bsi
                        WHERE bsi.BillNumberId = @billnumberid
                          AND bsi.BillType = @billtype;"
                ;
            }
            else
            {
                sql = $@"
                        UPDATE bsi  SET bsi.SettleState = 
                            CASE 
                                WHEN NOT EXISTS (
                                    SELECT 1 FROM {GetDetailTableName(billtype.ToBillType())} bs
                                    WHERE bs.BillNumberId = @billnumberid 
                                      AND bs.BillType = @billtype
                                      AND bs.IsGift = 0 
                                      AND bs.SettleState <> 0
                                ) THEN 0
                                WHEN NOT EXISTS (
                                    SELECT 1 FROM {GetDetailTableName(billtype.ToBillType())} bs
                                    WHERE bs.BillNumberId = @billnumberid 
                                      AND bs.BillType = @billtype
                                      AND bs.IsGift = 0 
                                      AND bs.SettleState <> 2
                                ) THEN 2
                                ELSE 1
                            END   
                        FROM {BillTypeOfTable.GetIndexTable(billtype.ToBillType())} bsi
                        WHERE bsi.BillNumberId = @billnumberid
                          AND bsi.BillType = @billtype;"
                ;
            }
            
            db.Execute(sql, par, db.Transaction);
        }

        /// <summary>
        /// 按主表优惠金额/金额,以及索引表的主表金额/金额相同作为依据
        /// 比较明细表的优惠金额/金额进行调整
        /// </summary>
        public void CheckUnEqualIndexDetailTotal(BillApportionDetailInput input, IDbContext db)
        {
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@billnumberid", input.BillnumberId);
            par.Add("@billtype", input.BillType);
            par.Add("@id", input.Id);

            // Looks for an index row whose N amount equals the detail sum while its counterpart
            // differs. For example, NTotalInMoney matches the summed NCashTotal but TotalInMoney
            // differs from the summed CashTotal.
            var sql = $@" select t1.billnumberid,t1.billtype,t1.billcode
                            from {BillTypeOfTable.GetIndexTable(input.BillType.ToBillType())} T1 
                            LEFT JOIN ( 
                                select billnumberid,billtype,
                                sum(NPreferenceMoney)NPreferenceMoney
                                ,sum(PreferenceMoney)PreferenceMoney
                                ,sum(NCashTotal)NCashTotal
                                ,sum(CashTotal)CashTotal
                                from {GetDetailTableName(input.BillType.ToBillType())} where BillNumberId = @BillNumberId and BillType = @billtype
                                group by BillNumberId,BillType 
                            )T2 ON T1.billnumberid = t2.BillNumberId and t1.BillType=t2.BillType
                            where T1.BillNumberId = @BillNumberId and T1.BillType = @billtype
                            and (T1.NPreferenceMoney = t2.NPreferenceMoney and T1.PreferenceMoney <> t2.PreferenceMoney)
                            or  (T1.NTotalInMoney = t2.NCashTotal and T1.TotalInMoney <> t2.CashTotal)";

            if (db.Query<BillApportionDetailOutPut>(sql, par, db.Transaction).Any())
            {
                // Sets the chosen row's PreferenceMoney and CashTotal to the index figure minus
                // the sum over every other row, so the column sums equal the index. Example:
                // TotalInMoney 100, with the other rows' CashTotal summing to 60.30, gives 39.70.
                // If the bill has no other rows, t1 is empty and the inner join updates nothing.
                sql = $@"  UPDATE t3 SET PreferenceMoney = t2.PreferenceMoney - t1.PreferenceMoney,CashTotal = t2.TotalInMoney - t1.CashTotal
                          FROM ( 
                                    SELECT BillType,BillNumberId,SUM(PreferenceMoney) AS PreferenceMoney,SUM(CashTotal) AS CashTotal 
                                    FROM {GetDetailTableName(input.BillType.ToBillType())}  
                                    WHERE BillType = @billtype AND BillNumberId = @BillNumberId AND ID <>  @id  
                                    GROUP BY BillNumberId, BillType 
                            ) t1 
                            INNER JOIN {BillTypeOfTable.GetIndexTable(input.BillType.ToBillType())} t2 
                              ON t1.BillNumberId = t2.BillNumberId AND t1.BillType = t2.BillType
                            INNER JOIN {GetDetailTableName(input.BillType.ToBillType())} t3  
                            ON t3.BillType = t1.BillType AND t3.BillNumberId = t1.BillNumberId AND t3.ID = @id;  ";
               db.Execute(sql, par, db.Transaction);
            }   
        }

        /// <summary>
        /// 校验索引表和明细表优惠合计金额
        /// 合计金额 = 已入账优惠金额 + 本次入账优惠金额
        /// </summary>
        public List<BillApportionDetailOutPut> CheckIndexAndDetailTotal(long billnumberid, int billtype, IDbContext db)
        {
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@billnumberid", billnumberid);
            par.Add("@billtype", billtype);

            // Returns one row per mismatched bill. DataFiled is 'NPreferenceMoney' if either
            // preference pair differs, otherwise 'NCashTotal'. If the bill has no detail rows, the
            // joined sums are NULL, none of the comparisons is true, and nothing is returned.
            var sql = $@" select t1.billnumberid,t1.billtype,t1.billcode
                            ,case 
                                when (T1.NPreferenceMoney<>t2.NPreferenceMoney or T1.PreferenceMoney<>t2.PreferenceMoney) then 'NPreferenceMoney' 
                                when (T1.NTotalInMoney<>t2.NCashTotal or T1.TotalInMoney<>t2.CashTotal) then 'NCashTotal' 
                             else '' end as DataFiled
                            from {BillTypeOfTable.GetIndexTable(billtype.ToBillType())} T1 
                            LEFT JOIN ( 
                                select billnumberid,billtype,
                                sum(NPreferenceMoney)NPreferenceMoney
                                ,sum(PreferenceMoney)PreferenceMoney
                                ,sum(NCashTotal)NCashTotal
                                ,sum(CashTotal)CashTotal
                                from {GetDetailTableName(billtype.ToBillType())}  where BillNumberId = @billnumberid and BillType = @billtype
                                group by BillNumberId,BillType 
                            )T2 ON T1.billnumberid = t2.BillNumberId and t1.BillType=t2.BillType
                            where T1.BillNumberId = @billnumberid and T1.BillType = @billtype
                            and (T1.NPreferenceMoney<>t2.NPreferenceMoney
                            or T1.PreferenceMoney<>t2.PreferenceMoney
                            or T1.NTotalInMoney<>t2.NCashTotal
                            or T1.TotalInMoney<>t2.CashTotal)";

            // An empty list means the sums agree. Save treats any returned row as a failure and
            // rolls back.
            var result = db.Query<BillApportionDetailOutPut>(sql, par, db.Transaction).ToList();

            return result;
        }

        /// <summary>
        /// 明细表名
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private string GetDetailTableName(BillType billType)
        {
            var table = BillTypeOfTable.GetDetailTable(billType);

            //工厂出入账的是独立的表
            if (billType == BillType.LOSE_VCHTYPE || billType == BillType.GET_VCHTYPE)
            {
                table = BillTypeOfTable.GetDetailTable2(billType);
            }
            return table;
        }

        /// <summary>
        /// 批量分摊费入账（包含全部未入账和入账异常的单据）
        /// </summary>
        public List<BillApportion> ExecApportionDetailAll(DataTable dt)
        {
            // Collects bills whose recalculation threw. The method still returns normally for
            // them.
            var failList = new List<BillApportion>();
            // Holds the keys of bills already handled, so duplicate rows for the same bill run
            // only once. A bill that failed stays in the set and is not retried within the same
            // call.
            var processed = new HashSet<string>();
            using var db = IocInstance.Resolve<IDbContextFactory>().Create();
            var feePayTypeIds = GetFeePayType(db);

            foreach (DataRow row in dt.Rows)
            {
                // The table needs billnumberid and billtype columns. These conversions sit outside
                // the try, so a DBNull or non-numeric value throws out of the method. Bills
                // committed before that point stay committed.
                var billNumberId = Convert.ToInt64(row["billnumberid"]);
                var billType = Convert.ToInt32(row["billtype"]);

                //不支持的单据
                if (billType == (int)BillType.SALE_VCHTYPE && !feePayTypeIds.Contains(billNumberId))
                {
                    continue;
                }

                // Example: bill 123 with type 5 gives the key 123|5.
                string key = $"{billNumberId}|{billType}"; //组合主键
                if (processed.Contains(key)) continue; //已处理就跳过
                processed.Add(key);

                try
                {
                    // Each bill runs in its own transaction on the shared context.
                    db.BeginTransaction();

                    // Recomputes the whole bill's settle state through CalcuSettleStateService
                    // with the All option, inside this transaction. This replaces the separate
                    // update steps that Save uses.
                    new BillPublicService.Common.CalcuSettleStateService().CalcuSettleState((BillType)billType, billNumberId, BillPublicService.Common.CalcuSettleStateEnum.All, db);

                    //记录日志
                    BillOperationLogHandler.RecordBillOperationLog(billNumberId, billType, BillTypeOfTable.GetIndexTable(billType.ToBillType()), false, BillOperationType.BillApportionDetailInOne, db);

                    // The commit covers both the recalculation and the log entry. The entry is
                    // logged as BillApportionDetailInOne rather than the BillApportionDetailIn
                    // that Save uses.
                    db.Commit();
                }
                catch (Exception)
                {
                    // Rolls back only this bill and records it. Processing continues with the next
                    // row.
                    db.Rollback();                  
                    failList.Add(new BillApportion
                    {
                        BillnumberId = billNumberId,
                        BillType = billType
                    });
                }
            }
            return failList;
        }
    }
}
