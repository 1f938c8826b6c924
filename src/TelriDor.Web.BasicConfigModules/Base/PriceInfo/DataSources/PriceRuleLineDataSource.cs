/*
 * Supplies paged price rule lines, filtered by up to fifteen optional criteria. The constructor
 * copies each filter from the page's hash object into queryParams and keeps the given connection
 * string. Missing numeric filters become -1, and missing text and date filters become empty
 * strings. DoQuery then sends every filter as a stored procedure parameter to
 * Web_QueryPriceRuleLine and returns a copy of the result.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSources
{
    [Serializable]
    public class PriceRuleLineDataSource : DbPagerDataSource<PriceRuleLineDto>
    {
        /// <summary>
        /// Saved by the constructor and used by DoQuery to connect. The other pager data sources
        /// here use the session connection string instead.
        /// </summary>
        private string ConnectionString;
        /// <summary>
        /// Runs before any query, so every queryParams field holds either a posted value or its
        /// default when DoQuery is called.
        /// </summary>
        public PriceRuleLineDataSource(IHashObject pageParams, string connectionString)
            : base()
        {
            ConnectionString = connectionString;
            // Keys are matched by their exact names, including PvaildbeginDate and
            // PdeletedbaginDate, so a page must post those same spellings for a filter to apply.
            // Any key not found takes its default.
            queryParams.Pusercode = pageParams.GetValue<string>("Pusercode", "");
            queryParams.Pfullname = pageParams.GetValue<string>("Pfullname", "");
            queryParams.Pstype = pageParams.GetValue<int>("Pstype", -1);
            queryParams.Ppricebillindexid = pageParams.GetValue<int>("Ppricebillindexid", -1);
            queryParams.Pstate = pageParams.GetValue<int>("Pstate", -1);
            queryParams.Pcomment = pageParams.GetValue<string>("Pcomment", "");
            queryParams.Pmaker = pageParams.GetValue<int>("Pmaker", -1);
            // Dates are kept as strings and passed on unparsed. With no date range given, the
            // procedure receives empty strings.
            queryParams.PmakerbeginDate = pageParams.GetValue<string>("PmakerbeginDate", "");
            queryParams.PmakerendDate = pageParams.GetValue<string>("PmakerendDate", "");
            queryParams.Pauditor = pageParams.GetValue<int>("Pauditor", -1);
            queryParams.PvaildbeginDate = pageParams.GetValue<string>("PvaildbeginDate", "");
            queryParams.PvaildendDate = pageParams.GetValue<string>("PvaildendDate", "");
            queryParams.Pvitiator = pageParams.GetValue<int>("Pvitiator", -1);
            queryParams.PdeletedbaginDate = pageParams.GetValue<string>("PdeletedbaginDate", "");
            queryParams.PdeletedendDate = pageParams.GetValue<string>("PdeletedendDate", "");
        }

        /// <summary>
        /// Opens a helper for each call, adds the filters as named parameters, and runs the
        /// procedure. The helper is disposed before the table is handed back.
        /// </summary>
        protected override System.Data.DataTable DoQuery()
        {
            using (DbHelper helper = CreateDbHelper(ConnectionString, true))
            {
                // Parameter names mirror the queryParams fields one to one. A new filter must
                // therefore be read in the constructor and also added here, or it is never sent.
                helper.AddParameter("@Pusercode", queryParams.Pusercode);
                helper.AddParameter("@Pfullname", queryParams.Pfullname);
                helper.AddParameter("@Pstype", queryParams.Pstype);
                helper.AddParameter("@Ppricebillindexid", queryParams.Ppricebillindexid);
                helper.AddParameter("@Pstate", queryParams.Pstate);
                helper.AddParameter("@Pcomment", queryParams.Pcomment);
                helper.AddParameter("@Pmaker", queryParams.Pmaker);
                helper.AddParameter("@PmakerbeginDate", queryParams.PmakerbeginDate);
                helper.AddParameter("@PmakerendDate", queryParams.PmakerendDate);
                helper.AddParameter("@Pauditor", queryParams.Pauditor);
                helper.AddParameter("@PvaildbeginDate", queryParams.PvaildbeginDate);
                helper.AddParameter("@PvaildendDate", queryParams.PvaildendDate);
                helper.AddParameter("@Pvitiator", queryParams.Pvitiator);
                helper.AddParameter("@PdeletedbaginDate", queryParams.PdeletedbaginDate);
                helper.AddParameter("@PdeletedendDate", queryParams.PdeletedendDate);
                // ToTable copies the procedure's result into a new table, which stays valid after
                // the helper is disposed.
                DataTable table = helper.ExecuteProcedure("Web_QueryPriceRuleLine").DefaultView.ToTable();
                return table;
            }
        }
    }
   

}
