/*
 * Looks up accounts for a bill-entry picker by running the stored procedure
 * Web_SearchOneAGalbenia. AtypeColumnService.QueryMulExactly fetches every match for a typed
 * filter in one call. AtypeDropDownService.QueryData fetches one page and also reads the total row
 * count. Both services build their parameters the same way, turning the bill type into a
 * query-type word and an "ar", "ap" or empty prefix, and take the operator ID from the session.
 * ReturnObj carries a page's table together with its total so the client can page.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Caches;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// Serves the account column picker; both methods call Web_SearchOneAGalbenia and map the bill
    /// type to a query type and an ar/ap prefix.
    /// </summary>
    public class AtypeColumnService : Galbenia.Web.Ajax.WebService
    {
        /// <summary>
        /// Resolved from the container on every access, so each query opens a context from
        /// whichever factory is registered at that moment.
        /// </summary>
        protected IDbContextFactory DbContextFactory { get { return IocInstance.Resolve<IDbContextFactory>(); } }

        [WebMethod(Filter = "")]
        public DataTable QueryMulExactly(ATypeSelecotrPageParam queryParams)
        {
            // A null result tells the caller no exact match was attempted, either because it was
            // skipped or because the filter was empty.
            if (queryParams.IsSkipExactQuery)
                return null;

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters sqlParameters = new SqlDbParameters();

                sqlParameters.Add("billtype", queryParams.BillType);
                sqlParameters.Add("chvPOS", queryParams.Filter.AsEmptyIfNull());
                // The operator comes from the session, not from queryParams, so the procedure
                // always scopes the search to the logged-in employee.
                sqlParameters.Add("chvOperatorID", SessionManager.EID);
                // mulSearch 1 with page 1 and size 999999999 effectively returns every match in
                // one page.
                sqlParameters.Add("mulSearch", 1);
                sqlParameters.Add("chvMode", queryParams.Mode);
                // The raw bill type is converted to the BillType enum for the switch, while
                // GetPreType below receives the plain number.
                sqlParameters.Add("chvQueryType", GetQueyType(queryParams.BillType.ToBillType()));
                sqlParameters.Add("pretype", GetPreType(queryParams.BillType));
                sqlParameters.Add("sid", queryParams.SID);
                sqlParameters.Add("chvParid", queryParams.ParId.AsEmptyIfNull());
                sqlParameters.Add("intPageNo", 1);
                sqlParameters.Add("intPageSize", 999999999);
                // typename is always sent empty; only the filter text narrows the search.
                sqlParameters.Add("typename", "");
                // The @intRowCount output is declared but never read here, since only the table is
                // returned.
                sqlParameters.Add("@cid", queryParams.Cid);
                // The BID field is sent under the procedure's @denominated name.
                sqlParameters.Add("@denominated", queryParams.BID);
                sqlParameters.Add("gathertag", queryParams.GatherTag.AsEmptyIfNull());
                sqlParameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                // The table is returned from inside the using block, so the context is disposed
                // only after dt has been filled.
                using (var sqlDb = DbContextFactory.Create())
                {
                    var dt = sqlDb.QueryDataTable("Web_SearchOneAGalbenia", sqlParameters, null, null, System.Data.CommandType.StoredProcedure, true);

                    return dt;
                }
            }
            // Reached when the filter is null or empty, giving the same null as the skip case
            // above.
            return null;
        }

        /**
         * return "ap"  “ar” 空字符
         */
        public string GetPreType(int billType)
        {
            // Commas wrap each code so that, for example, 4 does not match inside 45 or 148. This
            // list also holds 9998 and 9999, unlike the copy in AtypeDropDownService.QueryData.
            string ARBillTypes = ",11,12,45,46,160,141,167,168,172,4,93,85,148,149,195,305,196,181,213,215,9998,";
            string APBillTypes = ",34,6,161,145,170,66,128,129,36,84,150,151,212,9999,";
            // Matching runs on the number's text. For example, 4 becomes ",4,", which is found in
            // the AR list, so the result is "ar". 9999 becomes ",9999," and gives "ap".
            string billTypeS = billType.ToString();
            string pretype = "";
            if (ARBillTypes.Contains("," + billTypeS + ","))
                pretype = "ar";
            // The AP check runs second, so it would win if a code were in both lists. The two
            // lists share no code.
            if (APBillTypes.Contains("," + billTypeS + ","))
                pretype = "ap";
            // Any unlisted code, such as 1, leaves the prefix as the empty string.
            return pretype;
        }

        /// <summary>
        /// Any bill type not listed falls back to "bank". This copy must stay in step with
        /// AtypeDropDownService.GetQueyType.
        /// </summary>
        public string GetQueyType(BillType billtype)
        {
            // Seeded with the fallback so that values with no case, including numbers outside the
            // enum, return "bank".
            string queryType = "bank";

            switch (billtype)
            {
                case BillType.BT_GATHERING8:
                case BillType.BT_PAYMENT_ACCEPTED:
                    queryType = "gathering";
                    break;
                case BillType.BT_CASH:
                case BillType.PAYMENT_VCHTYPE:
                case BillType.BT_REIMBURSEMENT:
                case BillType.BT_BORROW_MONEY101:
                    queryType = "expense";
                    break;
                case BillType.ACCOUNT_CREDENCE_VCHTYPE:
                    queryType = "credence";
                    break;
                case BillType.OTHER_INCOME_VCHTYPE:
                    queryType = "income";
                    break;
                case BillType.BT_CAPITAL_SALARY_PORTION:
                case BillType.BT_CAPITAL_SALARY_PORTION_PAY:
                case BillType.BT_CAPITAL_DIVIDEND:
                case BillType.BT_FEE:
                    queryType = "capital";
                    break;
                // Transfer bills get their own query type, separate from the default "bank".
                case BillType.BT_ZHUANZHANG:
                    queryType = "zhuan_bank";
                    break;
                case BillType.InStock:
                case BillType.OutStock:
                    // Stock bills use the numeric codes "1" and "2" rather than names; the stored
                    // procedure interprets them.
                    queryType = "1";
                    break;
                case BillType.SALEBACK_VCHTYPE:
                case BillType.BUYBACK_VCHTYPE:
                case BillType.INVOICE_SALE_VCHTYPE:
                    // Sale returns, purchase returns and sales invoices share the numeric code
                    // "2", unlike the stock bills above.
                    queryType = "2";
                    break;
                case BillType.OTHERINBILLL_VCHTYPE:
                    queryType = "otherin";
                    break;
                case BillType.OTHEROUTBILL_VCHTYPE:
                    queryType = "otherout";
                    break;
                // Orders, quotes, sales, purchases and arrivals all search by business type.
                case BillType.SALEORDER_VCHTYPE:
                case BillType.BT_ORDER_SALE_ADJUST:
                case BillType.BT_QUOTE:
                case BillType.BUYORDER_VCHTYPE:
                case BillType.BT_SALEOUTSTOCK:
                case BillType.SALE_VCHTYPE:
                case BillType.RETAILSALE_VCHTYPE:
                case BillType.BT_PURCHARE_ORDER_ADJUST:
                case BillType.BUY_VCHTYPE:
                case BillType.BT_PURCHARE_QUOTE:
                case BillType.BT_PURCHARE_ARRIVAL:
                    queryType = "businesstype";
                    break;
                // Order and purchase expense bills map to "expensestype", which is distinct from
                // the "expense" used for cash and payment bills.
                case BillType.BT_ORDER_EXPENSES:
                case BillType.BT_PURCHARE_EXPENSES:
                    queryType = "expensestype";
                    break;

            }

            return queryType;
        }
    }

    /// <summary>
    /// Paged dropdown for accounts; first and count go straight to the procedure's page number and
    /// page size.
    /// </summary>
    public  class AtypeDropDownService : DropDownService
    {
        /// <summary>
        /// Unlike QueryMulExactly, this method has no skip flag and no empty-filter check. An empty
        /// filter is sent as "" and lists all accounts page by page.
        /// </summary>
        [WebMethod(Filter = "")]
        public ReturnObj QueryData(ATypeSelecotrPageParam queryParams, int first, int count)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            // Same lookup as AtypeColumnService.GetPreType but without 9998 and 9999, so those
            // bill types get an empty prefix here.
            string ARBillTypes = ",11,12,45,46,160,141,167,168,172,4,93,85,148,149,195,305,196,181,213,215,";
            string APBillTypes = ",34,6,161,145,170,66,128,129,36,84,150,151,212,";
            // BillType here is the plain number, so the text lookup works the same way as in
            // GetPreType.
            string billTypeS = queryParams.BillType.ToString();
            // PreType on the caller's object is overwritten, so any value the client sent is
            // ignored.
            queryParams.PreType = "";
            if (ARBillTypes.Contains("," + billTypeS + ","))
                queryParams.PreType = "ar";
            if (APBillTypes.Contains("," + billTypeS + ","))
                queryParams.PreType = "ap";
            // A direct cast with no range check is used. A number with no matching case still
            // yields "bank".
            sqlParameters.Add("chvQueryType", GetQueyType((BillType)queryParams.BillType));
            sqlParameters.Add("pretype", queryParams.PreType.AsEmptyIfNull());
            sqlParameters.Add("billtype", queryParams.BillType);
            sqlParameters.Add("chvParid", queryParams.ParId.AsEmptyIfNull());
            sqlParameters.Add("chvPOS", queryParams.Filter.AsEmptyIfNull());
            sqlParameters.Add("intPageNo", first);
            sqlParameters.Add("intPageSize", count);
            sqlParameters.Add("chvOperatorID", SessionManager.EID);
            sqlParameters.Add("sid", queryParams.SID);
            sqlParameters.Add("typename", "");
            sqlParameters.Add("@cid", queryParams.Cid);
            // Only the paged dropdown sends DropDownInfoQuery, so the procedure can limit the rows
            // it returns for the dropdown.
            sqlParameters.Add("@DropDownInfoQuery", queryParams.DropDownInfoQuery);
            sqlParameters.Add("@denominated", queryParams.BID);
            sqlParameters.Add("gathertag", queryParams.GatherTag.AsEmptyIfNull());
            // The output parameter must be registered before the call, so the procedure can write
            // the total that is read after execution.
            sqlParameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            // Comes from the inherited DropDownService property, which resolves the factory anew
            // on each call.
            using (var sqlDb = DbContextFactory.Create()) 
            {
                // The same procedure as the exact search, but with the caller's page number and
                // size in place of page 1 and 999999999.
                var dt = sqlDb.QueryDataTable("Web_SearchOneAGalbenia", sqlParameters, null, null, System.Data.CommandType.StoredProcedure, true);

                // The output parameter is read only after the query runs, giving the total row
                // count for paging.
                return new ReturnObj() { dt = dt, RowCount = sqlParameters.Get<int>("@intRowCount") };
            }

        }

        /// <summary>
        /// Duplicate of AtypeColumnService.GetQueyType; a change to one mapping must be made in
        /// both.
        /// </summary>
        public string GetQueyType(BillType billtype)
        {
            // Same fallback as the other copy: a bill type with no case is searched as a bank
            // account.
            string queryType = "bank";

            switch (billtype)
            {
                case BillType.BT_GATHERING8:
                case BillType.BT_PAYMENT_ACCEPTED:
                    queryType = "gathering";
                    break;
                case BillType.BT_CASH:
                case BillType.PAYMENT_VCHTYPE:
                case BillType.BT_REIMBURSEMENT:
                case BillType.BT_BORROW_MONEY101:
                    queryType = "expense";
                    break;
                case BillType.ACCOUNT_CREDENCE_VCHTYPE:
                    queryType = "credence";
                    break;
                case BillType.OTHER_INCOME_VCHTYPE:
                    queryType = "income";
                    break;
                case BillType.BT_CAPITAL_SALARY_PORTION:
                case BillType.BT_CAPITAL_SALARY_PORTION_PAY:
                case BillType.BT_CAPITAL_DIVIDEND:
                case BillType.BT_FEE:
                    queryType = "capital";
                    break;
                case BillType.BT_ZHUANZHANG:
                    queryType = "zhuan_bank";
                    break;
                case BillType.InStock:
                case BillType.OutStock:
                    queryType = "1";
                    break;
                case BillType.SALEBACK_VCHTYPE:
                case BillType.BUYBACK_VCHTYPE:
                case BillType.INVOICE_SALE_VCHTYPE:
                    queryType = "2";
                    break;
                case BillType.OTHERINBILLL_VCHTYPE:
                    queryType = "otherin";
                    break;
                case BillType.OTHEROUTBILL_VCHTYPE:
                    queryType = "otherout";
                    break;
                case BillType.SALEORDER_VCHTYPE:
                case BillType.BT_ORDER_SALE_ADJUST:
                case BillType.BT_QUOTE:
                case BillType.BUYORDER_VCHTYPE:
                case BillType.BT_SALEOUTSTOCK:
                case BillType.SALE_VCHTYPE:
                case BillType.RETAILSALE_VCHTYPE:
                case BillType.BT_PURCHARE_ORDER_ADJUST:
                case BillType.BUY_VCHTYPE:
                case BillType.BT_PURCHARE_QUOTE:
                case BillType.BT_PURCHARE_ARRIVAL:
                    queryType = "businesstype";
                    break;
                case BillType.BT_ORDER_EXPENSES:
                case BillType.BT_PURCHARE_EXPENSES:
                    queryType = "expensestype";
                    break;

            }

            return queryType;
        }
    }
    public class ReturnObj
    {
        /// <summary>
        /// Holds only the requested page, whose size is at most the count the caller passed.
        /// </summary>
        public DataTable dt { get; set; }
        /// <summary>
        /// Set from the procedure's output after execution, so the pager can show more pages than
        /// dt contains.
        /// </summary>
        public int RowCount { get; set; }
    }
}
