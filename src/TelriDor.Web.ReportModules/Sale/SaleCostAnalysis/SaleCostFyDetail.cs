/*
 * Loads expense allocation rows for one bill and works out each row's share of the expense. Query
 * sends the bill type and bill number to Web_SaleCostFy and then passes the table to dealTable.
 * dealTable first calls getRateValue to count rows per billcode in dic_count, then adds a
 * sharetotal column and fills it row by row. The controller only places the provider and a branch
 * label into Context.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.SaleCostAnalysis
{
    public class SaleCostFyDetail : ParamsPagerController<SaleCostFyDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            this.Context["SaleCostFyMxDataSource"] = new SaleCostFyDetailDataProvider(this.pageParams);
            this.Context["stype"] = UserConfigSetting.IfSType;
            // An empty SFullname shows the fixed label; a null one is not equal to "" and is
            // passed through as null.
            this.Context["stypetxt"] = this.pageParams.SFullname == "" ? "所辖分支机构" : this.pageParams.SFullname;
        }
    }

    [Serializable]
    public class SaleCostFyDetailPageParams : PageBaseParams
    {
        public string BillNumberId { get; set; }

        public int BillType { get; set; }

        public string SFullname { get; set; }
    }

    [Serializable]
    public class SaleCostFyDetailDataProvider : MemoryDataProviderBase<SaleCostFyDetailPageParams>
    {
        protected override System.Data.DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@Billtype", this.queryParams.BillType);
            parameters.Add("@Billnumberid", this.queryParams.BillNumberId);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                DataTable dt= dbContext.QueryDataTable(
                    "Web_SaleCostFy",
                    parameters);
                // dealTable changes the queried table in place and returns that same table.
                return dealTable(dt);
            }
        }

        public SaleCostFyDetailDataProvider(SaleCostFyDetailPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(SaleCostFyDetailPageParams argument)
        {
            this.queryParams = argument;
        }
        #region 用于计算分摊金额的参数
        private Dictionary<string, decimal> dic_total = new Dictionary<string, decimal>();//分摊金额统计

        /// <summary>
        /// Cleared at the start of each getRateValue call, which dealTable makes first, so counts
        /// never carry over between queries.
        /// </summary>
        private Dictionary<string, int> dic_count = new Dictionary<string, int>();//分摊次数统计

        private string str_code = string.Empty;//单据编号
        #endregion

        /// <summary>
        /// 获取所有的同一行的总和和记录数
        /// </summary>
        /// <param name="dt"></param>
        public void getRateValue(DataTable dt)
        {
            dic_total.Clear();
            dic_count.Clear();
            // An empty table leaves both dictionaries empty, and dealTable's loop then does
            // nothing.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    str_code = dt.Rows[i]["billcode"].ToString();

                    if (dic_count.ContainsKey(str_code))
                    {
                        dic_count[str_code] += 1;
                    }
                    else
                    {
                        dic_count.Add(str_code, 1);
                    }
                }
            }
        }

        /// <summary>
        /// 处理表格
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable dealTable(DataTable dt)
        {
            getRateValue(dt);
            int temp_num = 0;
            decimal temp_share = 0;
            // The column is added only when absent; if the procedure already returns sharetotal,
            // its values are overwritten below.
            if (!dt.Columns.Contains("sharetotal"))
            {
                dt.Columns.Add("sharetotal", typeof(decimal));
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // temp_num is the row's position within its billcode group. This relies on rows of
                // one billcode being consecutive, since the counter only resets at a group's last
                // row.
                temp_num += 1;

                //对于同一个单据编号，当对比从商品费用比例获取的费用大于分摊的总值时，将最后一条记录的金额等于预设金额减去以分摊行的金额
                if (temp_num == dic_count[dt.Rows[i]["billcode"].ToString()] && temp_num > 1)
                {
                    // The last row of a multi-row group takes ftfytotal minus what the earlier
                    // rows received, so the group sums exactly to ftfytotal. For example, three
                    // rows with fyje 100, ftfytotal 100 and fydtotal 300 give the first two rows
                    // 100×(100/300) each, and the third gets 100 minus their sum.
                    dt.Rows[i]["sharetotal"] = Convert.ToDecimal(dt.Rows[i]["ftfytotal"].ToString()) - temp_share;
                    // Both counters restart for the next billcode.
                    temp_num = 0;
                    temp_share = 0;
                }
                //如果仅一条行，将费用从单据金额按照行金额的比例划分赋值给此行
                else if (dic_count[dt.Rows[i]["billcode"].ToString()] == 1 && temp_num == 1)
                {
                    // A fydtotal of zero makes the decimal division throw DivideByZeroException.
                    dt.Rows[i]["sharetotal"] = Convert.ToDecimal(dt.Rows[i]["fyje"]) * (Convert.ToDecimal(dt.Rows[i]["ftfytotal"].ToString()) / Convert.ToDecimal(dt.Rows[i]["fydtotal"].ToString()));
                    // temp_share needs no reset here because it is already zero at the start of a
                    // group, and a single-row group never adds to it.
                    temp_num = 0;
                }
                else
                {
                    //否则，按行金额的比例计算分摊费用并累计已分摊金额
                    dt.Rows[i]["sharetotal"] = Convert.ToDecimal(dt.Rows[i]["fyje"]) * (Convert.ToDecimal(dt.Rows[i]["ftfytotal"].ToString()) / Convert.ToDecimal(dt.Rows[i]["fydtotal"].ToString()));
                    // This running total is what the group's last row subtracts from ftfytotal.
                    temp_share += Convert.ToDecimal(dt.Rows[i]["sharetotal"]);
                }
            }
            return dt;
        }
    }
}
