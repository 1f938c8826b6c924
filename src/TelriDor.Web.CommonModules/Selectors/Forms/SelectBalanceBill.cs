/*
 * Supplies the selector's choices of source bill types, as comma-separated "code=label" strings
 * that start with "0", and loads detail rows for the chosen bills. The list depends on
 * BalanceType, BillType and configuration flags. For detail rows, the entries are grouped by bill
 * type with one procedure call per group. The results are merged, and then the signs of quantities
 * and amounts are flipped for two exchange-bill directions.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    ///     更新关联状态参数单据
    /// </summary>
    public class SelectBalanceBill : SelectBillBaseController<SelectBalanceBillParam>
    {
        public string GenSelecttionBillTypeEntries()
        {
            // BalanceType 1 uses the bill list; any other value uses the goods list.
            if (pageParams.BalanceType != 1)
            {
                return GetGoodsBalanceBillTypeEntries();
            }

            return GetBillBalanceBillTypeEntries();
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("showStype", UserConfigSetting.IfSType);
        }

        /// <summary>
        /// 获取非商品根据等关联方式查询的来源单据类型
        /// </summary>
        /// <returns></returns>
        public string GetBillBalanceBillTypeEntries()
        {
            if (pageParams.BillType == BillType.PartnerReceiveBalance)
            {
                // PartnerReceiveBalance returns a fixed list. ProdcutClassify "1" or "999" extends
                // it with codes 806, 804, 805, 130 and 131.
                if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                {
                    return "0=所有单据,34=采购入库单,6=采购退货单,161=采购换货单,36=费用单,128=应付增加单,129=应付减少单,450=往来核销单,806=委外加工费用单,804=委外完工验收单,805=委外完工退货单,130=期初应付加工费增加单,131=期初应付加工费减少单";
                }

                return "0=所有单据,34=采购入库单,6=采购退货单,161=采购换货单,36=费用单,128=应付增加单,129=应付减少单,450=往来核销单";
            }

            string result = string.Empty;

            // CID 1 adds codes 181 and 312. Then expensetoar == 1 appends 36 and
            // CombinAtionProduct appends 12 and 46. Example: CID 2, expensetoar 1 and combination
            // off give the base list plus ",36=费用单".
            if (pageParams.CID == 1)
                result = "0=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,116=应收增加单,115=应收减少单,181=会员储值充值单,312=会员批量储值充值单,450=往来核销单";
            else
                result = "0=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,116=应收增加单,115=应收减少单,450=往来核销单";

            if (UserConfigSetting.expensetoar == 1)
                result = result + ",36=费用单";

            if (UserConfigSetting.CombinAtionProduct)
                result = result + ",12=组合品销售出库单,46=组合品销售退货单";

            return result;
        }

        /// <summary>
        /// 获取商品据等关联方式查询的来源单据类型
        /// </summary>
        /// <returns></returns>
        public string GetGoodsBalanceBillTypeEntries()
        {
            if (pageParams.BillType == BillType.PartnerReceiveBalance)
            {
                // The goods list for PartnerReceiveBalance is fixed and ignores the
                // combination-product flag.
                return "0=所有单据,34=采购入库单,6=采购退货单,161=采购换货单";
            }
            string combinationProductDeclare = string.Empty;

            if (UserConfigSetting.CombinAtionProduct)
                combinationProductDeclare = ",12=组合品销售出库单,46=组合品销售退货单";

            return "0=所有单据,11=销售出库单,45=销售退货单,160=销售换货单" + combinationProductDeclare;
        }

        /// <summary>
        ///     获取针对关联状态参数获取发生单据明细
        /// </summary>
        /// <param name="queryParams"></param>
        [WebMethod]
        public DataTable GetBalanceBillDetails(SelectBillDetailParams queryParams)
        {
            // No entries, or a BalanceType other than 2, yields an empty table with no columns.
            if (queryParams.BillEntries == null || queryParams.BillEntries.Count == 0 ||
                queryParams.BalanceType != 2)
            {
                return new DataTable();
            }

            DataTable detailTable = new DataTable();
            using (CreateDbContext())
            {
                // One procedure call is made per distinct BillType. For example, entries typed 11,
                // 11 and 45 give two calls, with ids "a,b" and then "c", and Merge appends each
                // result's rows to detailTable.
                foreach (var item in queryParams.BillEntries.GroupBy(item => item.BillType))
                {
                    var sql = "Web_QueryBalanceGood";

                    DataTable dt = new DataTable();
                    var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
                    using (var dbContext = dbContextFactory.Create())
                    {
                        SqlDbParameters Parameters = new SqlDbParameters();
                        Parameters.Add("@BillNumberID", string.Join(",", item.Select(x => x.GoodsBillNumberId)));
                        Parameters.Add("@BillType", item.FirstOrDefault().BillType);
                        Parameters.Add("@PFullName", queryParams.PFullName.AsEmptyIfNull());
                        Parameters.Add("@MoneyBillId", queryParams.MoneyBillnumberid);
                        Parameters.Add("@ifReBalance", queryParams.IfReBalance);
                        dt = dbContext.QueryDataTable(sql, Parameters, commandType: CommandType.StoredProcedure);
                    }

                    detailTable.Merge(dt);
                }
            }

            // Quantities and amounts are negated for PartnerChangeIn rows with inorout 1 and
            // CustomerChangeOut rows with inorout 0; for example, qty 5 becomes -5. A billtype or
            // inorout value that is not numeric makes int.Parse throw.
            foreach (DataRow item in detailTable.Rows)
            {
                if ((int.Parse(item["billtype"].ToString()) == (int)BillType.PartnerChangeIn &&
                    int.Parse(item["inorout"].ToString()) == 1) ||
                    (int.Parse(item["billtype"].ToString()) == (int)BillType.CustomerChangeOut &&
                    int.Parse(item["inorout"].ToString()) == 0))
                {
                    item["qty"] = (-1) * Convert.ToDecimal(item["qty"].ToString());
                    item["ntotalmoney"] = (-1) * Convert.ToDecimal(item["ntotalmoney"].ToString());
                    item["uncompleteqty"] = (-1) * Convert.ToDecimal(item["uncompleteqty"]);
                    item["nuncompletetotal"] = (-1) * Convert.ToDecimal(item["nuncompletetotal"].ToString());
                }
            }

            return detailTable;
        }

        /// <summary>
        /// 获取加载url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
