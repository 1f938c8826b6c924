/*
 * Looks up one account record matching a typed filter through the Web_SearchOneAGalbenia stored
 * procedure, and returns the result table only when the match is unique. QueryExactly first sets
 * the query category: GetQueyType maps the bill type to a category string when the request comes
 * from a grid column, and other requests use "bank". It then sends that category, the filter and
 * the caller's context values as procedure parameters. A null result stands for both "nothing to
 * search" and "no unique match".
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportATypeSelector;
using TelriDor.Web.CommonModules.ReportSelectors.ReportCargoTypeSelector;
using TelriDor.Web.Models;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class ReportAtypeService : ReportSelectorService
    {
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable QueryExactly(ReportATypeSelecotrPageParam queryParams)
        {
            // With an empty filter no parameters are built and no database call is made; execution
            // falls through to the null return.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                // Grid columns derive the account category from the bill type; any other box
                // always searches bank accounts.
                queryParams.Type = queryParams.IsGridColumn ? GetQueyType((BillType)queryParams.BillType) : "bank";
                SqlDbParameters parameters = new SqlDbParameters();

                parameters.Add("chvQueryType", queryParams.Type.AsEmptyIfNull());
                parameters.Add("pretype", queryParams.PreType.AsEmptyIfNull());
                // The bill type is passed as-is, while the string-valued fields around it go
                // through AsEmptyIfNull.
                parameters.Add("billtype", queryParams.BillType);
                parameters.Add("chvParid", queryParams.ParId.AsEmptyIfNull());
                // The user's typed text travels in chvPOS, and the procedure does the actual
                // matching.
                parameters.Add("chvPOS", queryParams.Filter.AsEmptyIfNull());
                // The search asks for page 1 with 14 rows, so only that first page reaches the
                // single-row check.
                parameters.Add("intPageNo", 1);
                parameters.Add("intPageSize", 14);
                parameters.Add("chvOperatorID", queryParams.OperatorId);
                parameters.Add("sid", queryParams.SID);
                parameters.Add("typename", "");
                parameters.Add("@cid", queryParams.Cid);
                parameters.Add("@denominated", queryParams.BID);
                parameters.Add("gathertag", queryParams.GatherTag.AsEmptyIfNull());
                parameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                DataTable dt = null;



                // The context is disposed when this block exits, including on the early return
                // from inside it.
                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    // Passing CommandType.StoredProcedure makes the first argument a procedure
                    // name rather than SQL text.
                    dt = dbContext.QueryDataTable("Web_SearchOneAGalbenia", parameters, commandType: CommandType.StoredProcedure);
                    // A unique account is returned only when the first page holds exactly one row.
                    if (dt.Rows.Count == 1)
                    {
                        // For example, a filter matching two accounts yields two rows and falls
                        // through to null, while a single match returns this table.
                        return dt;
                    }
                }
            }

            // This null is reached for an empty filter and for zero or several rows alike.
            return null;
        }
        /// <summary>
        /// Any bill type not listed here falls back to "bank".
        /// </summary>
        public string GetQueyType(BillType billtype)
        {
            // The "bank" default covers every bill type without a case below, including integer
            // values cast to BillType that the enum does not declare.
            string queryType = "bank";
            switch (billtype)
            {
                // Quote, buy, return-buy and expense-note bills search the "expense" category.
                case BillType.Quote:
                case BillType.Quote_Buy:
                case BillType.ExpenseNote:
                case BillType.Quote_Return_Buy:
                    queryType = "expense";
                    break;
                case BillType.Quote_Return_Sell:
                case BillType.Quote_Sell:
                case BillType.CredenceCheck:
                case BillType.ExpenseAdjust:
                    queryType = "credence";
                    break;
                case BillType.IncomeNote:
                    queryType = "income";
                    break;
                // Capital movements, fund initialisation, reconciliation and check bills all
                // search "capital".
                case BillType.CapitalAllocation:
                case BillType.FundInit:
                case BillType.BankReconciliationForm:
                case BillType.CheckOut:
                case BillType.CheckIn:
                case BillType.StrikeBalance:
                    queryType = "capital";
                    break;
                case BillType.Transfer:
                    queryType = "zhuan_bank";
                    break;
                case BillType.CheckOutStore:
                case BillType.CheckInStore:
                    // These store check types map to "1" and "2", which are passed to the
                    // procedure as query types.
                    queryType = "1";
                    break;
                // The single check types use "2", which keeps them apart from the store check
                // types that use "1".
                case BillType.CheckOutSingle:
                case BillType.CheckInSingle:
                    queryType = "2";
                    break;
                case BillType.ExpenseNoteStype:
                case BillType.Quote_Sell_Stype:
                    queryType = "expensestype";
                    break;
                case BillType.OTHERINBILLL_VCHTYPE:
                    queryType = "otherin";
                    break;
                case BillType.OTHEROUTBILL_VCHTYPE:
                    queryType = "otherout";
                    break;
                // Store, preference-store and all Within* bills, apart from assembly, share the
                // "businesstype" category.
                case BillType.Store:
                case BillType.StoreOut:
                case BillType.PreferenceStore:
                case BillType.PreferenceStoreOut:
                case BillType.WithinBuy:
                case BillType.WithinBuyReturn:
                case BillType.WithinSell:
                case BillType.WithinSellReturn:
                case BillType.WithinOut:
                case BillType.WithinEnter:
                case BillType.WithinApplication:
                    queryType = "businesstype";
                    break;
                // Assembly bills share the "expensestype" category with the Stype expense bills.
                case BillType.WithinAssemble:
                case BillType.WithinAssembleOut:
                    queryType = "expensestype";
                    break;
            }
            // The method always returns a non-null string, so the Type parameter is never null for
            // grid requests.
            return queryType;
        }
    }
}
