/*
 * Builds the voucher lines for a purchase-in summary drawn from one or more purchase bills of type
 * 34. TemplateRowSort registers six handlers on the inherited TemplateOrder event. When run, each
 * handler builds a SQL aggregate over the bills listed in voucherInfo.BillNumberIdStr and passes
 * the rows to AddDetailLine, with a LineConfig carrying the target account and direction. A
 * grouping column is selected only when both the handler's config and the account's own settings
 * enable that dimension, so one account can yield several lines.
 */
using System;
using System.Globalization;
using System.Linq;
using Ac.Model.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Buy
{
    /// <summary>
    /// 进仓汇总单
    /// </summary>
    public class BuyInStockBill : BaseBill
    {
        #region 实现
        /// <summary>
        /// Handlers fire in the order they are added here, so the lines come out as stock, cost,
        /// input tax, counterparty accounts, discount, then the remaining header balance;
        /// reordering these subscriptions reorders the voucher.
        /// </summary>
        protected override void TemplateRowSort()
        {
            //货品存货入账明细
            TemplateOrder += ItemPtypeStockAtuoProcess;
            //货品成本入账明细
            TemplateOrder += ItemPtypeCostAutoProcess;
            //进项税
            TemplateOrder += ItemManuaSelectionProcess1;
            //往来单位账簿
            TemplateOrder += ItemDetailAccountProcess;
            //折扣科目
            TemplateOrder += ItemManuaSelectionProcess2;
            //现金或银行存款
            TemplateOrder += ItemIndexBtypeProcess;
        }

        /// <summary>
        /// 不含税的进货价
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            // One config is reused for every stock account, with Direction false throughout and
            // Aid overwritten before each account's query runs.
            LineConfig config = new LineConfig(true);
            config.Direction = false;
            // One query runs per stock account returned for Bill_BuyBill; each item carries its
            // own dimension switches and a comma-separated Pids list naming the products that
            // account covers.
            foreach (var item in AtypeUtilis.PtypeStockAtuo(voucherInfo, "Bill_BuyBill"))
            {
                string sqlText = string.Empty, sqlTable = string.Empty, sqlWhere = string.Empty, groupBy = string.Empty;
                // join records whether any selected column lives on the header table
                // Bill_BuyIndex; the product and quantity columns come from the detail table and
                // do not need it.
                bool join = false;
                config.Aid = item.Aid;

                // Each enabled dimension is appended to both the SELECT list and the GROUP BY list
                // with a trailing comma; only the GROUP BY comma is trimmed later.
                if (config.CheckStype && item.CheckStype)
                {
                    sqlText += " main.sid ,";
                    groupBy += " main.sid ,";
                    join = true;
                }
                if (config.CheckEmployee && item.CheckEmployee)
                {
                    sqlText += " main.eid ,";
                    groupBy += " main.eid ,";
                    join = true;
                }
                if (config.CheckDepartment && item.CheckDepartment)
                {
                    sqlText += " main.did ,";
                    groupBy += " main.did ,";
                    join = true;
                }
                if (config.CheckBtype && item.CheckBtype)
                {
                    sqlText += " main.bid ,";
                    groupBy += " main.bid ,";
                    join = true;
                }
                if (config.CheckPtype && item.CheckPtype)
                {
                    sqlText += " detail.pid ,";
                    groupBy += " detail.pid ,";
                }
                if (config.ValidQty && item.ValidQty)
                {
                    sqlText += " SUM( detail.qty ) AS qty ,";
                }
                if (config.ValidCurrency && item.ValidCurrency)
                {
                    // The currency case adds the foreign-currency sum NDiscountTotal next to
                    // currency and rate, so lines split per currency and rate pair.
                    sqlText += " main.cid , main.rate , SUM( detail.NDiscountTotal ) AS ntotal ,";
                    groupBy += " main.cid , main.rate ,";
                    // A ValidCid of 9999 adds no currency filter; any other value restricts rows
                    // to that currency id.
                    if (item.ValidCid != 9999) sqlWhere += $" AND  main.cid = {item.ValidCid}";
                    join = true;
                }
                // The local total is always the last select item and has no trailing comma, which
                // is why sqlText itself needs no trimming.
                sqlText += " SUM(detail.DiscountTotal) AS total ";

                // When the header is joined, the bill-type match sits in the JOIN condition;
                // otherwise the detail table is filtered on BillNumberId and BillType 34 directly.
                if (join)
                {
                    sqlTable = " dbo.Bill_BuyIndex main JOIN dbo.Bill_BuyBill detail ON main.BillNumberId = detail.BillNumberId  AND main.BillType =  34 AND main.BillType = detail.BillType ";
                    sqlWhere += $" AND main.BillNumberId IN ({NumericIdList(voucherInfo.BillNumberIdStr)})";
                }
                else
                {
                    sqlTable = " dbo.Bill_BuyBill detail ";
                    sqlWhere += $" AND detail.BillNumberId IN ({NumericIdList(voucherInfo.BillNumberIdStr)}) AND detail.BillType = 34 ";
                }

                // This filter makes each query sum only the products mapped to the current
                // account.
                sqlWhere += $" AND detail.PID IN ({item.Pids}) ";
                // With stores and products enabled, groupBy is " main.sid , detail.pid ," and
                // Substring drops the final comma, giving GROUP BY main.sid , detail.pid. With no
                // dimension enabled, groupBy is empty, no GROUP BY is emitted, and one summed row
                // comes back.
                var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2}  {3}", sqlText, sqlTable, sqlWhere, groupBy.Length > 1 ? " GROUP BY " + groupBy.Substring(0, groupBy.Length - 1) : string.Empty)).ToList();
                AddDetailLine(config, list);
            }
        }

        /// <summary>
        /// 不含仅限的进货成本
        /// </summary>
        protected override void ItemPtypeCostAutoProcess()
        {
            LineConfig config = new LineConfig(true);
            // Cost lines are neither split by product nor given a quantity, so this handler omits
            // the pid and qty branches; the rest of the query matches the stock handler.
            config.CheckPtype = false;
            config.ValidQty = false;
            config.Direction = false;
            var atypes = AtypeUtilis.PtypeCostAuto(voucherInfo, "Bill_BuyBill");
            // With no cost accounts, no lines are added.
            if (atypes.Count == 0) return;
            foreach (var item in atypes)
            {
                string sqlText = string.Empty, sqlTable = string.Empty, sqlWhere = string.Empty, groupBy = string.Empty;
                bool join = false;
                config.Aid = item.Aid;

                if (config.CheckStype && item.CheckStype)
                {
                    sqlText += " main.sid ,";
                    groupBy += " main.sid ,";
                    join = true;
                }
                if (config.CheckEmployee && item.CheckEmployee)
                {
                    sqlText += " main.eid ,";
                    groupBy += " main.eid ,";
                    join = true;
                }
                if (config.CheckDepartment && item.CheckDepartment)
                {
                    sqlText += " main.did ,";
                    groupBy += " main.did ,";
                    join = true;
                }
                if (config.CheckBtype && item.CheckBtype)
                {
                    sqlText += " main.bid ,";
                    groupBy += " main.bid ,";
                    join = true;
                }
                if (config.ValidCurrency && item.ValidCurrency)
                {
                    sqlText += " main.cid , main.rate , SUM( detail.NDiscountTotal ) AS ntotal ,";
                    groupBy += " main.cid , main.rate ,";
                    if (item.ValidCid != 9999) sqlWhere += $" AND  main.cid = {item.ValidCid}";
                    join = true;
                }
                sqlText += " SUM(detail.DiscountTotal) AS total ";

                if (join)
                {
                    sqlTable = " dbo.Bill_BuyIndex main JOIN dbo.Bill_BuyBill detail ON main.BillNumberId = detail.BillNumberId  AND main.BillType =  34 AND main.BillType = detail.BillType ";
                    sqlWhere += $" AND main.BillNumberId IN ({NumericIdList(voucherInfo.BillNumberIdStr)})";
                }
                else
                {
                    sqlTable = " dbo.Bill_BuyBill detail ";
                    sqlWhere += $" AND detail.BillNumberId IN ({NumericIdList(voucherInfo.BillNumberIdStr)}) AND detail.BillType = 34 ";
                }

                // The product filter still applies even though products are not grouped, so each
                // sum covers only this account's products.
                sqlWhere += $" AND detail.PID IN ({item.Pids}) ";
                var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2}  {3}", sqlText, sqlTable, sqlWhere, groupBy.Length > 1 ? " GROUP BY " + groupBy.Substring(0, groupBy.Length - 1) : string.Empty)).ToList();
                AddDetailLine(config, list);
            }
        }

        /// <summary>
        /// 进项税处理
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            // Input tax comes from the bill header: template entry 22210101 supplies the account
            // and dimension switches, and the header TaxMoney and NTaxMoney columns are summed.
            LineConfig config = new LineConfig(true);
            config.CheckPtype = false;
            config.ValidQty = false;
            config.Direction = false;
            LineDefaultAtype lineAtypeItem = new LineDefaultAtype() { UserCode = "22210101", SqlText = "main.TaxMoney", NSqlText = "main.NTaxMoney" };
            ItemManuaSelectionProcess(config, lineAtypeItem);
        }

        /// <summary>
        /// 往来单位
        /// </summary>
        protected override void ItemDetailAccountProcess()
        {
            // Counterparty lines use Direction true, the opposite of the stock, cost and tax
            // lines.
            LineConfig config = new LineConfig(true);
            config.Direction = true;
            config.CheckPtype = false;
            config.ValidQty = false;
            // Accounts come from DetailAccountForMulAccount, and amounts are read from
            // Bill_MulAccount rows joined to Bas_ItemObject.
            foreach (var item in AtypeUtilis.DetailAccountForMulAccount(voucherInfo))
            {
                string sqlText = string.Empty, sqlTable = string.Empty, sqlWhere = string.Empty, groupBy = string.Empty;
                bool join = false;
                config.Aid = item.Aid;

                if (config.CheckStype && item.CheckStype)
                {
                    sqlText += " main.sid ,";
                    groupBy += " main.sid ,";
                    join = true;
                }
                if (config.CheckEmployee && item.CheckEmployee)
                {
                    sqlText += " main.eid ,";
                    groupBy += " main.eid ,";
                    join = true;
                }
                if (config.CheckDepartment && item.CheckDepartment)
                {
                    sqlText += " main.did ,";
                    groupBy += " main.did ,";
                    join = true;
                }
                if (config.CheckBtype && item.CheckBtype)
                {
                    sqlText += " main.bid ,";
                    groupBy += " main.bid ,";
                    join = true;
                }
                if (config.ValidCurrency && item.ValidCurrency)
                {
                    // Here the foreign and local sums are NTotalInMoney and TotalInMoney rather
                    // than the discounted product totals.
                    sqlText += " main.cid , main.rate , SUM(detail.NTotalInMoney) AS ntotal ,";
                    groupBy += " main.cid , main.rate ,";
                    if (item.ValidCid != 9999) sqlWhere += $" AND  main.cid = {item.ValidCid}";//汇总单与会计科目的交集
                    join = true;
                }
                sqlText += " SUM(detail.TotalInMoney) AS total ";

                if (join)
                {
                    sqlTable = @" dbo.Bill_BuyIndex main
                                JOIN dbo.Bill_MulAccount detail ON main.BillNumberId = detail.BillNumberId  AND main.BillType = 34  AND main.BillType = detail.BillType
                                JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";
                    sqlWhere += $" AND main.BillNumberId IN ({NumericIdList(voucherInfo.BillNumberIdStr)}) ";
                }
                else
                {
                    sqlTable = " dbo.Bill_MulAccount detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";
                    sqlWhere += $" AND detail.BillNumberId IN ({NumericIdList(voucherInfo.BillNumberIdStr)}) AND detail.BillType = 34 ";
                }
                // Only multi-account rows whose item object maps to the current account are
                // summed, which gives each loop pass its own amount.
                sqlWhere += $" AND item.objectid = {item.Aid}";
                var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2} {3}", sqlText, sqlTable, sqlWhere, groupBy.Length > 1 ? " GROUP BY " + groupBy.Substring(0, groupBy.Length - 1) : string.Empty)).ToList();
                AddDetailLine(config, list);
            }
        }

        /// <summary>
        /// 往来科目-> 付款折扣
        /// </summary>
        protected override void ItemManuaSelectionProcess2()
        {
            LineConfig config = new LineConfig(true);
            config.CheckPtype = false;
            config.ValidQty = false;
            config.Direction = true;
            // Template entry 6603 supplies the account; the amount is the header PreferenceMoney,
            // with NPreferenceMoney as its foreign counterpart.
            LineDefaultAtype lineAtypeItem = new LineDefaultAtype() { UserCode = "6603", SqlText = "main.PreferenceMoney", NSqlText = "main.NPreferenceMoney" };
            ItemManuaSelectionProcess(config, lineAtypeItem);
        }

        /// <summary>
        /// 付款折扣
        /// </summary>
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig config = new LineConfig(true);
            config.CheckPtype = false;
            config.ValidQty = false;
            config.Direction = true;
            // The amount is what the header leaves after the discount and TotalInMoney: TotalMoney
            // 1000, PreferenceMoney 50 and TotalInMoney 600 give a line of 350. Template entry
            // 220201 supplies the account.
            LineDefaultAtype lineAtypeItem = new LineDefaultAtype() { UserCode = "220201", SqlText = "main.TotalMoney- main.PreferenceMoney-main.TotalInMoney", NSqlText = "main.NTotalMoney- main.NPreferenceMoney-main.NTotalInMoney " };
            ItemManuaSelectionProcess(config, lineAtypeItem);
        }

        /// <summary>
        /// #.#手工选择科目规则处理
        /// <para>进项税</para>
        /// <para>折扣科目</para>
        /// <para>现金或银行存款</para>
        /// </summary>
        private void ItemManuaSelectionProcess(LineConfig config, LineDefaultAtype atype)
        {
            // The template entry for atype.UserCode is mapped into a second LineConfig. Its Aid
            // becomes the line's account, and its switches combine with the caller's config so
            // that a dimension appears only when both enable it.
            var autoConfig = ObjectMapper.Mapping<LineConfig>(templateItemsDic[atype.UserCode]);
            string sqlText = string.Empty, sqlTable = string.Empty, sqlWhere = string.Empty, groupBy = string.Empty;

            config.Aid = autoConfig.Aid;
            if (config.CheckStype && autoConfig.CheckStype)
            {
                sqlText += " main.sid ,";
                groupBy += " main.sid ,";
            }
            if (config.CheckEmployee && autoConfig.CheckEmployee)
            {
                sqlText += " main.eid ,";
                groupBy += " main.eid ,";
            }
            if (config.CheckDepartment && autoConfig.CheckDepartment)
            {
                sqlText += " main.did ,";
                groupBy += " main.did ,";
            }
            if (config.CheckBtype && autoConfig.CheckBtype)
            {
                sqlText += " main.bid ,";
                groupBy += " main.bid ,";
            }
            if (config.ValidCurrency && autoConfig.ValidCurrency)
            {
                // NSqlText and SqlText are column expressions placed inside SUM, so an expression
                // such as a difference of header columns is summed per group.
                sqlText += " main.cid , main.rate , SUM( " + atype.NSqlText + ") AS ntotal ,";
                groupBy += " main.cid , main.rate ,";
                if (autoConfig.ValidCid != 9999) sqlWhere += $" AND  main.cid = {autoConfig.ValidCid}";
            }
            sqlText += " SUM( " + atype.SqlText + " ) AS total ";
            // Only the header table is queried, so every dimension and amount in this handler
            // comes from Bill_BuyIndex.
            sqlWhere += " AND  main.BillNumberId IN ( " + NumericIdList(voucherInfo.BillNumberIdStr) + ")";

            // GROUP BY is trimmed as in the other handlers, and the caller's config decides the
            // Direction of the added lines.
            var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM dbo.Bill_BuyIndex main WHERE 1=1 {2} {3}", sqlText, sqlTable, sqlWhere, groupBy.Length > 1 ? " GROUP BY " + groupBy.Substring(0, groupBy.Length - 1) : string.Empty)).ToList();
            AddDetailLine(config, list);
        }

        /// <summary>
        /// 单据编号列表转为数字列表
        /// </summary>
        private static string NumericIdList(string ids)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(ids)) return ids;
            // Each comma-separated entry is trimmed, parsed as a long with the invariant culture
            // and written back, so only integer literals reach the IN lists: " 12, 7,,30" becomes
            // "12,7,30". A non-integer entry makes long.Parse throw FormatException, and one
            // beyond long range throws OverflowException.
            return string.Join(",", ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }
        #endregion
    }
}
