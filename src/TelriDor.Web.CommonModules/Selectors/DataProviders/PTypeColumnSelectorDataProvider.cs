/*
 * Serves a paged selector of product-type rows. Query builds the parameters for Web_SearchPType
 * from queryParams and the session operator, turns first/count into a page number, and reports the
 * total from the output parameter @intRowCount through SetItemCount. QueryExactly looks up a typed
 * filter with GP_PtypeExactMatchInfoQuery, narrows the result through QueryAbsolutelyExactly, and
 * returns a single row unless DealBuyModule rejects it. SetOrders writes an ORDER BY fragment into
 * queryParams.OrderBy, which the next Query sends on. SetQueryParams copies the filter fields into
 * the held params between requests.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class PTypeColumnSelectorDataProvider : SelectorSpDataProviderBase<PTypeColumnSelectorPageParam>
    {
        public PTypeColumnSelectorDataProvider(PTypeColumnSelectorPageParam queryParams) : base(queryParams)
        {
        }
        protected override DataTable Query(int first, int count)
        {
            var sqlParameter = new SqlDbParameters();

            sqlParameter.Add("@OperatorID", SessionManager.EID);
            sqlParameter.Add("@BillType", queryParams.BillType);
            sqlParameter.Add("@SID", queryParams.Sid);

            sqlParameter.Add("@KID", queryParams.KID);

            // An empty ParId is sent as "00000". SetQueryParams applies the same default, so both
            // paths send the same root value.
            sqlParameter.Add("@Parid", queryParams.ParId.IsNullOrEmpty() ? "00000" : queryParams.ParId);

            // Child rows are never requested through this provider, because this flag is fixed at
            // 0.
            sqlParameter.Add("@ShowAllChild", 0);

            sqlParameter.Add("@Filter", queryParams.Filter.AsEmptyIfNull().Trim());

            sqlParameter.Add("@isShowZero", queryParams.IsShowZero);

            sqlParameter.Add("@isShowRecentPtype", queryParams.IsShowRecentPtype);

            sqlParameter.Add("@isShowSuppilerPtype", queryParams.IsShowSuppilerPtype);

            sqlParameter.Add("@isShowService", queryParams.IsService);

            sqlParameter.Add("@isShowWorkshopZero", queryParams.IsShowWorkshopZero);

            sqlParameter.Add("@isShowSubcontractZero", queryParams.IsShowSubcontractZero);

            sqlParameter.Add("@WID", queryParams.Wid);

            sqlParameter.Add("@Mode", queryParams.Mode.AsEmptyIfNull());

            // Converts a zero-based row offset into a one-based page number, and count must not be
            // zero. With count 20: first 0 gives ceil(1/20)=1, first 20 gives ceil(21/20)=2, first
            // 10 gives ceil(11/20)=1. The decimal cast keeps the fraction so that Ceiling can
            // round it up.
            sqlParameter.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));

            sqlParameter.Add("@intPageSize", count);

            // The procedure fills this output value with the total number of matching rows. It is
            // read back once the query has run.
            sqlParameter.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            sqlParameter.Add("@DealBId", queryParams.DealBId);
            sqlParameter.Add("@CID", queryParams.Cid);
            sqlParameter.Add("@IsCombination", queryParams.IsCombination);
            sqlParameter.Add("@IsReport", 0);
            sqlParameter.Add("@InOrOut", queryParams.InOrOut);

            sqlParameter.Add("@strUserCode", queryParams.UserCode.AsEmptyIfNull().Trim());
            sqlParameter.Add("@strFullName", queryParams.FullName.AsEmptyIfNull().Trim());
            sqlParameter.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull().Trim());
            sqlParameter.Add("@Area", queryParams.Area.AsEmptyIfNull().Trim());
            sqlParameter.Add("@Type", queryParams.Type.AsEmptyIfNull().Trim());
            sqlParameter.Add("@Standard", queryParams.Standard.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd1", queryParams.ptypeUd1.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd2", queryParams.ptypeUd2.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd3", queryParams.ptypeUd3.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd4", queryParams.ptypeUd4.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd5", queryParams.ptypeUd5.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd6", queryParams.ptypeUd6.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd7", queryParams.ptypeUd7.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd8", queryParams.ptypeUd8.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd9", queryParams.ptypeUd9.AsEmptyIfNull().Trim());
            sqlParameter.Add("@ptypeUd10", queryParams.ptypeUd10.AsEmptyIfNull().Trim());
            sqlParameter.Add("@PCTypeid", queryParams.PCTypeid.AsEmptyIfNull().Trim());
            sqlParameter.Add("@QueryType", queryParams.QueryType);

            sqlParameter.Add("@billquerytype", queryParams.billquerytype);

            // This is empty until SetOrders has built a fragment such as " [billname] desc".
            sqlParameter.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            DataTable dt = null;
            using (var dbContext = DbContextFactory.Create())
            {
                dt = dbContext.QueryDataTable("Web_SearchPType", sqlParameter);
            }

            // The pager is given the total from the output parameter rather than dt.Rows.Count,
            // because dt holds only the one requested page.
            SetItemCount(sqlParameter.Get<int>("@intRowCount"));

            return dt;
        }
        public override void InvalidateCache()
        {
            base.InvalidateCache();
        }
        /// <summary>
        /// Only the first order is used, so the array must hold at least one entry. Example:
        /// DataField "billtype" with Ascending false gives " [billname] desc". Any "]" in a field
        /// name is doubled, so "a]b" becomes "[a]]b]" and the name stays inside the bracketed
        /// identifier.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            string order = orders[0].Ascending ? "asc" : "desc";
            string field = orders[0].DataField == "billtype" ? "billname" : orders[0].DataField;
            queryParams.OrderBy = $" [{field.AsEmptyIfNull().Replace("]", "]]")}] {order}";
            // Orders marked BaseInfoExpand or ReportFormlula are also passed to the base handling,
            // on top of the OrderBy set above.
            if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                base.SetOrders(orders);
            }
        }
        /// <summary>
        /// When BillPtypeExactMatching is on, this keeps the rows whose configured columns equal
        /// Filter, ignoring case. The narrowed table is returned only when exactly one row
        /// survives, otherwise the input table comes back unchanged. Example: the setting is
        /// "usercode,standard", the filter is "AB1" and the rows have usercode "ab1" and "AB12".
        /// Only the first row matches, so a one-row table is returned.
        /// </summary>
        public DataTable QueryAbsolutelyExactly(DataTable orginalTable)
        {
            if (UserConfigSetting.BillPtypeExactMatching)
            {
                // Clone copies the schema without any rows, so ImportRow can add the matching rows
                // to it.
                var dataTable = orginalTable.Clone();
                for (var i = 0; i < orginalTable.Rows.Count; i++)
                {
                    var dr = orginalTable.Rows[i];
                    if (queryParams.Mode == "usercode")
                    {
                        // The column list is a comma-separated setting, and empty entries are
                        // dropped. It is re-split for every row.
                        var PtypeCodes = UserConfigSetting.BillFilterPtypeCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Most columns need a whole-value match. For "entrycode", the filter must
                        // equal one of the ";"-separated values in multentrycode. For
                        // "customercode", IfMultiCode must also be set.
                        if ((PtypeCodes.Contains("usercode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["usercode"]).ToLower())
                        || (PtypeCodes.Contains("entrycode") && Convert.ToString(dr["multentrycode"]).ToLower().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Contains(queryParams.Filter.AsEmptyIfNull().ToLower()))
                        || (PtypeCodes.Contains("standard") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["standard"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd1") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd1"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd2") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd2"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd3") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd3"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd4") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd4"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd5") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd5"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd6") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd6"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd7") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd7"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd8") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd8"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd9") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd9"]).ToLower())
                        || (PtypeCodes.Contains("ptypeUd10") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd10"]).ToLower())
                        || (PtypeCodes.Contains("pycode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["pycode"]).ToLower())
                        || (UserConfigSetting.IfMultiCode && PtypeCodes.Contains("customercode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["customercode"]).ToLower())
                        || (PtypeCodes.Contains("fullname") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["fullname"]).ToLower())
                        || (PtypeCodes.Contains("type") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["type"]).ToLower()))
                        {
                            dataTable.ImportRow(dr);
                        }
                    }
                    // Fullname mode reads its column list from BillFilterPtypeName and has no
                    // customercode branch. With any Mode other than "usercode" or "fullname", no
                    // rows are imported and the original table is returned.
                    if (queryParams.Mode == "fullname")
                    {
                        var ptypeNames = UserConfigSetting.BillFilterPtypeName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if ((ptypeNames.Contains("usercode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["usercode"]).ToLower())
                        || (ptypeNames.Contains("entrycode") && Convert.ToString(dr["multentrycode"]).ToLower().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Contains(queryParams.Filter.AsEmptyIfNull().ToLower()))
                        || (ptypeNames.Contains("standard") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["standard"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd1") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd1"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd2") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd2"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd3") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd3"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd4") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd4"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd5") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd5"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd6") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd6"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd7") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd7"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd8") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd8"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd9") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd9"]).ToLower())
                        || (ptypeNames.Contains("ptypeUd10") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["ptypeUd10"]).ToLower())
                        || (ptypeNames.Contains("pycode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["pycode"]).ToLower())
                        || (ptypeNames.Contains("fullname") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["fullname"]).ToLower())
                        || (ptypeNames.Contains("type") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(dr["type"]).ToLower()))
                        {
                            dataTable.ImportRow(dr);
                        }
                    }
                }
                // If zero rows or several rows matched, the narrowing is dropped and the full
                // input table is returned.
                if (dataTable.Rows.Count == 1)
                {
                    return dataTable;
                }
            }
            return orginalTable;
        }
        protected override DataTable QueryExactly()
        {
            // When the caller asks to skip the exact lookup, null is returned without touching the
            // database.
            if (this.queryParams.IsSkipExactQuery)
            {
                return null;
            }

            // An empty filter skips the lookup and falls through to return null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var sqlParameter = new SqlDbParameters();

                sqlParameter.Add("@Flag", 1);
                sqlParameter.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                sqlParameter.Add("@OperatorId", SessionManager.EID);
                sqlParameter.Add("@IsService", queryParams.IsService);
                sqlParameter.Add("@IsCombination", queryParams.IsCombination);
                sqlParameter.Add("@chvMode", this.queryParams.Mode);
                sqlParameter.Add("@BID", queryParams.DealBId);

                using (var dbContext = DbContextFactory.Create())
                {
                    // The raw lookup result is narrowed first. Because the input comes back
                    // unchanged when narrowing gives no single row, the count check below still
                    // applies to the raw result.
                    var dt = QueryAbsolutelyExactly(dbContext.QueryDataTable("GP_PtypeExactMatchInfoQuery", sqlParameter));
                    // Only a single-row result counts as an exact match. Several candidates give
                    // null.
                    if (dt.Rows.Count == 1)
                    {
                        return DealBuyModule(dt);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For the purchase bill types listed, and for purchase returns only when InOrOut is 2, a
        /// row with stopbuy set makes the result null. In every other case, and when no row is
        /// stopped, the table is returned unchanged.
        /// </summary>
        DataTable DealBuyModule(DataTable orginalTable)
        {
            // 采购模块中的： 采货单/采退单/采购订单/请购单/采购预订单：绑定部废料表头选择器的精确匹配 物料停购的物料禁止匹配
            if (queryParams.BillType == BillType.PurchasePredeterminedOrderBill
                || queryParams.BillType == BillType.PurchaseGoodsRequestBill
                || queryParams.BillType == BillType.PurchaseOrderBill
                || queryParams.BillType == BillType.PurchaseGoodsBill
                || (queryParams.BillType == BillType.PurchaseReturnGoodsBill && queryParams.InOrOut == 2))
            {
                foreach (DataRow dr in orginalTable.Rows)
                {
                    if (Convert.ToBoolean(dr["stopbuy"]))
                    {
                        return null;
                    }
                }
            }
            return orginalTable;
        }
        /// <summary>
        /// Clears IsFirst and copies the filter fields. ParId gets the same "00000" default, and a
        /// null Filter goes through AsEmptyIfNull. BillType, Sid, KID, Wid, Mode, DealBId, Cid,
        /// OrderBy and the other fields not copied keep the values they already hold.
        /// </summary>
        public override void SetQueryParams(PTypeColumnSelectorPageParam queryParams)
        {
            this.queryParams.IsFirst = false;
            this.queryParams.ParId = queryParams.ParId.IsNullOrEmpty() ? "00000" : queryParams.ParId;
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsShowZero = queryParams.IsShowZero;
            this.queryParams.IsShowWorkshopZero = queryParams.IsShowWorkshopZero;
            this.queryParams.IsShowSubcontractZero = queryParams.IsShowSubcontractZero;
            this.queryParams.IsShowRecentPtype = queryParams.IsShowRecentPtype;
            this.queryParams.IsShowSuppilerPtype = queryParams.IsShowSuppilerPtype;
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
            this.queryParams.UserCode = queryParams.UserCode;
            this.queryParams.FullName = queryParams.FullName;
            this.queryParams.EntryCode = queryParams.EntryCode;
            this.queryParams.Area = queryParams.Area;
            this.queryParams.Type = queryParams.Type;
            this.queryParams.Standard = queryParams.Standard;
            this.queryParams.ptypeUd1 = queryParams.ptypeUd1;
            this.queryParams.ptypeUd2 = queryParams.ptypeUd2;
            this.queryParams.ptypeUd3 = queryParams.ptypeUd3;
            this.queryParams.ptypeUd4 = queryParams.ptypeUd4;
            this.queryParams.ptypeUd5 = queryParams.ptypeUd5;
            this.queryParams.ptypeUd6 = queryParams.ptypeUd6;
            this.queryParams.ptypeUd7 = queryParams.ptypeUd7;
            this.queryParams.ptypeUd8 = queryParams.ptypeUd8;
            this.queryParams.ptypeUd9 = queryParams.ptypeUd9;
            this.queryParams.ptypeUd10 = queryParams.ptypeUd10;
            this.queryParams.QueryType = queryParams.QueryType;
            this.queryParams.PCTypeid = queryParams.PCTypeid;
            this.queryParams.billquerytype = queryParams.billquerytype;
        }
    }
}
