/*
 * Turns voucher-template rows into SQL aggregates over bill tables and passes the result rows to
 * BaseBill.AddDetailLine. Every builder follows the same pattern: a dimension column (sid, eid,
 * did, bid, pid) is selected and grouped only when both the caller's LineConfig and the template
 * or account entry enable it. Currency adds cid, rate and an ntotal sum, and total is always
 * appended last. Columns from the main table force a join to the main table; otherwise only the
 * detail table is read. The caller's LineConfig is shared state: each method overwrites its Aid
 * before calling AddDetailLine, so the lines are tagged with the current entry's account. Query
 * failures are logged with the SQL and then swallowed.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.Enum.Voucher;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate
{
    /// <summary>
    /// Has no fields of its own. Everything a method needs comes from the BaseBill and the configs
    /// passed in.
    /// </summary>
    public static class QueryUtilis
    {
        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemPtypeStockAtuoProcess(BaseBill bill, LineConfig config, List<AtypePtypeAtuo> atypeList, LineDbConfig dbConfig)
        {
            // One query runs per goods-account entry. Each entry's Pids limit the rows it sees, so
            // goods mapped to different accounts produce separate voucher lines.
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                // config is a single object reused on every pass and handed to AddDetailLine. Aid
                // must be set before the query so that the rows are posted to this entry's
                // account. After the loop, config is left holding the last entry's Aid.
                config.Aid = a.Aid;

                // A dimension is used only when both the caller and the entry switch it on. It
                // goes into SELECT and GROUP BY together, so each distinct value becomes its own
                // result row.
                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }
                // pid and qty live on the detail table, so they don't set hasGroup. For example,
                // with only the goods check on, the query reads the detail table alone and groups
                // by detail.pid.
                if (config.CheckPtype && a.CheckPtype)
                {
                    selectSql += " detail.pid ,";
                    groupSql += " detail.pid ,";
                }
                if (config.ValidQty && a.ValidQty)
                {
                    selectSql += " SUM( detail.qty ) AS qty ,";
                }

                if (config.ValidCurrency && a.ValidCurrency)
                {
                    // With currency on, foreign amounts come from NSqlText, and cid and rate join
                    // the grouping. A bill set holding two currencies, or two rates, therefore
                    // yields separate rows.
                    selectSql += $" main.cid , main.rate , SUM( {dbConfig.NSqlText} ) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    // A ValidCid of 9999 adds no currency filter. Any other value restricts the
                    // rows to that cid.
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    hasGroup = true;

                }
                // total is added last and carries no trailing comma. This keeps the select list
                // valid whichever flags added columns before it.
                selectSql += $" SUM({dbConfig.SqlText} ) AS total ";

                // Any main-table column needs the main alias. The join matches main and detail on
                // BillNumberId and BillType, with the voucher's bill type fixed in the join.
                if (hasGroup)
                {
                    fromSql = $" dbo.{dbConfig.mainTableName} main JOIN dbo.{dbConfig.detailTableName} detail ON main.BillNumberId = detail.BillNumberId " +
                        $" AND main.BillType =  {bill.voucherInfo.BillType} AND main.BillType = detail.BillType ";

                    whereSql += $" AND main.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr})";
                }
                else
                {
                    // When only detail columns are needed, the detail table is filtered on its own
                    // by the voucher's bill ids and bill type.
                    fromSql = $" dbo.{dbConfig.detailTableName} detail ";
                    whereSql += $" AND detail.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) AND detail.BillType = {bill.voucherInfo.BillType}";
                }

                // Pids goes straight into the IN list, so it has to be a non-empty,
                // comma-separated list of ids.
                whereSql += " AND detail.PID IN (" + a.Pids + ") ";

                // WHERE 1=1 lets every condition start with AND. Substring drops the trailing
                // comma from the grouping: " main.sid , detail.pid ," becomes " main.sid ,
                // detail.pid ". An empty groupSql adds no GROUP BY.
                var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql}  {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    // SqlSugar maps result columns onto LineData by name. This is why the aliases
                    // qty, ntotal and total are written explicitly.
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    // The error is logged with the full SQL and not rethrown. This entry adds no
                    // line, and the remaining entries still run.
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemPtypeCostAutoProcess(BaseBill bill, LineConfig config, List<AtypePtypeAtuo> atypeList, LineDbConfig dbConfig)
        {
            // Works like the stock builder but never groups by pid or sums qty. Cost lines per
            // account are split only by main-table dimensions and currency.
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }

                if (config.ValidCurrency && a.ValidCurrency)
                {
                    selectSql += $" main.cid , main.rate , SUM( {dbConfig.NSqlText}  ) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    hasGroup = true;
                }
                selectSql += $" SUM({dbConfig.SqlText} ) AS total ";

                // The join is chosen only when a main-table column was selected. Otherwise the
                // detail table is read alone.
                if (hasGroup)
                {
                    fromSql = $" dbo.{dbConfig.mainTableName} main JOIN dbo.{dbConfig.detailTableName} detail ON main.BillNumberId = detail.BillNumberId " +
                        $" AND main.BillType =  {bill.voucherInfo.BillType} AND main.BillType = detail.BillType ";

                    whereSql += $" AND main.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr})";
                }
                else
                {
                    fromSql = $" dbo.{dbConfig.detailTableName} detail ";
                    whereSql += $" AND detail.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) AND detail.BillType = {bill.voucherInfo.BillType}";
                }

                // Each entry's Pids restricts the detail rows, exactly as in the stock builder.
                whereSql += " AND detail.PID IN (" + a.Pids + ") ";

                var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql}  {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemPtypeRevenueAtuoProcess(BaseBill bill, LineConfig config, List<AtypePtypeAtuo> atypeList, LineDbConfig dbConfig)
        {
            // Revenue lines use the stock builder unchanged, so any change to that method also
            // changes revenue lines.
            ItemPtypeStockAtuoProcess(bill, config, atypeList, dbConfig);
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemDetailAccountProcessForMulAccount(BaseBill bill, LineConfig config, List<LineConfig> atypeList, string mainTableName)
        {
            // Each entry is a LineConfig giving one account and its own dimension flags. The
            // caller's flags are ANDed with these.
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                // Only the account id is taken from the entry. Every other setting still comes
                // from the caller's config.
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }

                if (config.ValidCurrency && a.ValidCurrency)
                {
                    // Foreign amounts always come from Bill_MulAccount.NTotalInMoney, whatever the
                    // caller's table. The caller only chooses the main table.
                    selectSql += " main.cid , main.rate , SUM(detail.NTotalInMoney) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    hasGroup = true;
                }
                // The local amount is the summed TotalInMoney of the multi-account rows.
                selectSql += " SUM(detail.TotalInMoney) AS total ";

                if (hasGroup)
                {
                    // The caller's main table is joined to Bill_MulAccount. Bas_ItemObject is
                    // joined as well so that a detail AID can be matched to the entry's account
                    // through objectid.
                    fromSql = $@" dbo.{mainTableName} main
                                JOIN dbo.Bill_MulAccount detail ON main.BillNumberId = detail.BillNumberId 
                                AND main.BillType = {bill.voucherInfo.BillType}
                                AND main.BillType = detail.BillType
                                JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    whereSql += $" AND main.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) ";
                }
                else
                {
                    // The detail-only path still joins Bas_ItemObject, because the account filter
                    // below reads item.objectid.
                    fromSql = $" dbo.Bill_MulAccount detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";
                    whereSql += $" AND detail.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) AND detail.BillType = {bill.voucherInfo.BillType} ";
                }

                // Keeps only the detail rows whose item maps to this entry's account. Each entry
                // therefore sums a disjoint set of rows when the mappings don't overlap.
                whereSql += $" AND item.objectid = {a.Aid}";

                var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} " + (groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty);

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemDetailAccountProcessForPay(BaseBill bill, LineConfig config, List<LineConfig> atypeList)
        {
            // The detail table depends on the bill type. 4 reads Bill_GatheringBill, 66 reads
            // Bill_PayBill, and 189 and 190 read Bill_PreBill. Because 66 is tested before the
            // else-if, that branch applies to 189 and 190. Any other type leaves the name empty.
            string tableName = string.Empty;
            if (bill.voucherInfo.BillType == 4)
            {
                tableName = "Bill_GatheringBill";

            }
            if (bill.voucherInfo.BillType == 66)
            {
                tableName = "Bill_PayBill";
            }
            else if (new int[] { 189, 66, 190 }.Contains(bill.voucherInfo.BillType))
            {
                tableName = "Bill_PreBill";
            }
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                // As in the other loops, the shared config takes this entry's Aid before its lines
                // are added.
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }

                if (config.ValidCurrency && a.ValidCurrency)
                {
                    // Foreign amounts are read from detail.NTotal, and local amounts from
                    // detail.Total.
                    selectSql += " main.cid , main.rate , SUM(detail.NTotal) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    hasGroup = true;
                }
                selectSql += " SUM(detail.Total) AS total ";

                if (hasGroup)
                {
                    // Bill_ARAPIndex is always the main table here, whichever detail table was
                    // chosen above.
                    fromSql = $@" dbo.Bill_ARAPIndex  main
                                JOIN dbo.{tableName} detail ON main.BillNumberId = detail.BillNumberId 
                                AND main.BillType = {bill.voucherInfo.BillType}
                                AND main.BillType = detail.BillType
                                JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    whereSql += $" AND main.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) ";
                }
                else
                {
                    fromSql = $" dbo.{tableName} detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";
                    whereSql += $" AND detail.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) AND detail.BillType = {bill.voucherInfo.BillType} ";
                }

                // Detail rows are matched to this entry's account through Bas_ItemObject.objectid.
                whereSql += $" AND item.objectid = {a.Aid}";

                var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 处理一个表的 捕获的数据
        /// </summary>
        public static void ProcessForOneTable(BaseBill bill, LineConfig config, LineDefaultAtype atype, string tableName)
        {
            // Reads the template line stored under atype.UserCode and maps it to a LineConfig. Its
            // dimension flags, ValidCid and Aid drive the query, so the template must contain that
            // code.
            var tempAtype = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[atype.UserCode]);
            var selectSql = string.Empty;
            // All columns come from the single main alias. For this reason the dimension checks
            // below never need a join or hasGroup.
            var fromSql = $" dbo.{tableName.Trim()} main ";
            var whereSql = string.Empty;
            var groupSql = string.Empty;
            // By default the line posts to the template line's account. Only the branch below can
            // change it.
            config.Aid = tempAtype.Aid;
            // Bill type 36 with either financial-confirmation summary type can redirect the line
            // to the prefabricated 1122 account, but only when the business config "expensetoar"
            // is "1". A missing key counts as "0".
            if (bill.voucherInfo.BillType == 36)
            {
                if (bill.voucherInfo.summaryType == VoucherSummaryType.FinancialConfirmPayment || bill.voucherInfo.summaryType == VoucherSummaryType.FinancialCollectionConfirmation)
                {
                    var expensetoarConfig = 0;
                    if (bill.dicBusinessConfig.GetValueOrDefault("expensetoar", "0") == "1")
                    {
                        //自动生成凭证配置为“记费用科目AR”
                        if (bill.voucherInfo.summaryType == VoucherSummaryType.FinancialCollectionConfirmation)
                        {
                            //报销确认应收
                            expensetoarConfig = DbManger.Ado.GetInt($@" select top 1 1 from Bill_FundIndex B INNER JOIN Bas_BType A ON B.BID = A.BID where A.typeId like'00001%' AND B.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr})");
                        }
                        else
                        {
                            //报销确认应收待核销总账对账
                            expensetoarConfig = DbManger.Ado.GetInt($@" select top 1 1 from Bill_FundIndex B INNER JOIN Bas_BType A ON B.BID = A.BID where A.typeId like'00001%' AND A.BID  = {bill.voucherInfo.GroupKey}");
                        }
                    }
                    // The switch happens only when the existence query returned 1 and the
                    // prefabricated accounts contain 1122. Otherwise the template Aid stays.
                    if (expensetoarConfig == 1 && bill.dicPrefabricatedAccount.ContainsKey("1122"))
                    {
                        config.Aid = bill.dicPrefabricatedAccount["1122"].Id;
                    }
                }
            }

            // SqlText and NSqlText are expressions over main, so they can combine columns. For
            // example, summing main.TotalMoney-main.PreferenceMoney-main.TotalInMoney over a bill
            // of 1000, 50 and 200 gives 750.
            if (config.CheckStype && tempAtype.CheckStype)
            {
                selectSql += " main.sid ,";
                groupSql += " main.sid ,";
            }
            if (config.CheckEmployee && tempAtype.CheckEmployee)
            {
                selectSql += " main.eid ,";
                groupSql += " main.eid ,";
            }
            if (config.CheckDepartment && tempAtype.CheckDepartment)
            {
                selectSql += " main.did ,";
                groupSql += " main.did ,";
            }
            if (config.CheckBtype && tempAtype.CheckBtype)
            {
                selectSql += " main.bid ,";
                groupSql += " main.bid ,";
            }
            if (config.ValidCurrency && tempAtype.ValidCurrency)
            {
                selectSql += " main.cid , main.rate , SUM( " + atype.NSqlText + ") AS ntotal ,";
                groupSql += " main.cid , main.rate ,";
                // 9999 leaves every currency in. Any other value keeps only bills in that cid.
                if (tempAtype.ValidCid != 9999)
                {
                    whereSql += " AND  main.cid = " + tempAtype.ValidCid;
                }
            }
            selectSql += " SUM( " + atype.SqlText + " ) AS total ";

            // Filters the main table on the voucher's bill ids and bill type. The id string is
            // inserted as-is.
            whereSql += " AND  main.BillNumberId IN ( " + bill.voucherInfo.BillNumberIdStr + ") AND main.BillType = " + bill.voucherInfo.BillType;

            var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

            try
            {
                var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                // The result rows go to AddDetailLine with the caller's config, which now holds
                // the chosen Aid.
                bill.AddDetailLine(config, data);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
            }
        }

        /// <summary>
        /// 处理二个表的 捕获的数据
        /// </summary>
        public static void ProcessForTowTable(BaseBill bill, LineConfig config, LineDbConfig dbConfig, string sqlFilter = null)
        {
            // Like the one-table version, the template line is found by UserCode. Here the
            // UserCode is carried in the LineDbConfig alongside both table names.
            var tempAtype = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[dbConfig.UserCode]);
            var selectSql = string.Empty;
            var fromSql = string.Empty;
            var whereSql = string.Empty;
            var groupSql = string.Empty;
            var hasGroup = false;

            config.Aid = tempAtype.Aid;

            if (config.CheckStype && tempAtype.CheckStype)
            {
                selectSql += " main.sid ,";
                groupSql += " main.sid ,";
                hasGroup = true;
            }
            if (config.CheckEmployee && tempAtype.CheckEmployee)
            {
                selectSql += " main.eid ,";
                groupSql += " main.eid ,";
                hasGroup = true;
            }
            if (config.CheckDepartment && tempAtype.CheckDepartment)
            {
                selectSql += " main.did ,";
                groupSql += " main.did ,";
                hasGroup = true;
            }
            if (config.CheckBtype && tempAtype.CheckBtype)
            {
                selectSql += " main.bid ,";
                groupSql += " main.bid ,";
                hasGroup = true;
            }
            // pid and qty come from the detail alias, so they leave hasGroup unchanged. The
            // detail-only FROM still supplies them.
            if (config.CheckPtype && tempAtype.CheckPtype)
            {
                selectSql += " detail.pid ,";
                groupSql += " detail.pid ,";
            }
            if (config.ValidQty && tempAtype.ValidQty)
            {
                selectSql += " SUM( detail.qty ) AS qty ,";
            }
            if (config.ValidCurrency && tempAtype.ValidCurrency)
            {
                selectSql += $" main.cid , main.rate , SUM( {dbConfig.NSqlText} ) AS ntotal ,";
                groupSql += " main.cid , main.rate ,";
                if (tempAtype.ValidCid != 9999)
                {
                    whereSql += " AND  main.cid = " + tempAtype.ValidCid;
                }
                // Currency reads main.cid and main.rate, so it forces the main-detail join.
                hasGroup = true;
            }
            selectSql += $" SUM({dbConfig.SqlText} ) AS total ";

            // The join ties main and detail on BillNumberId and on the voucher's BillType.
            if (hasGroup)
            {
                fromSql = $" dbo.{dbConfig.mainTableName} main JOIN dbo.{dbConfig.detailTableName} detail ON main.BillNumberId = detail.BillNumberId " +
                    $" AND main.BillType =  {bill.voucherInfo.BillType} AND main.BillType = detail.BillType ";

                whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ")";
            }
            else
            {
                fromSql = $" dbo.{dbConfig.detailTableName} detail ";
                whereSql += $" AND detail.BillNumberId IN ({bill.voucherInfo.BillNumberIdStr}) AND detail.BillType = {bill.voucherInfo.BillType}";
            }

            // sqlFilter is appended after the existing conditions without any connector. It must
            // therefore start with its own AND clause.
            if (!sqlFilter.IsNullOrEmpty())
            {
                whereSql += $" {sqlFilter}";
            }

            // Missing grouping drops the GROUP BY entirely. Aggregates then sum over all matching
            // rows into one line.
            var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql}  {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

            try
            {
                var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                bill.AddDetailLine(config, data);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemStockAtuoProcess(BaseBill bill, LineConfig config, List<AtypeStockAtuo> atypeList, LineDbConfig dbConfig)
        {
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                // Only the main table is read, so every dimension and amount expression must refer
                // to main.
                var fromSql = $" dbo.{dbConfig.mainTableName.Trim()} main ";
                var whereSql = string.Empty;
                var groupSql = string.Empty;
                // The shared config takes each entry's Aid before its line is added.
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                }
                if (config.ValidCurrency && a.ValidCurrency)
                {
                    selectSql += " main.cid , main.rate , SUM( " + dbConfig.NSqlText + ") AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                }
                selectSql += " SUM( " + dbConfig.SqlText + " ) AS total ";

                // Each entry filters on its own BillNumberIds rather than the voucher's full list.
                // An account therefore sums only the bills assigned to it.
                whereSql += " AND  main.BillNumberId IN ( " + a.BillNumberIds + ") AND main.BillType = " + bill.voucherInfo.BillType;

                var finalSql = $" SELECT {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }
        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemDetailFeeProcessForCost(BaseBill bill, LineConfig config, List<LineConfig> atypeList)
        {
            string tableName = string.Empty;
            string mainTalbleName = string.Empty;
            // Detail rows normally match Bas_ItemObject through their Aid column. Bill type 205
            // uses FeeAID instead.
            string itemName = "Aid";
            //收付款单 报账单需要取管理费用科目
            if (new int[] { 36, 93 }.Contains(bill.voucherInfo.BillType))
            {
                // Bill types 36 and 93 read Bill_FundIndex and Bill_MoneyBill. 205, 706, 807 and
                // 77 each pick their own pair, and any other type leaves both names empty.
                mainTalbleName = "Bill_FundIndex";
                tableName = "Bill_MoneyBill";
            }
            else if (bill.voucherInfo.BillType == 205)
            {
                mainTalbleName = "Bill_SharedFeeIndex";
                tableName = "Bill_SharedFeeBill";
                itemName = "FeeAID";
            }
            else if (bill.voucherInfo.BillType == 706)
            {
                mainTalbleName = "Bill_SelfMadeShareFeeIndex";
                tableName = "Bill_SelfMadeFeeBill";
            }
            else if (bill.voucherInfo.BillType == 807)
            {
                mainTalbleName = "Bill_SubcontractShareFeeIndex";
                tableName = "Bill_SubcontractFeeBill";
            }
            //转账单需要取管理费用科目
            else if (bill.voucherInfo.BillType == 77)
            {
                mainTalbleName = "Bill_FundIndex";
                tableName = "Bill_MoveMoneyBill";
            }
            // One query runs per account entry. Every entry reuses the table pair chosen above.
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }

                if (config.ValidCurrency && a.ValidCurrency)
                {
                    selectSql += " main.cid , main.rate , SUM(detail.NTotal) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    hasGroup = true;
                }
                selectSql += " SUM(detail.Total) AS total ";

                if (hasGroup)
                {
                    // Joins main to the chosen detail table on bill id and type. The item join
                    // uses the column picked in itemName, so 205 matches on FeeAID.
                    fromSql = $@"{mainTalbleName}   main
                                JOIN dbo.{tableName} detail ON main.BillNumberId = detail.BillNumberId 
                                AND main.BillType = {bill.voucherInfo.BillType}
                                AND main.BillType = detail.BillType
                                JOIN dbo.Bas_ItemObject item ON detail.{itemName} = item.aid ";

                    whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ") ";
                }
                else
                {
                    // Without main-table dimensions, only the detail table plus the item mapping
                    // are read.
                    fromSql = $" dbo.{tableName} detail JOIN dbo.Bas_ItemObject item ON detail.{itemName} = item.aid ";
                    whereSql += " AND detail.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + $") AND detail.BillType = {bill.voucherInfo.BillType} ";
                }

                // Keeps only the rows whose item maps to this entry's account.
                whereSql += $" AND item.objectid = {a.Aid}";

                var finalSql = $" SELECT  {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemDetailFeeProcessForMoneyFeeBill(BaseBill bill, LineConfig config, List<LineConfig> atypeList)
        {
            // The detail table is fixed to Bill_MoneyBill. When main-table columns are needed,
            // Bill_FeeIndex is the main table.
            string tableName = "Bill_MoneyBill";
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    // Employee and department are taken from each detail row, not from the header,
                    // and they don't force the join. The detail-only path can therefore still
                    // split lines per employee or department.
                    selectSql += " detail.eid ,";
                    groupSql += " detail.eid ,";
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " detail.did ,";
                    groupSql += " detail.did ,";
                }

                if (config.ValidCurrency && a.ValidCurrency)
                {
                    selectSql += " main.cid , main.rate , SUM(detail.NTotal) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    // Currency uses main.cid and main.rate, so it switches to the joined form.
                    hasGroup = true;
                }
                selectSql += " SUM(detail.Total) AS total ";

                if (hasGroup)
                {
                    fromSql = $@" Bill_FeeIndex   main
                                JOIN dbo.Bill_MoneyBill detail ON main.BillNumberId = detail.BillNumberId 
                                AND main.BillType = {bill.voucherInfo.BillType}
                                AND main.BillType = detail.BillType
                                JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ") ";
                }
                else
                {
                    // Rows are read from Bill_MoneyBill alone and filtered by the voucher's ids
                    // and bill type.
                    fromSql = $" dbo.{tableName} detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";
                    whereSql += " AND detail.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + $") AND detail.BillType = {bill.voucherInfo.BillType} ";
                }

                whereSql += $" AND item.objectid = {a.Aid}";

                var finalSql = $" SELECT  {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemDetailProcessItemVoucher(BaseBill bill, LineConfig config, List<AtypeItemAtuo> atypeList, bool Direction = false)
        {
            // The merge setting is read once and decides, for every entry, between one summed line
            // per account and one line per source row.
            bool ProjectVoucherCreateIsMerge = bill.sysConfig.ProjectVoucherCreateIsMerge;
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                config.Aid = a.Aid;
                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    // The partner id comes from the detail row, and it doesn't force the join.
                    selectSql += " detail.bid ,";
                    groupSql += " detail.bid ,";
                }
                if (config.ValidCurrency && a.ValidCurrency)
                {
                    // Direction selects the column prefix: true reads D_Total and ND_Total, false
                    // reads J_Total and NJ_Total. In merge mode these are summed; otherwise each
                    // row's own value is taken.
                    string totalName = ProjectVoucherCreateIsMerge ? $" SUM(detail.N{ (Direction ? "D" : "J")}_Total)" : $" detail.N{ (Direction ? "D" : "J")}_Total";
                    selectSql += string.Format(" detail.cid , detail.rate ,  {0} AS ntotal ,", totalName);
                    groupSql += string.Format(" detail.cid , detail.rate ,");
                    if (a.ValidCid != 9999)
                    {
                        whereSql = string.Format("{0} AND  detail.cid = {1}", whereSql, a.ValidCid);
                    }
                }
                // When merging, the amount is summed per grouping.
                if (ProjectVoucherCreateIsMerge) // 是否按科目合并为一行
                {
                    selectSql += string.Format(" SUM(detail.{0}_Total) AS total ", (Direction ? "D" : "J"));
                }

                else
                {
                    // Without merging, each source row becomes its own line, and its Remarks, or
                    // an empty string, is returned as Comment.
                    selectSql += string.Format(" ISNULL( Remarks ,'') as Comment , detail.{0}_Total AS total  ", (Direction ? "D" : "J")); // 根据UseCustomComment标识替换
                }
                if (hasGroup)
                {
                    fromSql = $@" Bill_CredenceIndex   main
                                JOIN dbo.Bill_AccountCredence detail ON main.BillNumberId = detail.BillNumberId 
                                AND main.BillType = {bill.voucherInfo.BillType}
                                AND main.BillType = detail.BillType ";

                    whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ") ";
                }
                else
                {
                    fromSql = $" dbo.Bill_AccountCredence detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";
                    whereSql += " AND detail.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + $") AND detail.BillType = {bill.voucherInfo.BillType} ";
                }

                // Keeps the rows whose Aid is in the entry's ItemIds and whose amount on the
                // chosen side is above zero. A row with 0 in D_Total is skipped when Direction is
                // true.
                whereSql += $" AND detail.Aid IN ({ a.ItemIds}) AND detail.{(Direction ? "D" : "J")}_Total > 0 ";


                // In per-row mode the grouping is thrown away, because nothing is aggregated and
                // every row must come back separately.
                if (!ProjectVoucherCreateIsMerge)
                {
                    groupSql = string.Empty;
                }
                var finalSql = string.Format(" SELECT  {0} FROM {1} WHERE 1=1 {2} {3}", selectSql, fromSql, whereSql, (groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty));
                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    if (!ProjectVoucherCreateIsMerge)
                    {
                        // Marks each row so that its Comment from Remarks is used on the voucher
                        // line.
                        data.ForEach(x => { x.UseCustomComment = true; });
                    }
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据业务类型属性生成
        /// </summary>
        public static void ItemBusinessTypeAtuoProcess(BaseBill bill, LineConfig config, List<AtypeBusinessTypeAtuo> atypeList, LineDbConfig dbConfig)
        {
            // Each business-type entry carries its own BillNumberIds. Both the join and the
            // detail-only path filter on those ids instead of the voucher's list.
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }
                // pid and qty come from detail, so they don't force the join.
                if (config.CheckPtype && a.CheckPtype)
                {
                    selectSql += " detail.pid ,";
                    groupSql += " detail.pid ,";
                }
                if (config.ValidQty && a.ValidQty)
                {
                    selectSql += " SUM( detail.qty ) AS qty ,";
                }
                if (config.ValidCurrency && a.ValidCurrency)
                {
                    selectSql += string.Format(" main.cid , main.rate , SUM( {0} ) AS ntotal ,", dbConfig.NSqlText);
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    // Currency reads main.cid and main.rate, so the join is required.
                    hasGroup = true;
                }
                selectSql += string.Format(" SUM({0} ) AS total ", dbConfig.SqlText);

                if (hasGroup)
                {
                    fromSql = string.Format(" dbo.{0} main JOIN dbo.{1} detail ON main.BillNumberId = detail.BillNumberId ", dbConfig.mainTableName, dbConfig.detailTableName) +
                        string.Format(" AND main.BillType =  {0} AND main.BillType = detail.BillType ", bill.voucherInfo.BillType);

                    // Only this entry's bills are read.
                    whereSql += " AND main.BillNumberId IN (" + a.BillNumberIds + ")";
                }
                else
                {
                    fromSql = string.Format(" dbo.{0} detail ", dbConfig.detailTableName);
                    whereSql += " AND detail.BillNumberId IN (" + a.BillNumberIds + string.Format(") AND detail.BillType = {0}", bill.voucherInfo.BillType);
                }

                var finalSql = string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2}  {3}", selectSql, fromSql, whereSql, (groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty));

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 根据物料科目类型属性生成
        /// </summary>
        public static void ItemDetailSubcontractFeeProcessForCost(BaseBill bill, LineConfig config, List<LineConfig> atypeList)
        {
            string tableName = string.Empty;
            string mainTalbleName = string.Empty;
            string itemName = "Aid";
            // Only bill type 806 sets table names here. For that type the fee rows are
            // Bill_Subcontract_ProcessingFeeBill under Bill_SubcontractShareFeeIndex.
            if (bill.voucherInfo.BillType == 806)
            {
                mainTalbleName = "Bill_SubcontractShareFeeIndex";
                tableName = "Bill_Subcontract_ProcessingFeeBill";
            }
            foreach (var a in atypeList)
            {
                var selectSql = string.Empty;
                var fromSql = string.Empty;
                var whereSql = string.Empty;
                var groupSql = string.Empty;

                var hasGroup = false;
                config.Aid = a.Aid;

                if (config.CheckStype && a.CheckStype)
                {
                    selectSql += " main.sid ,";
                    groupSql += " main.sid ,";
                    hasGroup = true;
                }
                if (config.CheckEmployee && a.CheckEmployee)
                {
                    selectSql += " main.eid ,";
                    groupSql += " main.eid ,";
                    hasGroup = true;
                }
                if (config.CheckDepartment && a.CheckDepartment)
                {
                    selectSql += " main.did ,";
                    groupSql += " main.did ,";
                    hasGroup = true;
                }
                if (config.CheckBtype && a.CheckBtype)
                {
                    selectSql += " main.bid ,";
                    groupSql += " main.bid ,";
                    hasGroup = true;
                }
                if (config.ValidCurrency && a.ValidCurrency)
                {
                    selectSql += " main.cid , main.rate , SUM(detail.NTotal) AS ntotal ,";
                    groupSql += " main.cid , main.rate ,";
                    if (a.ValidCid != 9999)
                    {
                        whereSql += " AND  main.cid = " + a.ValidCid;
                    }
                    hasGroup = true;
                }
                selectSql += " SUM(detail.Total) AS total ";

                if (hasGroup)
                {
                    // Fee rows are matched against Sys_ExpensesType for the same bill type, so
                    // expense mappings of other bill types are ignored.
                    fromSql = $@" {mainTalbleName}   main
                                JOIN dbo.{tableName} detail ON main.BillNumberId = detail.BillNumberId 
                                AND main.BillType = {bill.voucherInfo.BillType}
                                AND main.BillType = detail.BillType
                                JOIN dbo.Sys_ExpensesType item ON detail.{itemName} = item.aid AND item.BillType = {bill.voucherInfo.BillType}";

                    whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ") ";
                }
                else
                {
                    fromSql = $" dbo.{tableName} detail JOIN dbo.Sys_ExpensesType item ON detail.{itemName} = item.aid AND item.BillType = {bill.voucherInfo.BillType}";
                    whereSql += " AND detail.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + $") AND detail.BillType = {bill.voucherInfo.BillType} ";
                }
                // Keeps the fee rows whose expense type maps to this entry's account through acid.
                whereSql += $" AND item.acid = {a.Aid}";
                if (bill.voucherInfo.BillType == 806)
                {
                    // For 806 the expense type must also match the row's FeeType, so the same aid
                    // under a different fee type is not counted.
                    whereSql += $" AND item.Type = detail.FeeType ";
                }

                var finalSql = $" SELECT  {selectSql} FROM {fromSql} WHERE 1=1 {whereSql} {(groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty)}";

                try
                {
                    var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                    bill.AddDetailLine(config, data);
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
                }
            }
        }

        /// <summary>
        /// 处理二个表的 捕获的数据
        /// </summary>
        public static void ProcessPayableValue(BaseBill bill, LineConfig config, LineDbConfig dbConfig, int type)
        {
            // The template line is looked up by UserCode, as in the two-table builder.
            var tempAtype = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[dbConfig.UserCode]);
            var selectSql = string.Empty;
            var fromSql = string.Empty;
            var whereSql = string.Empty;
            var groupSql = string.Empty;

            // config takes the template line's account.
            config.Aid = tempAtype.Aid;
            if (config.CheckStype && tempAtype.CheckStype)
            {
                selectSql += " main.sid ,";
                groupSql += " main.sid ,";
            }
            if (config.CheckEmployee && tempAtype.CheckEmployee)
            {
                selectSql += " main.eid ,";
                groupSql += " main.eid ,";
            }
            if (config.CheckDepartment && tempAtype.CheckDepartment)
            {
                selectSql += " main.did ,";
                groupSql += " main.did ,";
            }
            if (config.CheckBtype && tempAtype.CheckBtype)
            {
                selectSql += " main.bid ,";
                groupSql += " main.bid ,";
            }
            if (config.ValidCurrency && tempAtype.ValidCurrency)
            {
                selectSql += $" main.cid , main.rate , SUM( {dbConfig.NSqlText} ) AS ntotal ,";
                groupSql += " main.cid , main.rate ,";
                if (tempAtype.ValidCid != 9999)
                {
                    whereSql += " AND  main.cid = " + tempAtype.ValidCid;
                }
            }
            selectSql += $" SUM({dbConfig.SqlText} ) AS total ";


            // Detail rows are tied to the main bill through MoneyBillNumberID, not BillNumberId. A
            // type of 0 excludes detail bill types 804, 805, 806, 130 and 131, and any other value
            // keeps only those.
            fromSql = $@" dbo.{dbConfig.mainTableName} main JOIN dbo.{dbConfig.detailTableName} detail ON main.BillNumberId = detail.MoneyBillNumberID " +
                $@" AND main.BillType =  {bill.voucherInfo.BillType} AND detail.BillType {(type == 0 ? " not " : string.Empty)} in (804,805,806,130,131) ";

            // The query always joins, so every dimension column can safely use the main alias.
            whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ")";

            var finalSql = string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2}  {3}", selectSql, fromSql, whereSql, (groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty));

            try
            {
                var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                bill.AddDetailLine(config, data);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
            }
        }

        /// <summary>
        ///处理核销的数据
        /// </summary>
        public static void ProcessTransactionVerification(BaseBill bill, int chargeoffType, bool isBid, LineConfig config, LineDbConfig dbConfig, string sqlFilter = null)
        {
            // The template key combines UserCode, chargeoffType and Direction as 0 or 1. For
            // example, UserCode 1122 with type 2 and Direction true reads "1122_2_1", so each
            // combination needs its own template entry.
            var tempAtype = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[$"{dbConfig.UserCode}_{ chargeoffType}_{Convert.ToInt32(config.Direction) }"]);
            var selectSql = string.Empty;
            var fromSql = string.Empty;
            var whereSql = string.Empty;
            var groupSql = string.Empty;

            var hasGroup = false;
            // config takes the Aid of the template entry that matched the combined key.
            config.Aid = tempAtype.Aid;

            if (config.CheckStype && tempAtype.CheckStype)
            {
                selectSql += " main.sid ,";
                groupSql += " main.sid ,";
                hasGroup = true;
            }
            if (config.CheckEmployee && tempAtype.CheckEmployee)
            {
                selectSql += " main.eid ,";
                groupSql += " main.eid ,";
                hasGroup = true;
            }
            if (config.CheckDepartment && tempAtype.CheckDepartment)
            {
                selectSql += " main.did ,";
                groupSql += " main.did ,";
                hasGroup = true;
            }
            if (config.CheckBtype && tempAtype.CheckBtype)
            {
                //根据往来单位类型 取值
                selectSql += isBid ? " main.bid ," : " main.ChargeOffBID as bid ,";
                // Grouping uses the raw ChargeOffBID column, while the select aliases it as bid.
                // Either choice therefore arrives in LineData as bid.
                groupSql += isBid ? " main.bid ," : " main.ChargeOffBID ,";
                hasGroup = true;
            }
            if (config.ValidCurrency && tempAtype.ValidCurrency)
            {
                selectSql += string.Format(" main.cid , main.rate , SUM( {0} ) AS ntotal ,", dbConfig.NSqlText);
                groupSql += " main.cid , main.rate ,";
                if (tempAtype.ValidCid != 9999)
                {
                    whereSql += " AND  main.cid = " + tempAtype.ValidCid;
                }
                // Currency forces the main-detail join.
                hasGroup = true;
            }
            selectSql += string.Format(" SUM({0} ) AS total ", dbConfig.SqlText);

            if (hasGroup)
            {
                fromSql = string.Format(" dbo.{0} main JOIN dbo.{1} detail ON main.BillNumberId = detail.BillNumberId ", dbConfig.mainTableName, dbConfig.detailTableName) +
                    string.Format(" AND main.BillType =  {0} AND main.BillType = detail.BillType ", bill.voucherInfo.BillType);

                whereSql += " AND main.BillNumberId IN (" + bill.voucherInfo.BillNumberIdStr + ")";
            }
            else
            {
                fromSql = string.Format(" dbo.{0} detail ", dbConfig.detailTableName);
                whereSql += string.Format(" AND detail.BillNumberId IN ({0}) AND detail.BillType = {1}", bill.voucherInfo.BillNumberIdStr, bill.voucherInfo.BillType);
            }
            // Like the two-table builder, the filter is appended raw and must begin with AND.
            if (!sqlFilter.IsNullOrEmpty())
            {
                whereSql += string.Format(" {0}", sqlFilter);
            }

            var finalSql = string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2}  {3}", selectSql, fromSql, whereSql, (groupSql.Length > 1 ? " GROUP BY " + groupSql.Substring(0, groupSql.Length - 1) : string.Empty));


            try
            {
                var data = DbManger.SqlQueryable<LineData>(finalSql).ToList();
                // The result rows are posted with the Aid from the combined-key template entry.
                bill.AddDetailLine(config, data);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, string.Format("业务单据生成凭证-自动取值{0}", finalSql));
            }
        }

        /// <summary>
        /// 获取是否支持合并配置
        /// </summary>
        public static bool VoucherCreateMergeConfig1(BaseBill bill)
        {
            // Merging is forced only for bill types 4, 66, 189, 190, 36, 158 and 93, and only when
            // the system setting is on.
            if (new int[] { 4, 66, 189, 190, 36, 158, 93 }.Contains(bill.voucherInfo.BillType))
            {
                //若是为流程1模板 从系统设置获取上次选择保存的值
                if (bill.sysConfig.VoucherCreateMergeConfig1)
                {
                    return true; //强制合并
                }
            }
            // Every other bill type, or the setting switched off, gives false.
            return false;
        }
    }
}
