/*
 * Builds the cash and bank detail ledger. Query calls Web_QueryCashBankDetail with the filters and
 * reads the opening balances from output parameters. It then adds nine computed columns and fills
 * each row with an incoming or outgoing amount and a running balance in local and foreign
 * currency. AddSummaryItems lists the incoming and outgoing columns as footer sums. SetQueryParams
 * copies new filters before the next Query.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase.Detail
{
    [Serializable]
    public class CashBankDetailBaseDataProvider : ReportMemoryDataSource<CashBankDetailBasePageParam>
    {
        /// <summary>
        /// Replaced by the result table on every Query.
        /// </summary>
        DataTable table = new DataTable();
        public CashBankDetailBaseDataProvider(CashBankDetailBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            table = new DataTable();
        }

        protected override System.Data.DataTable Query()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
               //期初余额和期初外币
                decimal PreTotal = 0;
                decimal PreTotalFor = 0;
                // A null StypeId is defaulted and written back to queryParams, so the default also
                // applies to later queries.
                if (queryParams.StypeId == null)
                {
                    queryParams.StypeId = "00001";
                }
                var param = new SqlDbParameters();
                param.Add("@OperatorId", queryParams.OperatorId);
                param.Add("@StartDate", queryParams.StartDate);
                param.Add("@EndDate", queryParams.EndDate);
                param.Add("@AID", queryParams.AID);
                param.Add("@StypeId", queryParams.StypeId);
                param.Add("@Cid", queryParams.Cid);
                // Three output parameters with precision 28 and scale 8, filled by the procedure.
                // Only @PreTotal and @PreTotalFor are read back.
                param.Add("@PreQty", 0M, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
                param.Add("@PreTotal", 0M, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
                param.Add("@PreTotalFor", 0M, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
                param.Add("@OrderBy", queryParams.OrderBy);
                param.Add("@Flag", queryParams.Flag);
                param.Add("@chkRed", queryParams.chkRed);
                table = dbContext.QueryDataTable("Web_QueryCashBankDetail", param,
                    commandType: CommandType.StoredProcedure);
                // The output values are available only after QueryDataTable has executed the
                // procedure, so they are read here and not earlier.
                PreTotal = param.Get<decimal>("@PreTotal");
                PreTotalFor = param.Get<decimal>("@PreTotalFor");
                // The running balances start from the opening totals returned by the procedure.
                decimal _PreTotal = 0, _PreTotalFor = 0;
                _PreTotal += PreTotal;
                _PreTotalFor += PreTotalFor;    //统计期初
               
                //扩展列
                table.Columns.Add("jetotal", typeof(decimal));
                table.Columns.Add("jetotal1", typeof(decimal));
                table.Columns.Add("jetotalfor", typeof(decimal));
                table.Columns.Add("addtotal", typeof(decimal));
                table.Columns.Add("addtotal1", typeof(decimal));
                table.Columns.Add("addtotalfor", typeof(decimal));
                table.Columns.Add("dectotal", typeof(decimal));
                table.Columns.Add("dectotal1", typeof(decimal));
                table.Columns.Add("dectotalfor", typeof(decimal));
                
                
                foreach (DataRow row in table.Rows)
                {
                    //收入/支出
                    if (Convert.ToDecimal(row["total"]) < 0 || Convert.ToString(row["billtype"]) == "145")//145时代表当日日盘点处理单，需支出
                    {
                        if (Convert.ToInt32(row["redword"]) == 2 && Convert.ToString(row["billtype"]) == "145")
                        {
                            row["dectotal"] = Convert.ToDecimal(row["total"]);
                            row["dectotalfor"] = Convert.ToDecimal(row["totalfor"]);
                        }
                        else if (Convert.ToInt32(row["redword"]) == 2)
                        {
                            row["addtotal"] = Convert.ToDecimal(row["total"]);
                            row["addtotalfor"] = Convert.ToDecimal(row["totalfor"]);
                        }
                        else
                        {
                            row["dectotal"] = Math.Abs(Convert.ToDecimal(row["total"]));
                            row["dectotalfor"] = Math.Abs(Convert.ToDecimal(row["totalfor"]));
                        }
                    }
                    else
                    {
                        // A non-negative row with redword 2 gets a negated dectotal, so total 20
                        // gives −20. Otherwise addtotal gets the amount. Only one of addtotal and
                        // dectotal is set per row, and the other stays DBNull until it is zeroed
                        // below.
                        if (Convert.ToInt32(row["redword"]) == 2)
                        {
                            row["dectotal"] = 0 - Convert.ToDecimal(row["total"]);
                            row["dectotalfor"] = 0 - Convert.ToDecimal(row["totalfor"]);
                        }
                        else
                        {
                            row["addtotal"] = Math.Abs(Convert.ToDecimal(row["total"]));
                            row["addtotalfor"] = Math.Abs(Convert.ToDecimal(row["totalfor"]));
                        }

                    }
                    //余额
                    if (Convert.ToString(row["billtype"]) == "145")
                    {

                        _PreTotal -= Convert.ToDecimal(row["total"]);
                        row["jetotal"] = _PreTotal;

                        _PreTotalFor -= Convert.ToDecimal(row["totalfor"]);
                        row["jetotalfor"] = _PreTotalFor;
                    }
                    else
                    {
                        _PreTotal += Convert.ToDecimal(row["total"]);
                        row["jetotal"] = _PreTotal;

                        _PreTotalFor += Convert.ToDecimal(row["totalfor"]);
                        row["jetotalfor"] = _PreTotalFor;
                    }
                    row["jetotal"] = _PreTotal;
                    row["jetotalfor"] = _PreTotalFor;
                    
                    // The "1" columns are copied from the main ones before the null check, so each
                    // pair holds the same value.
                    row["jetotal1"] = row["jetotal"];
                    row["addtotal1"] = row["addtotal"];
                    row["dectotal1"] = row["dectotal"];
                    // DBNull turns into empty text through ToString, so any cell still unset
                    // becomes 0 and every computed column holds a number.
                    row["jetotal"] = row["jetotal"].ToString() == "" ? 0 : row["jetotal"];
                    row["jetotal1"] = row["jetotal1"].ToString() == "" ? 0 : row["jetotal1"];
                    row["jetotalfor"] = row["jetotalfor"].ToString() == "" ? 0 : row["jetotalfor"];
                    row["addtotal"] = row["addtotal"].ToString() == "" ? 0 : row["addtotal"];
                    row["addtotal1"] = row["addtotal1"].ToString() == "" ? 0 : row["addtotal1"];
                    row["addtotalfor"] = row["addtotalfor"].ToString() == "" ? 0 : row["addtotalfor"];
                    row["dectotal"] = row["dectotal"].ToString() == "" ? 0 : row["dectotal"];
                    row["dectotal1"] = row["dectotal1"].ToString() == "" ? 0 : row["dectotal1"];
                    row["dectotalfor"] = row["dectotalfor"].ToString() == "" ? 0 : row["dectotalfor"];
                }

                return table;
            }
        }

        private void SetSummary(DataTable dt)
        {
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Only these six incoming and outgoing columns become footer sums. The running-balance
            // columns are not summed.
            items.Add("addtotalfor");
            items.Add("addtotal");
            items.Add("addtotal1");
            items.Add("dectotalfor");
            items.Add("dectotal");
            items.Add("dectotal1");
            //这一个传false
            base.AddSummaryItems(items, true, false,UserConfigSetting.IsUseDefineTextSum);
        }


        /// <summary>
        /// OperatorId keeps its value from construction. The copied opening amounts are not sent by
        /// Query, which takes them from the procedure's output instead.
        /// </summary>
        public override void SetQueryParams(CashBankDetailBasePageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.AID = argument.AID;
            queryParams.StypeId = argument.StypeId;
            queryParams.Cid = argument.Cid;
            queryParams.PreQty = argument.PreQty;
            queryParams.PreTotal = argument.PreTotal;
            queryParams.PreTotalFor = argument.PreTotalFor;
            queryParams.OrderBy = argument.OrderBy;
            queryParams.Flag = argument.Flag;
            queryParams.chkRed = argument.chkRed;//负转红
        }
        /// <summary>
        /// The name is the same for every query.
        /// </summary>
        public override string reportName()
        {
            string name = "";
            name = "现金银行查询";
            return name;
        }
    }
}
