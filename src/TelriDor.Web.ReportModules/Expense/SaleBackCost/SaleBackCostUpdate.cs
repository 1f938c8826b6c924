/*
 * Sets a chosen cost price (InputCostPrice, IsCostSet, CostSetType) in bulk on the detail rows of
 * sale-back, retail-back and other-income bills. Each public method validates the DTO, reads the
 * earliest modifiable date from GetAllowModifyDate, opens a context and transaction, and builds
 * T-SQL per bill. When that date exists, each bill's update is wrapped in an IF EXISTS guard so
 * only bills dated on or after it change. The price comes from product price columns, stock cost
 * averages, the original in/out bill, a value supplied per bill, or is cleared. On an exception
 * the transaction is rolled back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Expense.SaleBackCost
{
    /// <summary>
    /// Update and UpdateFormGoodStocksCostPrice store their open context in the dbContext field
    /// before calling the private price-table helpers, because the helpers read that field to query
    /// inside the same transaction; call the helpers only from within those methods.
    /// </summary>
    class SaleBackCostUpdate : ITransientDependency
    {
        private readonly ILogger logger;
        private readonly IDbContextFactory factory;
        /// <summary>
        /// Reassigned on each Update or UpdateFormGoodStocksCostPrice call; after their using block
        /// ends it still points at the disposed context.
        /// </summary>
        private IDbContext dbContext;

        public SaleBackCostUpdate(IDbContextFactory factory, ILogger log)
        {
            this.factory = factory;
            // Falls back to NullLogger so BatchUpdateCloseCostSet can call logger.Error without a
            // null check.
            logger = log ?? new NullLogger();
        }

        /// <summary>
        /// Fills a table of product prices once for all bills, then runs one parameterised UPDATE
        /// per bill inside a single transaction, joining detail rows to that table by pid.
        /// </summary>
        public ResultInfo Update(BatchChangeCostPriceDto dto)
        {
            var resultInfo = new ResultInfo();
            if (dto == null || dto.Details?.Count <= 0)
                return resultInfo.ToError("数据不能为空");


            // Read through its own context before the transaction starts, so it is not part of the
            // update transaction.
            var begintime = GetAllowModifyDate(dto.SID);

            var details = dto.Details ?? new List<BatchChangeCostPriceBill>();

            using (var context = factory.Create())
            {
                try
                {
                    // Must be set before the helper calls below, which query through
                    // dbContext.Transaction.
                    dbContext = context;
                    dbContext.BeginTransaction();
                    DataTable costPriceProducts = null;
                    // RecPrice reads RecAmgSTypeBuyPrice and ReferCostprice reads ReferCostPrice,
                    // both from base-unit rows of Bas_PType_Price.
                    if (dto.CostSetSource == BatchChangeCostPriceType.RecPrice)
                    {
                        costPriceProducts = getRecPriceTable(details);//按销售单位成本价
                    }
                    else if (dto.CostSetSource == BatchChangeCostPriceType.ReferCostprice)
                    {
                        costPriceProducts = getReferCostPriceTable(details);//按参考成本价
                    }

                    foreach (var item in details)
                    {
                        // Parameters are rebuilt per bill because the bill ids differ, while the
                        // same price table is passed to every statement as the table-valued
                        // parameter @details of type TB_BackBill_Ptype.
                        var parm = new SqlDbParameters();
                        parm.Add("@billnumberid", item.BillNumberID);
                        parm.Add("@billtype", item.BillType);
                        parm.Add("@billid", item.BillID);
                        parm.Add("@iscostset", dto.IsCostSet);
                        parm.Add("@costsettype", dto.CostSetType);
                        parm.Add("@details", costPriceProducts, "TB_BackBill_Ptype");

                        // An empty string comes back only for a null item, and that item is
                        // skipped.
                        var sqls = UpdateBillCostPrice_SQL(item, begintime);
                        if (string.IsNullOrWhiteSpace(sqls))
                            continue;

                        // Every bill runs in the same transaction, so a failure on any bill rolls
                        // back the bills already updated.
                        dbContext.Execute(sqls, parm, dbContext.Transaction);
                    }

                    dbContext.Commit();
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
            }
            return resultInfo.ToSuccess("批量更新指定成本完成");

        }

        /// <summary>
        /// Returns pid and costprice for base-unit price rows with a nonzero ReferCostPrice,
        /// limited by EXISTS to products that appear in the detail rows of any selected bill. With
        /// two bills the EXISTS body is two correlated SELECTs joined by UNION ALL, so one product
        /// in both bills still yields one price row.
        /// </summary>
        private DataTable getReferCostPriceTable(IList<BatchChangeCostPriceBill> dto)
        {
            var sql = new StringBuilder();
            sql.AppendLine(@" SELECT    p.pid
                                        ,p.ReferCostPrice as costprice
                              FROM Bas_PType_Price p
                              WHERE p.IsBaseUnitID=1  AND p.ReferCostPrice != 0  AND EXISTS( ");
            var innerSQL = new StringBuilder();
            foreach (var item in dto)
            {
                // Each bill's subquery reads the detail table for its own bill type, so one
                // request can mix bill types.
                var tablename = BillTypeOfTable.GetDetailTable(item.BillType.ToBillType());
                if (innerSQL.Length > 0) innerSQL.AppendLine(" UNION ALL ");
                innerSQL.AppendLine($" SELECT PID FROM {tablename} d WHERE d.PID=p.PID and d.BillNumberID = {item.BillNumberID} and d.BillType = {item.BillType} and d.ID={item.BillID}");
            }
            sql.AppendLine(innerSQL.ToString());
            sql.AppendLine(" ) ");

            // Runs on the shared dbContext and its open transaction.
            return dbContext.QueryDataTable(sql.ToString(), null, dbContext.Transaction, null, CommandType.Text, true);
        }
        /// <summary>
        /// Same shape as getReferCostPriceTable, but takes the price from RecAmgSTypeBuyPrice and
        /// drops products where that column is 0.
        /// </summary>
        private DataTable getRecPriceTable(IList<BatchChangeCostPriceBill> dto)
        {
            var sql = new StringBuilder();
            sql.AppendLine(@" SELECT    p.pid
                                        ,p.RecAmgSTypeBuyPrice as costprice
                              FROM Bas_PType_Price p
                              WHERE p.IsBaseUnitID=1 AND p.RecAmgSTypeBuyPrice != 0  AND EXISTS( ");
            var innerSQL = new StringBuilder();
            foreach (var item in dto)
            {
                var tablename = BillTypeOfTable.GetDetailTable(item.BillType.ToBillType());
                if (innerSQL.Length > 0) innerSQL.AppendLine(" UNION ALL ");
                innerSQL.AppendLine($" SELECT PID FROM {tablename} d WHERE d.PID=p.PID and d.BillNumberID = {item.BillNumberID} and d.BillType = {item.BillType} and d.ID={item.BillID}");
            }
            sql.AppendLine(innerSQL.ToString());
            sql.AppendLine(" ) ");

            return dbContext.QueryDataTable(sql.ToString(), null, dbContext.Transaction, null, CommandType.Text, true);
        }

        private string UpdateBillCostPrice_SQL(BatchChangeCostPriceBill dto, DateTime? begintime)
        {
            if (dto == null)
                return "";

            var table1 = "";
            string whereStr = "";
            if (dto.BillType == (int)BillType.SALEBACK_VCHTYPE)
            {
                table1 = BillTypeOfTable.GetDetailTable(BillType.SALEBACK_VCHTYPE);
            }

            if (dto.BillType == (int)BillType.RetailBackBill)
            {
                table1 = BillTypeOfTable.GetDetailTable(BillType.RetailBackBill);
                // Retail-back bills are restricted to rows with inOrOut 0; the other two bill
                // types get no extra filter.
                whereStr += " and d.inOrOut=0 ";
            }
            if (dto.BillType == (int)BillType.OTHER_INCOME_VCHTYPE)
            {
                table1 = BillTypeOfTable.GetDetailTable(BillType.OTHER_INCOME_VCHTYPE);
            }

            // The guard checks the bill's header row in the index table, since BillDate is read
            // from there.
            var indexTable = BillTypeOfTable.GetIndexTable(dto.BillType.ToBillType());

            StringBuilder sqls = new StringBuilder();

            if (begintime != null)
            {
                // The date is formatted with the invariant culture as yyyy-MM-dd HH:mm:ss so the
                // literal does not depend on the server's culture; a bill dated before begintime
                // makes the whole update a no-op.
                sqls.AppendLine($" IF EXISTS(SELECT 1 FROM {indexTable} WHERE billnumberid={dto.BillNumberID} and billtype={dto.BillType}  AND BillDate>='{begintime?.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}') BEGIN   ");
            }

            // The INNER JOIN means detail rows whose pid is absent from @details are left
            // untouched. For a joined row whose price is NULL, InputCostPrice falls back to
            // d.CostPrice and both flags keep their current values; otherwise the price is written
            // and the flags take @iscostset and @costsettype.
            var updateSql = $@"
                           UPDATE d
                           SET   d.InputCostPrice=(CASE WHEN t.CostPrice IS NULL THEN d.CostPrice ELSE t.CostPrice  END) 
                                ,d.IsCostSet=(CASE WHEN t.CostPrice IS NULL  THEN d.IsCostSet ELSE @iscostset END)
                                ,d.CostSetType=(CASE WHEN t.CostPrice IS NULL THEN d.CostSetType ELSE   @costsettype END)
                           FROM   {table1} d   
                                INNER JOIN @details t ON d.pid=t.pid             
                           WHERE d.BillNumberId = @billnumberid and d.BillType = @billtype and d.ID = @billid {whereStr} ";

            sqls.Append(updateSql);
            if (begintime != null)
            {
                // Closes the BEGIN opened by the guard; both are added only when begintime is set,
                // so they stay paired.
                sqls.AppendLine(" END ;");
            }


            return sqls.ToString();
        }

        /// <summary>
        /// 从商品库存中获取并设置成本价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ResultInfo UpdateFormGoodStocksCostPrice(BatchChangeCostPriceDto dto)
        {
            // Uses the same flow as Update, but takes prices from Main_GoodsStocks, either per
            // warehouse (KID) or averaged over all warehouses, and passes them as @details of type
            // TB_BackBill_FromGoodsStock.
            var resultInfo = new ResultInfo();
            if (dto == null || dto.Details?.Count <= 0)
                return resultInfo.ToError("数据不能为空");

            var begintime = GetAllowModifyDate(dto.SID);

            var details = dto.Details ?? new List<BatchChangeCostPriceBill>();

            using (var context = factory.Create())
            {
                try
                {
                    dbContext = context;
                    dbContext.BeginTransaction();

                    DataTable costPriceProducts = null;
                    // Tells the SQL builder whether the price table is per warehouse (join also on
                    // KID) or has a placeholder KID of 0 (join on pid only).
                    bool isGetAllStock = false;
                    if (dto.CostSetSource == BatchChangeCostPriceType.StockCostPrice)
                    {
                        // Rows are PID, KID and costprice, so a product stored in two warehouses
                        // can get two different prices.
                        costPriceProducts = getGoodsStocksCostPrice(details);//获取商品单价和商品库存的库房ID
                    }
                    else if (dto.CostSetSource == BatchChangeCostPriceType.AllStockCostPrice)
                    {
                        isGetAllStock = true;
                        // Rows carry KID 0, so joining on KID would match nothing unless a detail
                        // row has KID 0; isGetAllStock turns that join condition off.
                        costPriceProducts = getGoodsStocksCostPriceAll(details);//获取商品单价（商品库存所有库房的加权单价）
                    }
                    foreach (var item in details)
                    {
                        var parm = new SqlDbParameters();
                        parm.Add("@billnumberid", item.BillNumberID);
                        parm.Add("@billtype", item.BillType);
                        parm.Add("@billid", item.BillID);
                        parm.Add("@iscostset", dto.IsCostSet);
                        parm.Add("@costsettype", dto.CostSetType);
                        parm.Add("@details", costPriceProducts, "TB_BackBill_FromGoodsStock");

                        var sqls = UpdateBillCostPriceWithStock_SQL(item, begintime, isGetAllStock);
                        if (string.IsNullOrWhiteSpace(sqls))
                            continue;

                        dbContext.Execute(sqls, parm, dbContext.Transaction);
                    }

                    dbContext.Commit();
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
            }
            return resultInfo.ToSuccess("批量更新指定成本完成");
        }

        /// <summary>
        /// Same structure as UpdateBillCostPrice_SQL, plus an optional KID condition on the join.
        /// </summary>
        private string UpdateBillCostPriceWithStock_SQL(BatchChangeCostPriceBill dto, DateTime? begintime
                                                                , bool isGetAllStock = false)
        {
            if (dto == null)
                return "";

            var table1 = "";
            string whereStr = "";
            if (dto.BillType == (int)BillType.SALEBACK_VCHTYPE)//销售退货
            {
                table1 = BillTypeOfTable.GetDetailTable(BillType.SALEBACK_VCHTYPE);
            }

            if (dto.BillType == (int)BillType.RetailBackBill)//门店商品退货
            {

                table1 = BillTypeOfTable.GetDetailTable(BillType.RetailBackBill);
                whereStr += " and d.inOrOut=0 ";
            }
            if (dto.BillType == (int)BillType.OTHER_INCOME_VCHTYPE)//其他入库
            {
                table1 = BillTypeOfTable.GetDetailTable(BillType.OTHER_INCOME_VCHTYPE);
            }

            StringBuilder sqls = new StringBuilder();

            var indexTable = BillTypeOfTable.GetIndexTable(dto.BillType.ToBillType());
            if (begintime != null)
            {
                sqls.AppendLine($" IF EXISTS(SELECT 1 FROM {indexTable} WHERE billnumberid={dto.BillNumberID} and billtype={dto.BillType}  AND BillDate>='{begintime?.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}') BEGIN   ");
            }

            // The statement ends in the ON clause on purpose, so the KID condition below extends
            // the join before the WHERE is appended.
            sqls.AppendLine($@"
                           UPDATE d
                           SET   d.InputCostPrice=(CASE WHEN t.CostPrice IS NULL THEN d.CostPrice ELSE t.CostPrice  END) 
                                ,d.IsCostSet=(CASE WHEN t.CostPrice IS NULL  THEN d.IsCostSet ELSE @iscostset END)
                                ,d.CostSetType=(CASE WHEN t.CostPrice IS NULL THEN d.CostSetType ELSE   @costsettype END)
                           FROM   {table1} d   
                                INNER JOIN @details t ON d.pid=t.pid ");
            // Must stay between the ON clause and the WHERE line; appending it after WHERE would
            // change the SQL's meaning.
            if (!isGetAllStock)
            {
                sqls.AppendLine(" and d.KID=t.KID");
            }

            sqls.AppendLine($" WHERE d.BillNumberId = @billnumberid and d.BillType = @billtype and d.ID = @billid {whereStr} ");
            if (begintime != null)
            {
                sqls.AppendLine(" END ;");
            }

            return sqls.ToString();
        }


        /// <summary>
        /// Computes one weighted average cost per product across every warehouse row of
        /// Main_GoodsStocks: F_RoundPrice(SUM(CostTotal)/SUM(qty)). Example: rows with qty 10,
        /// total 50 and qty 30, total 210 give 260/40 = 6.5 before rounding. A zero or NULL sum of
        /// qty or of totals yields 0, which avoids dividing by zero.
        /// </summary>
        private DataTable getGoodsStocksCostPriceAll(IList<BatchChangeCostPriceBill> dto)
        {
            var sql = new StringBuilder();
            sql.AppendLine(@" select * from (SELECT	g.PID
		                                ,0 as KID
		                                ,(CASE  WHEN ISNULL(SUM(g.qty),0)=0 OR  ISNULL(SUM(g.CostTotal),0)=0 THEN 0 
                                                ELSE dbo.F_RoundPrice(sum(g.CostTotal)/SUM(g.qty)) END) as costprice
                              FROM   Main_GoodsStocks g
                              WHERE  EXISTS( ");
            var innerSQL = new StringBuilder();
            foreach (var item in dto)
            {
                var tablename = BillTypeOfTable.GetDetailTable(item.BillType.ToBillType());
                if (innerSQL.Length > 0) innerSQL.AppendLine(" UNION ALL ");
                innerSQL.AppendLine($" SELECT PID FROM {tablename} d WHERE   d.PID=g.PID and d.BillNumberID = {item.BillNumberID} and d.BillType = {item.BillType} and d.ID={item.BillID}");
            }
            sql.AppendLine(innerSQL.ToString());
            // The outer filter drops negative averages but keeps 0, and a 0 price is then written
            // as InputCostPrice because it is not NULL.
            sql.AppendLine(" )  GROUP BY g.PID) a  where a.costprice >=0 ");

            return dbContext.QueryDataTable(sql.ToString(), null, dbContext.Transaction, null, CommandType.Text, true);
        }

        /// <summary>
        /// Like getGoodsStocksCostPriceAll, but grouped by PID and KID, and the EXISTS also matches
        /// d.KID=g.KID, so only warehouses the bill rows use are averaged. Example: qty 4 and total
        /// 10 in one warehouse give 2.5 before F_RoundPrice.
        /// </summary>
        private DataTable getGoodsStocksCostPrice(IList<BatchChangeCostPriceBill> dto)
        {
            var sql = new StringBuilder();
            // Written as an escaped regular string; the SQL has the same shape as the verbatim one
            // in getGoodsStocksCostPriceAll apart from selecting g.KID.
            sql.AppendLine("select * from (SELECT\tg.PID\r\n\t\t                                ,g.KID\r\n\t\t                                ,( CASE WHEN ISNULL(SUM(g.qty),0)=0 OR  ISNULL(SUM(g.CostTotal),0)=0 THEN 0 \r\n                                                    ELSE dbo.F_RoundPrice(sum(g.CostTotal)/SUM(g.qty)) \r\n                                                END) as costprice\r\n                              FROM   Main_GoodsStocks g\r\n                              WHERE  EXISTS( ");
            var innerSQL = new StringBuilder();
            foreach (var item in dto)
            {
                var tablename = BillTypeOfTable.GetDetailTable(item.BillType.ToBillType());
                if (innerSQL.Length > 0) innerSQL.AppendLine(" UNION ALL ");
                innerSQL.AppendLine($" SELECT PID FROM {tablename} d WHERE  d.KID=g.KID and d.PID=g.PID and d.BillNumberID = {item.BillNumberID} and d.BillType = {item.BillType} and d.ID={item.BillID}");
            }
            sql.AppendLine(innerSQL.ToString());
            sql.AppendLine(" )  GROUP BY g.PID,g.KID ) a  where a.costprice >=0");

            return dbContext.QueryDataTable(sql.ToString(), null, dbContext.Transaction, null, CommandType.Text, true);
        }

        /// <summary>
        /// 根据原单出入库成本价回填指定成本
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ResultInfo UpdateFormBillCostPrice(BatchChangeCostPriceDto dto)
        {
            // Builds one batch holding an UPDATE for every bill and runs it with a single Execute.
            // Each detail row takes the cost recorded in Main_InOutStockTable for the original
            // bill row it references through OldBillID, OldBillNumberID and OldBillType.
            var resultInfo = new ResultInfo();
            if (dto == null || dto.Details?.Count <= 0)
                return resultInfo.ToError("数据不能为空");

            var details = dto.Details ?? new List<BatchChangeCostPriceBill>();

            var begintime = GetAllowModifyDate(dto.SID);
            using (var context = factory.Create())
            {
                try
                {
                    // Works on the local context directly; the dbContext field is not used here.
                    context.BeginTransaction();

                    StringBuilder sbSql = new StringBuilder();

                    foreach (var item in details)
                    {
                        var table1 = "";

                        if (item.BillType == (int)BillType.SALEBACK_VCHTYPE)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.SALEBACK_VCHTYPE);
                        }

                        if (item.BillType == (int)BillType.RetailBackBill)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.RetailBackBill);
                        }

                        if (item.BillType == (int)BillType.OTHER_INCOME_VCHTYPE)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.OTHER_INCOME_VCHTYPE);
                        }

                        var indexTable = BillTypeOfTable.GetIndexTable(item.BillType.ToBillType());
                        if (begintime != null)
                        {
                            sbSql.AppendLine($" IF EXISTS(SELECT 1 FROM {indexTable} WHERE billnumberid={item.BillNumberID} and billtype={item.BillType}  AND BillDate>='{begintime?.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}') BEGIN   ");
                        }

                        // Bill ids are written into the SQL text because all bills share one
                        // batch; only @iscostset and @costsettype are parameters. Rows with
                        // OldBillID 0 or less are skipped. A zero or NULL source cost keeps
                        // b.CostPrice and the current flags, unlike Update, which writes a 0
                        // price.
                        sbSql.Append($@"
                                        UPDATE b
                                             SET     b.InputCostPrice = (CASE WHEN ISNULL(i.CostPrice,0)=0  THEN b.CostPrice ELSE i.CostPrice  END)
                                                    ,b.IsCostSet=(CASE WHEN ISNULL(i.CostPrice,0)=0  THEN b.IsCostSet ELSE  @iscostset END)
                                                    ,b.CostSetType=(CASE WHEN ISNULL(i.CostPrice,0)=0  THEN  b.CostSetType ELSE @costsettype END)
                                        FROM {table1} b
                                                INNER JOIN Main_InOutStockTable i ON b.OldBillID = i.ID 
                                                                                    and b.OldBillNumberID = i.BillNumberId 
                                                                                    and b.OldBillType = i.BillType
                                        WHERE       b.OldBillID > 0
                                                and b.BillNumberId ={item.BillNumberID} 
                                                and b.BillType ={item.BillType} 
                                                and b.ID ={item.BillID} ");

                        if (begintime != null)
                        {
                            sbSql.AppendLine(" END ;");
                        }
                    }

                    var parm = new SqlDbParameters();
                    parm.Add("@iscostset", dto.IsCostSet);
                    // A null CostSetType is sent as an empty string here, whereas Update and
                    // UpdateFormGoodStocksCostPrice pass it as given.
                    parm.Add("@costsettype", dto.CostSetType ?? "");

                    // The whole batch runs in one call, so an error in any bill's statement rolls
                    // back all of them.
                    context.Execute(sbSql.ToString(), parm, context.Transaction);
                    context.Commit();
                }
                catch (Exception ex)
                {

                    context.Rollback();
                    throw ex;
                }
            }
            return resultInfo.ToSuccess("批量更新指定成本完成");


        }




        /// <summary>
        /// Clears the cost-set marking by setting IsCostSet to 0 and CostSetType to null on the
        /// selected bill rows, leaving InputCostPrice unchanged. Unlike the other update methods,
        /// it logs an exception and returns an error result instead of rethrowing.
        /// </summary>
        public ResultInfo BatchUpdateCloseCostSet(BatchChangeCostPriceDto dto)
        {
            var resultInfo = new ResultInfo();
            if (dto == null || dto.Details?.Count <= 0)
                return resultInfo.ToError("数据不能为空");

            var details = dto.Details ?? new List<BatchChangeCostPriceBill>();
            var begintime = GetAllowModifyDate(dto.SID);

            using (var context = factory.Create())
            {
                try
                {
                    context.BeginTransaction();

                    var sba = new StringBuilder();
                    foreach (var item in details)
                    {
                        string table1 = "";
                        if (item.BillType == (int)BillType.SALEBACK_VCHTYPE)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.SALEBACK_VCHTYPE);
                        }

                        if (item.BillType == (int)BillType.RetailBackBill)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.RetailBackBill);
                        }
                        if (item.BillType == (int)BillType.OTHER_INCOME_VCHTYPE)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.OTHER_INCOME_VCHTYPE);
                        }

                        var indexTable = BillTypeOfTable.GetIndexTable(item.BillType.ToBillType());
                        if (begintime != null)
                        {
                            sba.AppendLine($" IF EXISTS(SELECT 1 FROM {indexTable} WHERE billnumberid={item.BillNumberID} and billtype={item.BillType}  AND BillDate>='{begintime?.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}') BEGIN   ");
                        }
                        // The UPDATE has no placeholders, so Execute below receives null
                        // parameters.
                        sba.AppendLine($" UPDATE {table1}  SET IsCostSet=0,CostSetType=null where billnumberid={item.BillNumberID} and billtype={item.BillType} and id={item.BillID} ");

                        if (begintime != null)
                        {
                            sba.AppendLine(" END ;");
                        }
                    }

                    context.Execute(sba.ToString(), null, context.Transaction);
                    context.Commit();
                }

                catch (Exception ex)
                {
                    context.Rollback();
                    var logId = logger.Error(ex);
                    // The error result combines the exception message with the id returned by
                    // logger.Error, so the message can be matched to the log entry.
                    return resultInfo.ToError("取消指定成本失败!".Append("失败原因：{0}".FormatString(ex.Message + $"（异常ID:{logId}）")));
                }
            }
            return resultInfo.ToSuccess("取消指定成本成功!");
        }


        public ResultInfo UpdateCustomValueCostPrice(BatchChangeCostPriceDto dto)
        {
            var resultInfo = new ResultInfo();
            if (dto == null || dto.Details?.Count <= 0)
                return resultInfo.ToError("数据不能为空");

            var details = dto.Details ?? new List<BatchChangeCostPriceBill>();
            var begintime = GetAllowModifyDate(dto.SID);

            using (var context = factory.Create())
            {
                try
                {
                    context.BeginTransaction();


                    var sqls = new StringBuilder();

                    foreach (var item in details)
                    {
                        var table1 = "";

                        if (item.BillType == (int)BillType.SALEBACK_VCHTYPE)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.SALEBACK_VCHTYPE);
                        }

                        if (item.BillType == (int)BillType.RetailBackBill)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.RetailBackBill);
                        }
                        if (item.BillType == (int)BillType.OTHER_INCOME_VCHTYPE)
                        {
                            table1 = BillTypeOfTable.GetDetailTable(BillType.OTHER_INCOME_VCHTYPE);
                        }

                        var indexTable = BillTypeOfTable.GetIndexTable(item.BillType.ToBillType());
                        if (begintime != null)
                        {
                            sqls.AppendLine($" IF EXISTS(SELECT 1 FROM {indexTable} WHERE billnumberid={item.BillNumberID} and billtype={item.BillType}  AND BillDate>='{begintime?.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}') BEGIN   ");
                        }

                        // The price is inserted as text from item.CostPrice, while the flags come
                        // from the shared parameters.
                        sqls.Append($@"
                                        UPDATE b
                                             SET     b.InputCostPrice ={item.CostPrice}
                                                    ,b.IsCostSet= @iscostset
                                                    ,b.CostSetType=@costsettype
                                        FROM {table1} b
                                        WHERE   b.BillNumberId ={item.BillNumberID} 
                                                and b.BillType ={item.BillType} 
                                                and b.ID ={item.BillID} ");
                        if (begintime != null)
                        {
                            sqls.AppendLine(" END ;");
                        }
                    }

                    var parm = new SqlDbParameters();
                    parm.Add("@iscostset", dto.IsCostSet);
                    parm.Add("@costsettype", dto.CostSetType ?? "");

                    context.Execute(sqls.ToString(), parm, context.Transaction);
                    context.Commit();
                }

                catch (Exception ex)
                {

                    context.Rollback();
                    throw ex;
                }
            }
            return resultInfo.ToSuccess("批量更新指定成本完成");
        }

        /// <summary>
        /// Returns the later of the business frozen date and the current period's start date for
        /// the given SID, or null when neither query returns a row. For example, if the frozen date
        /// is later than the period start, the frozen date wins. Max over nullable values ignores
        /// NULLs and returns null only when every value is NULL.
        /// </summary>
        public DateTime? GetAllowModifyDate(int sid)
        {
            using (var context = factory.Create())
            {
                string SQL = @" SELECT TOP 1  FrozenDate as begintime FROM Sys_FrozenBusiness  where SID=@sid
                            UNION ALL
                            SELECT  TOP  1 StartDate as begintime FROm Sys_MonthProc where MonthNo='本期' AND SID=@sid";
                // Runs on its own context outside any update transaction, so the callers read it
                // before opening theirs.
                var dts = context.Query<DateTime?>(SQL, new { sid }, null, true);
                if (dts == null || dts.Count() <= 0)
                    return null;

                return dts.Max();
            }
        }


    }
}
