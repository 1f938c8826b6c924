/*
 * Feeds the order BOM grid from the stored procedure Web_OrderBomList, filtered by
 * OrderBomListPageParams. Query turns the grid's offset and count into a page number and sends
 * every filter. It then reads two result sets and a set of output parameters. The fixed totals and
 * the custom-field totals are stashed in sumData, which DoSum hands back and AddSummaryItems maps
 * onto summary-row columns.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;
using System.Collections.Generic;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    /// 订单BOM列表
    /// </summary>
    [Serializable]
    public class OrderBomListDataSource : SpDataProviderBase<OrderBomListPageParams>
    {
        public OrderBomListDataSource(OrderBomListPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString,pageParams)
        {
        }

        /// <summary>
        /// 设置查询条件
        /// </summary>
        /// <param name="argParams"></param>
        public override void SetQueryParams(OrderBomListPageParams argParams)
        {
            this.queryParams = argParams;
        }

        protected override DataTable Query(int first, int count)
        {
            var param = new SqlDbParameters();
            // pageNo defaults to 1, so a zero count, which would divide by zero, still sends a
            // valid page number along with @PageSize 0.
            var pageNo = 1m;
            if(count != 0)
            {
                // first is treated as a zero-based row offset. With a count of 20, first 0 gives
                // ceiling(1/20) = 1, first 20 gives ceiling(21/20) = 2, and first 39 still gives
                // 2.
                pageNo = Math.Ceiling((first + 1m) / count);
            }
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@BillCode", queryParams.BillCode);
            param.Add("@BomCode", queryParams.BomCode);
            param.Add("@BomName", queryParams.BomName);
            param.Add("@OrderPid", queryParams.OrderPid);
            param.Add("@BomMaker", queryParams.BomMaker);
            param.Add("@OrderMaker", queryParams.OrderMaker);
            param.Add("@BomComment", queryParams.BomComment);
            param.Add("@OrderComment", queryParams.OrderComment);
            param.Add("@IfAudit", queryParams.IfAudit);
            param.Add("@OrderBy", queryParams.OrderBy);
            param.Add("@PageNo", pageNo);
            param.Add("@PageSize", count);
            // @SumCount and the six decimal totals below are output parameters read back after the
            // call; the decimals are declared with precision 28 and scale 8.
            param.Add("@SumCount", 0, DbType.Int32, ParameterDirection.Output);
            //总数量合计
            param.Add("@sumbomqty", 0, DbType.Decimal,ParameterDirection.Output,null,28,8);
            //订单数量合计
            param.Add("@sumorderqty", 0, DbType.Decimal, ParameterDirection.Output,null, 28, 8);
            //金额合计
            param.Add("@sumtotal", 0, DbType.Decimal, ParameterDirection.Output,null, 28, 8);
            //折扣后金额
            param.Add("@sumdiscounttotal", 0, DbType.Decimal, ParameterDirection.Output,null, 28, 8);
            //税金合计
            param.Add("@sumtaxmoney", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            // 合计
            param.Add("@sumtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable[] dts;
            using (var db = DbContextFactory.Create())
            {
                dts = db.ExecuteProcedureEx("Web_OrderBomList", param);
            }

            // The procedure must return at least two result sets, or these indexers throw. The
            // first holds the page rows; the second holds the custom-field totals, of which only
            // the first row is read.
            DataTable dt = dts[0];
            DataTable tableSum = dts[1];

            // sumData is cleared on every query, so totals from an earlier page or filter never
            // linger. When the page has no rows it stays empty, and AddSummaryItems adds nothing.
            sumData.Clear();
            if(dt.Rows.Count > 0)
            {
                sumData.Add("sumbomqty", param.Get<decimal>("@sumbomqty"));
                sumData.Add("sumorderqty", param.Get<decimal>("@sumorderqty"));
                sumData.Add("sumtotal", param.Get<decimal>("@sumtotal"));
                sumData.Add("sumdiscounttotal", param.Get<decimal>("@sumdiscounttotal"));
                sumData.Add("sumtaxmoney", param.Get<decimal>("@sumtaxmoney"));
                sumData.Add("sumtaxtotal", param.Get<decimal>("@sumtaxtotal"));
                SumDataAdd(sumData, tableSum, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
            // The total count comes from the @SumCount output whether or not this page returned
            // rows.
            this.SetItemCount(param.Get<int>("@SumCount"));
            return dt;
        }

        public void SumDataAdd(IHashObject sumData, DataTable tableSum, bool IsHead, bool IsDetail, bool IsUseDefineTextSum)
        {
            // Only the first row of tableSum is read. A column is copied when its name contains
            // billdiy_ud and either it is one of billdiy_ud16 to billdiy_ud25 or custom text sums
            // are enabled in the user config.
            if (tableSum.Rows.Count <= 0) return;
            foreach (DataColumn cl in tableSum.Columns)
            {
                if (IsUseDefineTextSum || IsCkeckUserDefine(cl.ColumnName))
                {
                    if (IsHead && cl.ColumnName.IndexOf("billdiy_ud") > -1)
                    {
                        sumData.Add(cl.ColumnName, tableSum.Rows[0][cl.ColumnName]);
                    }
                    if (IsDetail && cl.ColumnName.IndexOf("billdiy_ud") > -1)
                    {
                        sumData.Add(cl.ColumnName, tableSum.Rows[0][cl.ColumnName]);
                    }
                }
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count is read from rowCount rather than from @SumCount. The totals returned are
            // whatever the most recent Query left in sumData.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        /// <summary>
        /// 添加合计行参数
        /// </summary>
        /// <param name="items">合计项集合</param>
        /// <param name="sumData">合计数据</param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // sumData is empty exactly when the last queried page had no rows. Otherwise the six
            // fixed totals are renamed to grid columns, e.g. sumbomqty feeds the bomqty column.
            if (sumData.Count <= 0) return;
            //总数量合计
            items.Add("bomqty", sumData["sumbomqty"]);
            //订单数量合计
            items.Add("orderqty", sumData["sumorderqty"]);
            //金额合计
            items.Add("total", sumData["sumtotal"]);
            //折扣后金额
            items.Add("discounttotal", sumData["sumdiscounttotal"]);
            //税金合计
            items.Add("taxmoney", sumData["sumtaxmoney"]);
            //价税合计
            items.Add("taxtotal", sumData["sumtaxtotal"]);
            // The fixed keys such as sumbomqty contain no billdiy_ud, so this overload only adds
            // the custom columns that SumDataAdd copied, under their own names.
            AddSummaryItems(items, sumData, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public void AddSummaryItems(SummaryItemCollection items, IHashObject sumData, bool IsHead, bool IsDetail, bool IsUseDefineTextSum)
        {
            foreach (string key in sumData.Keys)
            {
                if (IsUseDefineTextSum || IsCkeckUserDefine(key))
                {
                    if (IsHead && key.IndexOf("billdiy_ud") > -1)
                    {
                        items.Add(key, sumData[key]);
                    }
                }
            }
        }

        /// <summary>
        /// 是否为放在合计行的自定义文本字段
        /// </summary>
        /// <param name="Userdefine"></param>
        /// <returns></returns>
        public bool IsCkeckUserDefine(string Userdefine)
        {
            // The list is rebuilt on each call and matched exactly and case-sensitively. So
            // billdiy_ud1 or BILLDIY_UD16 do not match, and a null name returns false.
            List<string> ReportDiyForm = new List<string>() {
            "billdiy_ud16",
            "billdiy_ud17",
            "billdiy_ud18",
            "billdiy_ud19",
            "billdiy_ud20",
            "billdiy_ud21",
            "billdiy_ud22",
            "billdiy_ud23",
            "billdiy_ud24",
            "billdiy_ud25"};

            return ReportDiyForm.IndexOf(Userdefine) > -1;
        }
    }
}
