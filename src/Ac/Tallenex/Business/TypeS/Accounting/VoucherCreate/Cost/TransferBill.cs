/*
 * Builds voucher lines for a money transfer bill from three handlers in TemplateOrder. The payer
 * pass reads Bill_MoveMoneyBill rows with InOrOut = 0, keyed by the detail AID. The fee pass reads
 * InOrOut = 1 rows, keyed by the header FeeAID. The receiving pass reads InOrOut = 1 rows, keyed
 * by the detail AID, with Direction set. For each account from AtypeUtilis.DetailAccountForPay,
 * every handler assembles a SELECT from fragments, loads LineData rows through DbManger and passes
 * them to AddDetailLine. sysConfig.ProjectVoucherCreateIsMerge chooses between grouped sums and
 * one row per detail line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


using System.Linq;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;


namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Cost
{
    /// <summary>
    /// 转款单
    /// </summary>
    public class TransferBill : BaseBill
    {
        /// <summary>
        /// 布局于模板
        /// </summary>
        protected override void TemplateRowSort()
        {
            // Handlers run in subscription order, so payer lines come before fee lines, and fee
            // lines come before receiving lines.
            TemplateOrder += ItemManuaSelectionProcess10;
            TemplateOrder += ItemManuaSelectionProcess20;
            TemplateOrder += ItemManuaSelectionProcess30;
        }

        #region  条目手工选择及互转

        /// <summary>
        /// 添加手工选择及互转：THC666  10、付款方科目
        /// 
        /// 表 ： 款单明表 dbo.Bill_MoveMoneyBill  款单主表 dbo.Bill_FundIndex 
        /// 
        /// 字段 ： 收付款收付标志 dbo.Bill_FundIndex.InOrOut 收付款对方账户BAccountID
        /// </summary>
        private void ItemManuaSelectionProcess10()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);
            // The queries below select no goods, quantity or counterparty columns, so those checks
            // are turned off.
            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.CheckBtype = false;

            // Accounts come from the Aid column of Bill_MoveMoneyBill; if the list is empty, the
            // loop adds no lines.
            List<LineConfig> lstAtypeConfig = AtypeUtilis.DetailAccountForPay(voucherInfo, "Bill_MoveMoneyBill", "Aid");

            foreach (LineConfig atypeConfig in lstAtypeConfig)
            {
                //-------------------------------------
                //设置类型会导致影响整个变量的
                string strSql_Column = string.Empty;//sql查找列
                string strSql_table = string.Empty;//sql查找表
                string strSql_where = string.Empty;//sql查询表条件
                string strSql_Group = string.Empty;//sql分组字段
                bool exitJoin = false;//是否连表
                //------------------------------------


                relyConfig.Aid = atypeConfig.Aid;
                //----------------------------------外键取值
                //树级设置
                if (relyConfig.CheckStype && atypeConfig.CheckStype)
                {

                    // A dimension column is added only when both relyConfig and the account config
                    // ask for it, and it also goes into the group list. Any dimension forces the
                    // header join because sid, eid and did are read from main. relyConfig is a
                    // single object reused for every account; only its Aid changes per iteration.
                    strSql_Column += " main.sid ,";
                    strSql_Group += " main.sid ,";
                    exitJoin = true;

                }

                //员工
                if (relyConfig.CheckEmployee && atypeConfig.CheckEmployee)
                {
                    strSql_Column += " main.eid ,";
                    strSql_Group += " main.eid ,";
                    exitJoin = true;
                }

                //部门
                if (relyConfig.CheckDepartment && atypeConfig.CheckDepartment)
                {
                    strSql_Column += " main.did ,";
                    strSql_Group += " main.did ,";
                    exitJoin = true;
                }

                //币种汇率 外币
                if (relyConfig.ValidCurrency && atypeConfig.ValidCurrency)
                {
                    strSql_Column += " main.cid , main.rate ,";
                    // With merging on, the foreign amount is summed per group; with merging off,
                    // each detail row's ntotal is returned as is.
                    strSql_Column += sysConfig.ProjectVoucherCreateIsMerge ? "  SUM(detail.Ntotal) AS ntotal ," : " detail.ntotal ,";
                    strSql_Group += " main.cid , main.rate ,";
                    //指定币种
                    if (atypeConfig.ValidCid != 9999)
                    {
                        // Any ValidCid other than 9999 limits the rows to that currency id on the
                        // header.
                        strSql_where += " AND  main.cid = " + atypeConfig.ValidCid;
                    }
                    exitJoin = true;
                }

                // The local total is always the last column. Every earlier fragment ends with a
                // comma and this one does not, so the list stays valid whatever was added, for
                // example " main.eid , main.did ,  SUM(detail.total) AS total ".
                strSql_Column += sysConfig.ProjectVoucherCreateIsMerge ? "  SUM(detail.total) AS total " : " detail.total ";

                // Remarks is read as Comment only for unmerged rows, where each result row stands
                // for one detail row.
                if (!sysConfig.ProjectVoucherCreateIsMerge && sysConfig.VoucherCreateMergeConfig2)
                {
                    strSql_Column += " ,detail.Remarks as Comment ";
                }

                //--------------------------

                if (exitJoin)
                {

                    // In the join branch, the InOrOut filter and the bill type match sit in the ON
                    // clause, and the bill id filter is applied to main.
                    strSql_table = " Bill_FundIndex   main\r\n                                JOIN dbo.Bill_MoveMoneyBill detail ON detail.InOrOut = 0 AND main.BillNumberId = detail.BillNumberId  AND main.BillType = " + voucherInfo.BillType + "  AND main.BillType = detail.BillType\r\n                                JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    strSql_where += " AND main.BillNumberId IN (" + FormatBillNumberIds(voucherInfo.BillNumberIdStr) + ") ";


                }
                else
                {

                    // Without dimension or currency columns the header is not needed, so the
                    // detail table is queried alone and the InOrOut, bill id and bill type filters
                    // move into WHERE.
                    strSql_table = " dbo.Bill_MoveMoneyBill detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    strSql_where += " AND detail.InOrOut = 0 AND detail.BillNumberId IN (" + FormatBillNumberIds(voucherInfo.BillNumberIdStr) + string.Format(") AND detail.BillType = {0} ", voucherInfo.BillType);

                }

                // Both branches join Bas_ItemObject, so only detail rows whose AID maps to the
                // current account's objectid are kept.
                strSql_where += " AND item.objectid = " + atypeConfig.Aid;

                //不合并行 清除group
                if (!sysConfig.ProjectVoucherCreateIsMerge)
                {
                    // When merging is off, clearing the group list drops GROUP BY, which matches
                    // the unaggregated columns chosen above.
                    strSql_Group = string.Empty;
                }
                // WHERE 1=1 lets every where fragment start with AND. The trailing comma of the
                // group list is cut, so " main.eid , main.did ," becomes GROUP BY " main.eid ,
                // main.did ". A group list of length 1 or less adds no GROUP BY.
                string sql = string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2} {3}", strSql_Column, strSql_table, strSql_where, strSql_Group.Length > 1 ? " GROUP BY " + strSql_Group.Substring(0, strSql_Group.Length - 1) : string.Empty);



                try
                {
                    // A failure in the query or in AddDetailLine is logged with the SQL text, and
                    // the loop moves on to the next account. FormatBillNumberIds runs earlier,
                    // outside this try, so its exceptions are not caught here.
                    List<LineData> model = DbManger.SqlQueryable<LineData>(sql).ToList();

                    if (!sysConfig.ProjectVoucherCreateIsMerge)
                    {
                        model.ForEach(
                        x =>
                        {
                            // Each row is marked with UseCustomComment before AddDetailLine
                            // receives it, and only when merging is off.
                            x.UseCustomComment = true;
                        }
                        );
                    }
                    // AddDetailLine gets the shared relyConfig, whose Aid is the current account,
                    // together with this query's rows.
                    AddDetailLine(relyConfig, model);
                }
                catch (Exception e)
                {
                    LogTools.Error(e, string.Format("业务单据转款单生成凭证-取值异常{0}", sql));
                }



            }
        }


        /// <summary>
        /// 贷方科目
        /// </summary>
        private void ItemManuaSelectionProcess20()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);
            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.CheckBtype = false;


            // The fee pass takes its accounts from the FeeAID column of the header table
            // Bill_FundIndex, not from the detail Aid.
            List<LineConfig> lstAtypeConfig = AtypeUtilis.DetailAccountForPay(voucherInfo, "Bill_FundIndex", "FeeAID");

            foreach (LineConfig atypeConfig in lstAtypeConfig)
            {
                //-------------------------------------
                //设置类型会导致影响整个变量的
                string strSql_Column = string.Empty;//sql查找列
                string strSql_table = string.Empty;//sql查找表
                string strSql_where = string.Empty;//sql查询表条件
                string strSql_Group = string.Empty;//sql分组字段
                bool exitJoin = false;//是否连表
                //------------------------------------


                relyConfig.Aid = atypeConfig.Aid;
                //----------------------------------外键取值
                //树级设置
                if (relyConfig.CheckStype && atypeConfig.CheckStype)
                {

                    strSql_Column += " main.sid ,";
                    strSql_Group += " main.sid ,";
                    exitJoin = true;

                }

                //员工
                if (relyConfig.CheckEmployee && atypeConfig.CheckEmployee)
                {
                    strSql_Column += " main.eid ,";
                    strSql_Group += " main.eid ,";
                    exitJoin = true;
                }

                //部门
                if (relyConfig.CheckDepartment && atypeConfig.CheckDepartment)
                {
                    strSql_Column += " main.did ,";
                    strSql_Group += " main.did ,";
                    exitJoin = true;
                }

                //币种汇率 外币
                if (relyConfig.ValidCurrency && atypeConfig.ValidCurrency)
                {
                    strSql_Column += " main.cid , main.rate ,";
                    // Amounts here come from the fee columns NFeeTotalInMoney and FeeTotalInMoney,
                    // aliased to the same ntotal and total names the other passes use.
                    strSql_Column += sysConfig.ProjectVoucherCreateIsMerge ? "  SUM(detail.NFeeTotalInMoney) AS ntotal ," : " detail.NFeeTotalInMoney as ntotal ,";
                    strSql_Group += " main.cid , main.rate ,";
                    //指定币种
                    if (atypeConfig.ValidCid != 9999)
                    {
                        strSql_where += " AND  main.cid = " + atypeConfig.ValidCid;
                    }
                    exitJoin = true;
                }

                strSql_Column += sysConfig.ProjectVoucherCreateIsMerge ? "  SUM(detail.FeeTotalInMoney) AS total " : " detail.FeeTotalInMoney as total ";

                if (!sysConfig.ProjectVoucherCreateIsMerge && sysConfig.VoucherCreateMergeConfig2)
                {
                    strSql_Column += " ,detail.Remarks as Comment ";
                }
                //--------------------------

                if (exitJoin)
                {

                    // No item join here; the account filter below maps each bill's header FeeAID
                    // to the current fee account.
                    strSql_table = " Bill_FundIndex   main\r\n                                JOIN dbo.Bill_MoveMoneyBill detail ON  detail.InOrOut = 1 AND main.BillNumberId = detail.BillNumberId  AND main.BillType = " + voucherInfo.BillType + "  AND main.BillType = detail.BillType ";

                    strSql_where += " AND main.BillNumberId IN (" + FormatBillNumberIds(voucherInfo.BillNumberIdStr) + ") ";

                }
                else
                {

                    // This branch has no Bas_ItemObject join; account matching for both branches
                    // is done by the EXISTS filter below.
                    strSql_table = " dbo.Bill_MoveMoneyBill detail  ";

                    strSql_where += " AND  detail.InOrOut = 1  AND detail.BillNumberId IN (" + FormatBillNumberIds(voucherInfo.BillNumberIdStr) + string.Format(") AND detail.BillType = {0} ", voucherInfo.BillType);

                }

                // The subquery finds each detail row's header by bill number and type and keeps
                // the row only when that header's FeeAID maps to this account. It is correlated on
                // the detail alias, so it works with or without the main join.
                strSql_where += " AND EXISTS (SELECT 1 FROM dbo.Bill_FundIndex feeMain JOIN dbo.Bas_ItemObject item ON feeMain.FeeAID = item.aid WHERE feeMain.BillNumberId = detail.BillNumberId AND feeMain.BillType = detail.BillType AND item.objectid = @FeeAid) ";
                //不合并行 清除group
                if (!sysConfig.ProjectVoucherCreateIsMerge)
                {
                    strSql_Group = string.Empty;
                }
                string sql = string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2} {3}", strSql_Column, strSql_table, strSql_where, strSql_Group.Length > 1 ? " GROUP BY " + strSql_Group.Substring(0, strSql_Group.Length - 1) : string.Empty);



                try
                {
                    // FeeAid is bound here from atypeConfig.Aid. It is the only bound parameter in
                    // the three passes; every other value is written into the SQL text.
                    List<LineData> model = DbManger.SqlQueryable<LineData>(sql).AddParameters(new { FeeAid = atypeConfig.Aid }).ToList();

                    if (!sysConfig.ProjectVoucherCreateIsMerge)
                    {
                        model.ForEach(
                        x =>
                        {
                            x.UseCustomComment = true;
                        }
                        );
                    }
                    AddDetailLine(relyConfig, model);
                }
                catch (Exception e)
                {
                    LogTools.Error(e, string.Format("业务单据转款单生成凭证-取值异常{0}", sql));
                }



            }
        }


        /// <summary>
        /// 增加方向，对方科目以付款方向作为结果
        /// </summary>
        private void ItemManuaSelectionProcess30()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);

            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.CheckBtype = false;
            // Direction is set so the receiving-side account lines post opposite to the payer
            // lines from ItemManuaSelectionProcess10.
            relyConfig.Direction = true;

            // The account source is the same as the payer pass, so receiving lines are built for
            // the same accounts, but from InOrOut = 1 rows.
            List<LineConfig> lstAtypeConfig = AtypeUtilis.DetailAccountForPay(voucherInfo, "Bill_MoveMoneyBill", "Aid");

            foreach (LineConfig atypeConfig in lstAtypeConfig)
            {
                //-------------------------------------
                //设置类型会导致影响整个变量的
                string strSql_Column = string.Empty;//sql查找列
                string strSql_table = string.Empty;//sql查找表
                string strSql_where = string.Empty;//sql查询表条件
                string strSql_Group = string.Empty;//sql分组字段
                bool exitJoin = false;//是否连表
                //------------------------------------


                relyConfig.Aid = atypeConfig.Aid;
                //----------------------------------外键取值
                //树级设置
                if (relyConfig.CheckStype && atypeConfig.CheckStype)
                {

                    strSql_Column += " main.sid ,";
                    strSql_Group += " main.sid ,";
                    exitJoin = true;

                }

                //员工
                if (relyConfig.CheckEmployee && atypeConfig.CheckEmployee)
                {
                    strSql_Column += " main.eid ,";
                    strSql_Group += " main.eid ,";
                    exitJoin = true;
                }

                //部门
                if (relyConfig.CheckDepartment && atypeConfig.CheckDepartment)
                {
                    strSql_Column += " main.did ,";
                    strSql_Group += " main.did ,";
                    exitJoin = true;
                }

                //币种汇率 外币
                if (relyConfig.ValidCurrency && atypeConfig.ValidCurrency)
                {
                    strSql_Column += " main.cid , main.rate ,";
                    // Receiving amounts use NtotalInMoney and totalInMoney rather than the payer
                    // pass's Ntotal and total.
                    strSql_Column += sysConfig.ProjectVoucherCreateIsMerge ? "  SUM(detail.NtotalInMoney) AS ntotal ," : " detail.NtotalInMoney as ntotal ,";
                    strSql_Group += " main.cid , main.rate ,";
                    //指定币种
                    if (atypeConfig.ValidCid != 9999)
                    {
                        strSql_where += " AND  main.cid = " + atypeConfig.ValidCid;
                    }
                    exitJoin = true;
                }

                strSql_Column += sysConfig.ProjectVoucherCreateIsMerge ? "  SUM(detail.totalInMoney) AS total " : " detail.totalInMoney as total ";

                if (!sysConfig.ProjectVoucherCreateIsMerge && sysConfig.VoucherCreateMergeConfig2)
                {
                    strSql_Column += " ,detail.Remarks as Comment ";
                }
                //--------------------------

                if (exitJoin)
                {

                    // Same shape as ItemManuaSelectionProcess10, but InOrOut = 1 selects the receiving side and its
                    // in-money amount columns.
                    strSql_table = " Bill_FundIndex   main\r\n                                JOIN dbo.Bill_MoveMoneyBill detail ON  detail.InOrOut = 1 AND main.BillNumberId = detail.BillNumberId  AND main.BillType = " + voucherInfo.BillType + "  AND main.BillType = detail.BillType\r\n                                JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    strSql_where += " AND main.BillNumberId IN (" + FormatBillNumberIds(voucherInfo.BillNumberIdStr) + ") ";


                }
                else
                {

                    // As in the payer pass, the item join is kept even without the header so the
                    // account filter below can use item.objectid.
                    strSql_table = " dbo.Bill_MoveMoneyBill detail JOIN dbo.Bas_ItemObject item ON detail.AID = item.aid ";

                    strSql_where += " AND  detail.InOrOut = 1 AND detail.BillNumberId IN (" + FormatBillNumberIds(voucherInfo.BillNumberIdStr) + string.Format(") AND detail.BillType = {0} ", voucherInfo.BillType);

                }

                strSql_where += " AND item.objectid = " + atypeConfig.Aid;

                //不合并行 清除group
                if (!sysConfig.ProjectVoucherCreateIsMerge)
                {
                    strSql_Group = string.Empty;
                }
                string sql = string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2} {3}", strSql_Column, strSql_table, strSql_where, strSql_Group.Length > 1 ? " GROUP BY " + strSql_Group.Substring(0, strSql_Group.Length - 1) : string.Empty);



                try
                {
                    // Errors are logged and skipped per account, so some receiving lines can still
                    // be added when another account's query fails.
                    List<LineData> model = DbManger.SqlQueryable<LineData>(sql).ToList();
                    if (!sysConfig.ProjectVoucherCreateIsMerge)
                    {
                        model.ForEach(
                        x =>
                        {
                            x.UseCustomComment = true;
                        }
                        );
                    }
                    AddDetailLine(relyConfig, model);
                }
                catch (Exception e)
                {
                    LogTools.Error(e, string.Format("业务单据转款单生成凭证-取值异常{0}", sql));
                }



            }
        }

        #endregion

        /// <summary>
        /// 单据ID列表转为数字列表
        /// </summary>
        private static string FormatBillNumberIds(string billNumberIds)
        {
            // Splits on commas, drops empty entries, trims each entry and rewrites it through
            // long.Parse with the invariant culture, so " 12, 7," becomes "12,7". A null input
            // gives an empty string, and a non-integer entry throws FormatException.
            return string.Join(",", (billNumberIds ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => long.Parse(x.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

    }
}
