/*
 * Holds the two shared query builders that the receivable and payable bill classes call to make
 * one voucher line per template code. Each one looks up the template for a user code and copies
 * its Aid and Direction onto the caller's LineConfig. It then builds a SELECT whose grouped
 * columns are the dimensions enabled on both the config and the template, runs it through
 * DbManger, and passes the rows to AddDetailLine. TemplateRowSort is empty here, so a subclass
 * must override it to register any handlers.
 */
using Models;
using System.Collections.Generic;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 应收应付基类
    /// </summary>
    public class ArApBaseBIll : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
        }
        /// <summary>
        /// 以行合计判断
        /// </summary>
        protected void LineProcessByTotal(LineConfig config, string userCode)
        {
            // The template for userCode decides which dimensions may be grouped. A config flag
            // takes effect only when the template also enables it.
            LineConfig template = ObjectMapper.Mapping<LineConfig>(templateItemsDic[userCode]);
            string sqlTextSelect = string.Empty;
            string sqlTextFrom = string.Empty;
            string sqlTextWhere = string.Empty;
            string sqlTextGroupBy = string.Empty;
            // isDetail records that a main.* column is selected, which forces the join to the
            // index table. Without it the query reads only the detail table.
            bool isDetail = false;
            config.Aid = template.Aid;
            config.Direction = template.Direction;
            if (config.CheckStype && template.CheckStype)
            {
                sqlTextSelect += " main.sid ,";
                sqlTextGroupBy += " main.sid ,";
                isDetail = true;
            }
            if (config.CheckEmployee && template.CheckEmployee)
            {
                sqlTextSelect += " main.eid ,";
                sqlTextGroupBy += " main.eid ,";
                isDetail = true;
            }
            if (config.CheckDepartment && template.CheckDepartment)
            {
                sqlTextSelect += " main.did ,";
                sqlTextGroupBy += " main.did ,";
                isDetail = true;
            }
            // Business unit is on the detail table, so it needs no join and leaves isDetail
            // unchanged.
            if (config.CheckBtype && template.CheckBtype)
            {
                sqlTextSelect += " detail.bid ,";
                sqlTextGroupBy += " detail.bid ,";
            }
            if (config.ValidCurrency && template.ValidCurrency)
            {
                // Currency grouping also adds the Ntotal sum; without it this method selects no
                // Ntotal column.
                sqlTextSelect += " main.cid , main.rate , SUM(detail.NTotal) AS Ntotal ,";
                sqlTextGroupBy += " main.cid , main.rate ,";
                // A ValidCid of 9999 keeps every currency; any other value restricts rows to that
                // cid.
                if (template.ValidCid != 9999)
                {
                    sqlTextWhere += $" AND  main.cid = {template.ValidCid}";
                }
                isDetail = true;
            }
            sqlTextSelect += $"  SUM(detail.Total) AS total ";
            if (isDetail)
            {
                sqlTextFrom =
               $@" dbo.Bill_ARAPIndex  main
                                JOIN dbo.Bill_AddebtBill detail ON main.BillNumberId = detail.BillNumberId  AND main.BillType = {voucherInfo.BillType}  AND main.BillType = detail.BillType ";
                sqlTextWhere += $" AND main.BillNumberId IN ({voucherInfo.BillNumberIdStr}) ";

            }
            else
            {
                sqlTextFrom = " dbo.Bill_AddebtBill detail ";
                sqlTextWhere += $" AND detail.BillNumberId IN ({voucherInfo.BillNumberIdStr}) AND detail.BillType = {voucherInfo.BillType} ";
            }
            // WHERE 1=1 lets every filter start with AND. The total column comes last with no
            // trailing comma, and the trailing comma is cut from the group list. Example: with
            // stype and business unit enabled, the query is SELECT main.sid , detail.bid ,
            // SUM(detail.Total) AS total ... GROUP BY main.sid , detail.bid. With no dimensions
            // the group list is empty, so no GROUP BY is added and one summed row returns.
            List<LineData> list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2} {3}", sqlTextSelect, sqlTextFrom, sqlTextWhere, sqlTextGroupBy.Length > 1 ? " GROUP BY " + sqlTextGroupBy.Substring(0, sqlTextGroupBy.Length - 1) : string.Empty))
                .ToList();
            // AddDetailLine gets the rows together with the config, which now carries the
            // template's Aid and Direction.
            AddDetailLine(config, list);
        }

        /// <summary>
        /// 以行合计判断（有value条件）
        /// </summary>
        /// <param name="config"></param>
        /// <param name="userCode"></param>
        protected void LineProcessByTotalMoney(LineConfig config, string userCode)
        {
            // Uses the same lookup and flag rule as LineProcessByTotal. Here only business-unit
            // grouping sets isDetail, because the index table is in the query on both branches.
            LineConfig template = ObjectMapper.Mapping<LineConfig>(templateItemsDic[userCode]);
            string sqlTextSelect = string.Empty;
            string sqlTextFrom = string.Empty;
            string sqlTextWhere = string.Empty;
            string sqlTextGroupBy = string.Empty;
            bool isDetail = false;
            config.Aid = template.Aid;
            config.Direction = template.Direction;
            if (config.CheckStype && template.CheckStype)
            {
                sqlTextSelect += " main.sid ,";
                sqlTextGroupBy += " main.sid ,";
            }
            if (config.CheckEmployee && template.CheckEmployee)
            {
                sqlTextSelect += " main.eid ,";
                sqlTextGroupBy += " main.eid ,";
            }
            if (config.CheckDepartment && template.CheckDepartment)
            {
                sqlTextSelect += " main.did ,";
                sqlTextGroupBy += " main.did ,";
            }
            if (config.CheckBtype && template.CheckBtype)
            {
                sqlTextSelect += " detail.bid ,";
                sqlTextGroupBy += " detail.bid ,";
                isDetail = true;
            }
            if (config.ValidCurrency && template.ValidCurrency)
            {
                sqlTextSelect += " main.cid , main.rate ,";
                sqlTextGroupBy += " main.cid , main.rate ,";
                if (template.ValidCid != 9999)
                {
                    sqlTextWhere += $" AND  main.cid = {template.ValidCid}";
                }
            }
            // With business-unit grouping, amounts are summed from detail lines joined to their
            // index rows. Otherwise they come from the index table's TotalMoney and NTotalMoney,
            // so total and Ntotal are always selected.
            if (isDetail)
            {
                sqlTextSelect += $"  SUM(detail.Total) AS total ,SUM(detail.NTotal) AS Ntotal ";
                sqlTextFrom =
               $@" dbo.Bill_ARAPIndex  main
                                JOIN dbo.Bill_AddebtBill detail ON main.BillNumberId = detail.BillNumberId  AND main.BillType = {voucherInfo.BillType}  AND main.BillType = detail.BillType ";
                sqlTextWhere += $" AND main.BillNumberId IN ({voucherInfo.BillNumberIdStr}) ";
            }
            else
            {
                sqlTextSelect += $"  SUM(main.TotalMoney) AS total ,SUM(main.NTotalMoney) AS Ntotal ";
                sqlTextFrom = " dbo.Bill_ARAPIndex main ";
                sqlTextWhere += $" AND main.BillNumberId IN ({voucherInfo.BillNumberIdStr}) AND main.BillType = {voucherInfo.BillType} ";
            }
            // Built the same way as in LineProcessByTotal. With no dimensions it returns one row
            // of the bills' summed totals.
            List<LineData> list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE 1=1 {2} {3}", sqlTextSelect, sqlTextFrom, sqlTextWhere, sqlTextGroupBy.Length > 1 ? " GROUP BY " + sqlTextGroupBy.Substring(0, sqlTextGroupBy.Length - 1) : string.Empty))
                .ToList();
            AddDetailLine(config, list);

        }
    }
}
