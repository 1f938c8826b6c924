/*
 * Builds the data for a receivable and payable reconciliation detail report from one stored
 * procedure and then reworks the returned rows before display. Query sends the page parameters and
 * the session's operator id to Web_Query_ArApSummaryDetail, copies its decimal output parameters
 * into the shared sumData map, and passes the result table through GetDataTableTB. GetDataTableTB
 * masks amount columns by bill type when detail-view permissions are off, and recomputes running
 * receivable, payable and net balances, each row building on the row above as already rewritten.
 * AddSummaryItems registers the same summary keys under the same SubTotal and CheckMode tests that
 * Query used and hands sumData to the base class; only Query fills sumData, so it must run first
 * for those values to be current.
 */
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

using Galbenia.Web.Script;

using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail
{
    ///<summary>
    ///对账单：往来对账明细表数据源
    ///</summary>
    [Serializable]
    public class ArApAuditAccountSummaryDetailDataProvider : ReportMemoryDataSource<ArApAuditAccountSummaryDetailPageParam>
    {
        //用于累加统计
        protected IHashObject sumData = new HashObject();

        /// <summary>
        /// queryParams is read right after the base call, so it must already hold the values from
        /// param at that point or the IsMenu read fails. A normal window query sets
        /// IsFirstSkipQuery to false, and a menu request sets it to true.
        /// </summary>
        public ArApAuditAccountSummaryDetailDataProvider(ArApAuditAccountSummaryDetailPageParam param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, true)
        {
            //窗口查询
            this.IsFirstSkipQuery = false;
            //如果菜单事件
            if (queryParams.IsMenu)
            {
                //需要此属性，否则报错
                this.IsFirstSkipQuery = true;
            }
        }

        /// <summary>
        /// Fixed report title, returned as plain text.
        /// </summary>
        public override string reportName()
        {
            return "往来对账明细表";
        }

        /// <summary>
        /// Replaces the parameter set outright; Query and AddSummaryItems read queryParams when
        /// they run, so a new argument takes effect on the next query and the next summary build.
        /// </summary>
        public override void SetQueryParams(ArApAuditAccountSummaryDetailPageParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            // Input values come straight from the page parameters, except @OperatorID, which is
            // taken from the session rather than from the page.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@startdate", queryParams.StartDate);
            param.Add("@enddate", queryParams.EndDate);
            param.Add("@bid", queryParams.BID);
            // A null or empty area list or employee id list is sent as an empty string, not null,
            // so the procedure receives a string for both of these parameters.
            param.Add("@AreaIDs", queryParams.AreaIDs.IsNullOrEmpty() ? "" : queryParams.AreaIDs);
            param.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@sid", queryParams.SID);
            param.Add("@cid", queryParams.CID);
            param.Add("@billtype", queryParams.BillType);
            param.Add("@isaccountdate", queryParams.IsAccountDate);
            param.Add("@checkmode", queryParams.CheckMode);
            param.Add("@checkstyle", queryParams.CheckStyle);
            param.Add("@settlemode", queryParams.SettleMode);
            param.Add("@showini", queryParams.ShowIni);
            param.Add("@showaid", queryParams.ShowAid);
            param.Add("@showhead", queryParams.ShowHead);
            param.Add("@showreconciliation", queryParams.ShowReconciliation);
            param.Add("@showgift", queryParams.ShowGift);
            param.Add("@subtotal", queryParams.SubTotal);
            param.Add("@explain", queryParams.explain);
            param.Add("@comment", queryParams.comment);
            param.Add("@diyconditon", queryParams.DiyConditon);

            // Every output parameter is a decimal set to 0 and declared with the trailing
            // arguments 28 and 8. Each one is read back by the same name after the call, so adding
            // one here needs a matching Get below and, to be shown, a matching key in
            // AddSummaryItems.
            param.Add("@ninibalance", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@inibalance", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@nendingtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@endingtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@niniartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@iniartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@niniaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@iniaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@ninipreartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@inipreartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@ninipreaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@inipreaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@nendingartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@endingartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@nendingaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@endingaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@nendingpreartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@endingpreartotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@nendingpreaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@endingpreaptotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            // All ten head and ten detail custom fields are registered as outputs on every call,
            // even though Query only copies them out when SubTotal and CheckMode allow.
            param.Add("@head_billdiy_ud16", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud17", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud18", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud19", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud20", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud21", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud22", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud23", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud24", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@head_billdiy_ud25", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@detail_billdiy_ud16", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud17", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud18", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud19", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud20", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud21", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud22", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud23", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud24", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@detail_billdiy_ud25", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable dt = null;
            // The context comes from the IoC container and is disposed as soon as the table has
            // been read; the procedure is given 120 as its command timeout.
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                dt = db.QueryDataTable("Web_Query_ArApSummaryDetail", param, commandTimeout: 120, commandType: CommandType.StoredProcedure);
            }

            // Cleared before refilling so the map holds only this run's outputs. The values are
            // read from param after the using block, once the call has finished; the keys drop the
            // @ prefix and match the names AddSummaryItems registers.
            sumData.Clear();
            sumData.Add("ninibalance", param.Get<decimal>("@ninibalance"));
            sumData.Add("inibalance", param.Get<decimal>("@inibalance"));
            sumData.Add("nendingtotal", param.Get<decimal>("@nendingtotal"));
            sumData.Add("endingtotal", param.Get<decimal>("@endingtotal"));
            sumData.Add("niniartotal", param.Get<decimal>("@niniartotal"));
            sumData.Add("iniartotal", param.Get<decimal>("@iniartotal"));
            sumData.Add("niniaptotal", param.Get<decimal>("@niniaptotal"));
            sumData.Add("iniaptotal", param.Get<decimal>("@iniaptotal"));
            sumData.Add("ninipreartotal", param.Get<decimal>("@ninipreartotal"));
            sumData.Add("inipreartotal", param.Get<decimal>("@inipreartotal"));
            sumData.Add("ninipreaptotal", param.Get<decimal>("@ninipreaptotal"));
            sumData.Add("inipreaptotal", param.Get<decimal>("@inipreaptotal"));

            sumData.Add("nendingartotal", param.Get<decimal>("@nendingartotal"));
            sumData.Add("endingartotal", param.Get<decimal>("@endingartotal"));
            sumData.Add("nendingaptotal", param.Get<decimal>("@nendingaptotal"));
            sumData.Add("endingaptotal", param.Get<decimal>("@endingaptotal"));

            sumData.Add("nendingpreartotal", param.Get<decimal>("@nendingpreartotal"));
            sumData.Add("endingpreartotal", param.Get<decimal>("@endingpreartotal"));
            sumData.Add("nendingpreaptotal", param.Get<decimal>("@nendingpreaptotal"));
            sumData.Add("endingpreaptotal", param.Get<decimal>("@endingpreaptotal"));

            // Head custom totals are copied only when SubTotal is positive, and detail ones only
            // when CheckMode is also positive. AddSummaryItems applies the same two tests, so
            // while queryParams is unchanged every key it adds there has an entry here after a
            // Query.
            if (queryParams.SubTotal > 0)
            {
                sumData.Add("head_billdiy_ud16", param.Get<decimal>("@head_billdiy_ud16"));
                sumData.Add("head_billdiy_ud17", param.Get<decimal>("@head_billdiy_ud17"));
                sumData.Add("head_billdiy_ud18", param.Get<decimal>("@head_billdiy_ud18"));
                sumData.Add("head_billdiy_ud19", param.Get<decimal>("@head_billdiy_ud19"));
                sumData.Add("head_billdiy_ud20", param.Get<decimal>("@head_billdiy_ud20"));
                sumData.Add("head_billdiy_ud21", param.Get<decimal>("@head_billdiy_ud21"));
                sumData.Add("head_billdiy_ud22", param.Get<decimal>("@head_billdiy_ud22"));
                sumData.Add("head_billdiy_ud23", param.Get<decimal>("@head_billdiy_ud23"));
                sumData.Add("head_billdiy_ud24", param.Get<decimal>("@head_billdiy_ud24"));
                sumData.Add("head_billdiy_ud25", param.Get<decimal>("@head_billdiy_ud25"));

                if (queryParams.CheckMode > 0)
                {
                    sumData.Add("detail_billdiy_ud16", param.Get<decimal>("@detail_billdiy_ud16"));
                    sumData.Add("detail_billdiy_ud17", param.Get<decimal>("@detail_billdiy_ud17"));
                    sumData.Add("detail_billdiy_ud18", param.Get<decimal>("@detail_billdiy_ud18"));
                    sumData.Add("detail_billdiy_ud19", param.Get<decimal>("@detail_billdiy_ud19"));
                    sumData.Add("detail_billdiy_ud20", param.Get<decimal>("@detail_billdiy_ud20"));
                    sumData.Add("detail_billdiy_ud21", param.Get<decimal>("@detail_billdiy_ud21"));
                    sumData.Add("detail_billdiy_ud22", param.Get<decimal>("@detail_billdiy_ud22"));
                    sumData.Add("detail_billdiy_ud23", param.Get<decimal>("@detail_billdiy_ud23"));
                    sumData.Add("detail_billdiy_ud24", param.Get<decimal>("@detail_billdiy_ud24"));
                    sumData.Add("detail_billdiy_ud25", param.Get<decimal>("@detail_billdiy_ud25"));
                }
            }
            // GetDataTableTB rewrites the table in place and returns the same instance, which
            // becomes the report's data.
            return GetDataTableTB(dt);
        }

        /// <summary>
        /// Registers twenty opening and ending total keys, each paired with its n-prefixed twin, in
        /// the same set of names that Query writes into sumData.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("inibalance");
            items.Add("ninibalance");
            items.Add("endingtotal");
            items.Add("nendingtotal");
            items.Add("iniartotal");
            items.Add("niniartotal");
            items.Add("iniaptotal");
            items.Add("niniaptotal");

            items.Add("inipreartotal");
            items.Add("ninipreartotal");
            items.Add("inipreaptotal");
            items.Add("ninipreaptotal");

            items.Add("endingartotal");
            items.Add("nendingartotal");
            items.Add("endingaptotal");
            items.Add("nendingaptotal");

            items.Add("endingpreartotal");
            items.Add("nendingpreartotal");
            items.Add("endingpreaptotal");
            items.Add("nendingpreaptotal");
            // CheckMode 0 passes false as the third argument to the base overload and any other
            // value passes true; the other arguments are the same in both calls.
            if (queryParams.CheckMode == 0)
            {
                base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            // These conditional keys mirror the SubTotal and CheckMode tests in Query, so both
            // methods must change together.
            if (queryParams.SubTotal > 0)
            {
                items.Add("head_billdiy_ud16");
                items.Add("head_billdiy_ud17");
                items.Add("head_billdiy_ud18");
                items.Add("head_billdiy_ud19");
                items.Add("head_billdiy_ud20");
                items.Add("head_billdiy_ud21");
                items.Add("head_billdiy_ud22");
                items.Add("head_billdiy_ud23");
                items.Add("head_billdiy_ud24");
                items.Add("head_billdiy_ud25");

                if (queryParams.CheckMode > 0)
                {
                    items.Add("detail_billdiy_ud16");
                    items.Add("detail_billdiy_ud17");
                    items.Add("detail_billdiy_ud18");
                    items.Add("detail_billdiy_ud19");
                    items.Add("detail_billdiy_ud20");
                    items.Add("detail_billdiy_ud21");
                    items.Add("detail_billdiy_ud22");
                    items.Add("detail_billdiy_ud23");
                    items.Add("detail_billdiy_ud24");
                    items.Add("detail_billdiy_ud25");
                }
            }
            // sumData, as last filled by Query, goes to the base overload together with the keys;
            // before any Query has run it is empty.
            base.AddSummaryItems(items, sumData);
        }

        /// <summary>
        /// Returns true when any comma-separated entry of target equals an entry of source. Both
        /// sides are split on commas and each entry is trimmed, so " 45" and "45" are the same entry. An
        /// empty target yields one empty entry.
        /// </summary>
        public bool IsContain(string source, string target)
        {
            string[] targets = target.Split(',');
            foreach (string item in targets)
            {
                // The source list is split and trimmed again for every target entry;
                // GetDataTableTB passes one billtype value, so that is a single split. Example:
                // source "11, 45, 160" and target "45" give entries 11, 45 and 160, and "45"
                // matches.
                if (source.Split(',').Select(s => s.Trim()).Contains(item.Trim()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the rows top to bottom, masking amounts the user may not view and rewriting the
        /// balance columns artotalmoney, aptotalmoney, qmtotal and their n twins. Most row kinds
        /// start from row i-1 as this loop already rewrote it, so the row order returned by the
        /// procedure decides every balance; the locals carry the running values from one row to the
        /// next.
        /// </summary>
        private DataTable GetDataTableTB(DataTable dt)
        {
            // Running receivable, payable and net balances with their n twins; the net pair only
            // changes while isLimit is true and otherwise stays at 0.
            decimal iniartotal = 0;
            decimal niniartotal = 0;
            decimal iniaptotal = 0;
            decimal niniaptotal = 0;
            decimal preartotal = 0;
            decimal npreartotal = 0;

            //期初数
            decimal ininiartotal = 0;
            decimal iniiartotal = 0;
            decimal iniiaptotal = 0;
            decimal ininiaptotal = 0;

            //预收预付期初数
            decimal ininipreartotal = 0;
            decimal iniipreartotal = 0;
            decimal iniipreaptotal = 0;
            decimal ininipreaptotal = 0;

            // Set when the first row is not billtype -1 and cleared in the psortid 1 branch, which
            // reads it only at i == 0; it lets a first psortid 1 row add its movements to the
            // opening values captured from that same row.
            bool isinitial = false;

            // The price and unit columns are masked only when the table has a price column, since
            // writing to a column the table lacks would throw.
            bool ischange = dt.Columns.Contains("price");//数量、单价

            // isLimit is false when the session EID is not 2 and either detail-view permission is
            // off; it gates every read and write of the net qmtotal balance below.
            bool isLimit = true;
            if (SessionManager.EID != 2)
            {
                if (LimitSetting.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW == false || LimitSetting.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW == false)
                {
                    isLimit = false;
                }
            }
            string sourceIds = "";

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // sourceIds holds this row's single billtype, tested against the two fixed lists;
                // -10 and -2 appear in both lists, so those rows can have both column sets masked.
                sourceIds = dt.Rows[i]["billtype"].ToString();
                // The outer test decides whether any masking happens for this row; the inner
                // blocks repeat each side's own test to choose which columns receive the masking
                // text.
                if ((SessionManager.EID != 2 && LimitSetting.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW == false && IsContain("11, 45, 160, 305, 215,-10,-2", sourceIds))
                    || (LimitSetting.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW == false && IsContain("34, 6, 145, 17, 21, 57, 144, 146, 147, 157, 161, 173, 174, 187, 188, 201, 202, 9, 14, 400, 401, 16, 23, 703, 704, 705, 706, 802, 803, 804, 805, 807, -10,-2", sourceIds)))
                {
                    if (LimitSetting.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW == false && IsContain("11, 45, 160, 305, 215,-10,-2", sourceIds))
                    {
                        if (ischange)
                        {
                            dt.Rows[i]["price"] = "****";
                            dt.Rows[i]["total"] = "****";
                            dt.Rows[i]["mprice"] = "****";
                            dt.Rows[i]["mtotal"] = "****";
                            dt.Rows[i]["mdiscountprice"] = "****";
                            dt.Rows[i]["discounttotal"] = "****";
                            dt.Rows[i]["mtaxprice"] = "****";
                            dt.Rows[i]["taxtotal"] = "****";
                            dt.Rows[i]["taxmoney"] = "****";

                            dt.Rows[i]["nprice"] = "****";
                            dt.Rows[i]["ntotal"] = "****";
                            dt.Rows[i]["nmprice"] = "****";
                            dt.Rows[i]["nmtotal"] = "****";
                            dt.Rows[i]["nmdiscountprice"] = "****";
                            dt.Rows[i]["ndiscounttotal"] = "****";
                            dt.Rows[i]["nmtaxprice"] = "****";
                            dt.Rows[i]["ntaxtotal"] = "****";
                            dt.Rows[i]["ntaxmoney"] = "****";
                        }
                        // The receivable list masks the outgoing totals and the invoice totals,
                        // whether or not a price column exists.
                        dt.Rows[i]["nouttotalmoney"] = "****";
                        dt.Rows[i]["outtotalmoney"] = "****";
                        dt.Rows[i]["ninvoicemoney"] = "****";
                        dt.Rows[i]["invoicemoney"] = "****";
                    }

                    if (LimitSetting.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW == false && IsContain("34, 6, 145, 17, 21, 57, 144, 146, 147, 157, 161, 173, 174, 187, 188, 201, 202, 9, 14, 400, 401, 16, 23, 703, 704, 705, 706, 802, 803, 804, 805, 807, -10,-2", sourceIds))
                    {
                        if (ischange)
                        {
                            dt.Rows[i]["price"] = "****";
                            dt.Rows[i]["total"] = "****";
                            dt.Rows[i]["mprice"] = "****";
                            dt.Rows[i]["mtotal"] = "****";
                            dt.Rows[i]["mdiscountprice"] = "****";
                            dt.Rows[i]["discounttotal"] = "****";
                            dt.Rows[i]["mtaxprice"] = "****";
                            dt.Rows[i]["taxtotal"] = "****";
                            dt.Rows[i]["taxmoney"] = "****";

                            dt.Rows[i]["nprice"] = "****";
                            dt.Rows[i]["ntotal"] = "****";
                            dt.Rows[i]["nmprice"] = "****";
                            dt.Rows[i]["nmtotal"] = "****";
                            dt.Rows[i]["nmdiscountprice"] = "****";
                            dt.Rows[i]["ndiscounttotal"] = "****";
                            dt.Rows[i]["nmtaxprice"] = "****";
                            dt.Rows[i]["ntaxtotal"] = "****";
                            dt.Rows[i]["ntaxmoney"] = "****";
                        }
                        // The payable list masks the incoming totals where the receivable block
                        // masked outgoing ones; the invoice columns are masked by both.
                        dt.Rows[i]["nintotalmoney"] = "****";
                        dt.Rows[i]["intotalmoney"] = "****";
                        dt.Rows[i]["ninvoicemoney"] = "****";
                        dt.Rows[i]["invoicemoney"] = "****";
                    }

                    // The net balance text is masked whenever either permission is off, whichever
                    // of the two lists matched.
                    if (LimitSetting.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW == false || LimitSetting.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW == false)
                    {
                        dt.Rows[i]["nqmtotal"] = "****";
                        dt.Rows[i]["qmtotal"] = "****";
                    }
                }
                // Billtype -2 rows repeat the balances of the row above without touching the
                // running locals, so a later row reading row i-1 sees the same figures; on the
                // first row nothing is copied.
                if (dt.Rows[i]["billtype"].ToString() == "-2")
                {
                    if (i >= 1)
                    {
                        dt.Rows[i]["artotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["artotalmoney"]);
                        dt.Rows[i]["nartotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["nartotalmoney"]);
                        dt.Rows[i]["aptotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["aptotalmoney"]);
                        dt.Rows[i]["naptotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["naptotalmoney"]);

                        // The net columns are copied only when isLimit holds. Otherwise
                        // the masked text is kept, so no converted value is read from a row that
                        // may hold "***".
                        if (!isLimit)
                        {
                            dt.Rows[i]["nqmtotal"] = "****";
                            dt.Rows[i]["qmtotal"] = "****";
                        }
                        else
                        {
                            dt.Rows[i]["qmtotal"] = Convert.ToDecimal(dt.Rows[i - 1]["qmtotal"]);
                            dt.Rows[i]["nqmtotal"] = Convert.ToDecimal(dt.Rows[i - 1]["nqmtotal"]);
                        }
                    }
                }
                else
                {
                    #region 期初数
                    // The first row, whatever its kind, supplies the opening values from its own
                    // opening columns; Convert.ToDecimal throws if any of them is DBNull.
                    if (i == 0)
                    {
                        ininiartotal = Convert.ToDecimal(dt.Rows[i]["niniartotal"]);
                        iniiartotal = Convert.ToDecimal(dt.Rows[i]["iniartotal"]);
                        ininiaptotal = Convert.ToDecimal(dt.Rows[i]["niniaptotal"]);
                        iniiaptotal = Convert.ToDecimal(dt.Rows[i]["iniaptotal"]);
                        ininipreartotal = Convert.ToDecimal(dt.Rows[i]["ninipreartotal"]);
                        iniipreartotal = Convert.ToDecimal(dt.Rows[i]["inipreartotal"]);
                        ininipreaptotal = Convert.ToDecimal(dt.Rows[i]["ninipreaptotal"]);
                        iniipreaptotal = Convert.ToDecimal(dt.Rows[i]["inipreaptotal"]);

                        // Unless the first row is billtype -1, the opening values seed the running
                        // balances. Example: opening receivable 200, payable 50, pre-receivable 20
                        // and pre-payable 10 give a net of 200 - 50 - 20 + 10 = 140.
                        if (dt.Rows[i]["billtype"].ToString() != "-1")//之前期初小计变成期初数，再取反应收预付的数值
                        {
                            iniartotal = iniiartotal;
                            niniartotal = ininiartotal;
                            iniaptotal = iniiaptotal;
                            niniaptotal = ininiaptotal;
                            if (isLimit)
                            {
                                preartotal = iniiartotal - iniiaptotal - iniipreartotal + iniipreaptotal;
                                npreartotal = ininiartotal - ininiaptotal - ininipreartotal + ininipreaptotal;
                            }
                            isinitial = true;
                        }
                    }
                    #endregion

                    // Billtype -1 rows reset the running balances to the figures the row already
                    // holds and leave the row's own columns as returned.
                    if (dt.Rows[i]["billtype"].ToString() == "-1")
                    {
                        iniartotal = Convert.ToDecimal(dt.Rows[i]["artotalmoney"]);
                        niniartotal = Convert.ToDecimal(dt.Rows[i]["nartotalmoney"]);
                        iniaptotal = Convert.ToDecimal(dt.Rows[i]["aptotalmoney"]);
                        niniaptotal = Convert.ToDecimal(dt.Rows[i]["naptotalmoney"]);
                        if (isLimit)
                        {
                            preartotal = Convert.ToDecimal(dt.Rows[i]["qmtotal"]);
                            npreartotal = Convert.ToDecimal(dt.Rows[i]["nqmtotal"]);
                        }
                    }
                    else if (dt.Rows[i]["psortid"].ToString() == "1")
                    {
                        // After the first row, psortid 1 rows restart from row i-1, add this row's
                        // movements and write the new balances back. Example: previous
                        // artotalmoney 100 with artotaladd 30 and artotalreduce 10 gives 120;
                        // previous qmtotal 50 with those, aptotaladd 5, aptotalreduce 0,
                        // preartotal 2 and preaptotal 1 gives 50 + 20 - 5 - 2 + 1 = 64.
                        if (i >= 1)
                        {
                            if (i >= 1)
                            {
                                iniartotal = Convert.ToDecimal(dt.Rows[i - 1]["artotalmoney"]);
                                niniartotal = Convert.ToDecimal(dt.Rows[i - 1]["nartotalmoney"]);
                                iniaptotal = Convert.ToDecimal(dt.Rows[i - 1]["aptotalmoney"]);
                                niniaptotal = Convert.ToDecimal(dt.Rows[i - 1]["naptotalmoney"]);
                                if (isLimit)
                                {
                                    preartotal = Convert.ToDecimal(dt.Rows[i - 1]["qmtotal"]);
                                    npreartotal = Convert.ToDecimal(dt.Rows[i - 1]["nqmtotal"]);
                                }
                            }
                            iniartotal = iniartotal + Convert.ToDecimal(dt.Rows[i]["artotaladd"]) - Convert.ToDecimal(dt.Rows[i]["artotalreduce"]);
                            niniartotal = niniartotal + Convert.ToDecimal(dt.Rows[i]["nartotaladd"]) - Convert.ToDecimal(dt.Rows[i]["nartotalreduce"]);
                            iniaptotal = iniaptotal + Convert.ToDecimal(dt.Rows[i]["aptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["aptotalreduce"]);
                            niniaptotal = niniaptotal + Convert.ToDecimal(dt.Rows[i]["naptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["naptotalreduce"]);

                            if (isLimit)
                            {
                                preartotal = preartotal + Convert.ToDecimal(dt.Rows[i]["artotaladd"]) - Convert.ToDecimal(dt.Rows[i]["artotalreduce"]) - (Convert.ToDecimal(dt.Rows[i]["aptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["aptotalreduce"])) - Convert.ToDecimal(dt.Rows[i]["preartotal"]) + Convert.ToDecimal(dt.Rows[i]["preaptotal"]);
                                npreartotal = npreartotal + Convert.ToDecimal(dt.Rows[i]["nartotaladd"]) - Convert.ToDecimal(dt.Rows[i]["nartotalreduce"]) - (Convert.ToDecimal(dt.Rows[i]["naptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["naptotalreduce"])) - Convert.ToDecimal(dt.Rows[i]["npreartotal"]) + Convert.ToDecimal(dt.Rows[i]["npreaptotal"]);
                                dt.Rows[i]["qmtotal"] = preartotal;
                                dt.Rows[i]["nqmtotal"] = npreartotal;
                            }
                            else
                            {
                                // Without isLimit the net cells receive masking text and the net
                                // locals are not advanced.
                                dt.Rows[i]["qmtotal"] = "***";
                                dt.Rows[i]["nqmtotal"] = "***";
                            }
                            dt.Rows[i]["artotalmoney"] = iniartotal;
                            dt.Rows[i]["nartotalmoney"] = niniartotal;
                            dt.Rows[i]["aptotalmoney"] = iniaptotal;
                            dt.Rows[i]["naptotalmoney"] = niniaptotal;
                        }
                        else if (isinitial)
                        {
                            // Reached only for the first row while isinitial is set: the movements
                            // are added to the opening values seeded above, and the flag is then
                            // cleared.
                            iniartotal = iniartotal + Convert.ToDecimal(dt.Rows[i]["artotaladd"]) - Convert.ToDecimal(dt.Rows[i]["artotalreduce"]);
                            niniartotal = niniartotal + Convert.ToDecimal(dt.Rows[i]["nartotaladd"]) - Convert.ToDecimal(dt.Rows[i]["nartotalreduce"]);
                            iniaptotal = iniaptotal + Convert.ToDecimal(dt.Rows[i]["aptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["aptotalreduce"]);
                            niniaptotal = niniaptotal + Convert.ToDecimal(dt.Rows[i]["naptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["naptotalreduce"]);

                            if (isLimit)
                            {
                                preartotal = preartotal + Convert.ToDecimal(dt.Rows[i]["artotaladd"]) - Convert.ToDecimal(dt.Rows[i]["artotalreduce"]) - (Convert.ToDecimal(dt.Rows[i]["aptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["aptotalreduce"])) - Convert.ToDecimal(dt.Rows[i]["preartotal"]) + Convert.ToDecimal(dt.Rows[i]["preaptotal"]);
                                npreartotal = npreartotal + Convert.ToDecimal(dt.Rows[i]["nartotaladd"]) - Convert.ToDecimal(dt.Rows[i]["nartotalreduce"]) - (Convert.ToDecimal(dt.Rows[i]["naptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["naptotalreduce"])) - Convert.ToDecimal(dt.Rows[i]["npreartotal"]) + Convert.ToDecimal(dt.Rows[i]["npreaptotal"]);
                                dt.Rows[i]["qmtotal"] = preartotal;
                                dt.Rows[i]["nqmtotal"] = npreartotal;
                            }
                            else
                            {
                                dt.Rows[i]["qmtotal"] = "***";
                                dt.Rows[i]["nqmtotal"] = "***";
                            }
                            dt.Rows[i]["artotalmoney"] = iniartotal;
                            dt.Rows[i]["nartotalmoney"] = niniartotal;
                            dt.Rows[i]["aptotalmoney"] = iniaptotal;
                            dt.Rows[i]["naptotalmoney"] = niniaptotal;

                            isinitial = false;
                        }
                    }
                    else if (dt.Rows[i]["psortid"].ToString() == "0" && dt.Rows[i]["sortid"].ToString() == "1")
                    {
                        // psortid 0 with sortid 1 copies the balances from row i-1 and derives the
                        // net from them without changing the running locals; on the first row the
                        // row is left as returned. Example: artotalmoney 120, aptotalmoney 30,
                        // preartotal 10 and preaptotal 5 give 120 - 30 - 10 + 5 = 85.
                        if (i >= 1)
                        {
                            dt.Rows[i]["artotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["artotalmoney"]);
                            dt.Rows[i]["nartotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["nartotalmoney"]);
                            dt.Rows[i]["aptotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["aptotalmoney"]);
                            dt.Rows[i]["naptotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["naptotalmoney"]);

                            if (isLimit)
                            {
                                dt.Rows[i]["qmtotal"] = Convert.ToDecimal(dt.Rows[i]["artotalmoney"]) - Convert.ToDecimal(dt.Rows[i]["aptotalmoney"]) - Convert.ToDecimal(dt.Rows[i]["preartotal"]) + Convert.ToDecimal(dt.Rows[i]["preaptotal"]);
                                dt.Rows[i]["nqmtotal"] = Convert.ToDecimal(dt.Rows[i]["nartotalmoney"]) - Convert.ToDecimal(dt.Rows[i]["naptotalmoney"]) - Convert.ToDecimal(dt.Rows[i]["npreartotal"]) + Convert.ToDecimal(dt.Rows[i]["npreaptotal"]);
                            }
                            else
                            {
                                dt.Rows[i]["qmtotal"] = "***";
                                dt.Rows[i]["nqmtotal"] = "***";
                            }
                        }
                    }
                    else if (dt.Rows[i]["psortid"].ToString() == "2" || (dt.Rows[i]["psortid"].ToString() == "0" && dt.Rows[i]["sortid"].ToString() == "0"))
                    {
                        // psortid 2, and psortid 0 with sortid 0, accumulate like psortid 1, but
                        // on the first row they start from the opening values seeded above instead
                        // of a previous row; the balance columns are written back in every case.
                        if (i >= 1)
                        {
                            iniartotal = Convert.ToDecimal(dt.Rows[i - 1]["artotalmoney"]);
                            niniartotal = Convert.ToDecimal(dt.Rows[i - 1]["nartotalmoney"]);
                            iniaptotal = Convert.ToDecimal(dt.Rows[i - 1]["aptotalmoney"]);
                            niniaptotal = Convert.ToDecimal(dt.Rows[i - 1]["naptotalmoney"]);

                            if (isLimit)
                            {
                                preartotal = Convert.ToDecimal(dt.Rows[i - 1]["qmtotal"]);
                                npreartotal = Convert.ToDecimal(dt.Rows[i - 1]["nqmtotal"]);
                            }
                        }
                        {
                            iniartotal = iniartotal + Convert.ToDecimal(dt.Rows[i]["artotaladd"]) - Convert.ToDecimal(dt.Rows[i]["artotalreduce"]);
                            niniartotal = niniartotal + Convert.ToDecimal(dt.Rows[i]["nartotaladd"]) - Convert.ToDecimal(dt.Rows[i]["nartotalreduce"]);
                            iniaptotal = iniaptotal + Convert.ToDecimal(dt.Rows[i]["aptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["aptotalreduce"]);
                            niniaptotal = niniaptotal + Convert.ToDecimal(dt.Rows[i]["naptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["naptotalreduce"]);

                            if (isLimit)
                            {
                                preartotal = preartotal + Convert.ToDecimal(dt.Rows[i]["artotaladd"]) - Convert.ToDecimal(dt.Rows[i]["artotalreduce"]) - (Convert.ToDecimal(dt.Rows[i]["aptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["aptotalreduce"])) - Convert.ToDecimal(dt.Rows[i]["preartotal"]) + Convert.ToDecimal(dt.Rows[i]["preaptotal"]);
                                npreartotal = npreartotal + Convert.ToDecimal(dt.Rows[i]["nartotaladd"]) - Convert.ToDecimal(dt.Rows[i]["nartotalreduce"]) - (Convert.ToDecimal(dt.Rows[i]["naptotaladd"]) - Convert.ToDecimal(dt.Rows[i]["naptotalreduce"])) - Convert.ToDecimal(dt.Rows[i]["npreartotal"]) + Convert.ToDecimal(dt.Rows[i]["npreaptotal"]);
                                dt.Rows[i]["qmtotal"] = preartotal;
                                dt.Rows[i]["nqmtotal"] = npreartotal;
                            }
                            else
                            {
                                dt.Rows[i]["qmtotal"] = "***";
                                dt.Rows[i]["nqmtotal"] = "***";
                            }
                        }
                        dt.Rows[i]["artotalmoney"] = iniartotal;
                        dt.Rows[i]["nartotalmoney"] = niniartotal;
                        dt.Rows[i]["aptotalmoney"] = iniaptotal;
                        dt.Rows[i]["naptotalmoney"] = niniaptotal;
                    }
                    else if (dt.Rows[i]["psortid"].ToString() == "3")
                    {
                        // psortid 3 rows repeat the balances of row i-1, including the net pair
                        // when isLimit holds, and leave the running locals unchanged.
                        dt.Rows[i]["artotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["artotalmoney"]);
                        dt.Rows[i]["nartotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["nartotalmoney"]);
                        dt.Rows[i]["aptotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["aptotalmoney"]);
                        dt.Rows[i]["naptotalmoney"] = Convert.ToDecimal(dt.Rows[i - 1]["naptotalmoney"]);
                        if (isLimit)
                        {
                            dt.Rows[i]["qmtotal"] = Convert.ToDecimal(dt.Rows[i - 1]["qmtotal"]);
                            dt.Rows[i]["nqmtotal"] = Convert.ToDecimal(dt.Rows[i - 1]["nqmtotal"]);
                        }
                        else
                        {
                            dt.Rows[i]["qmtotal"] = "***";
                            dt.Rows[i]["nqmtotal"] = "***";
                        }
                    }
                }
            }
            // Rows of any other psortid keep the balance values the procedure returned, apart from
            // any masking applied above.
            return dt;
        }

    }
}
