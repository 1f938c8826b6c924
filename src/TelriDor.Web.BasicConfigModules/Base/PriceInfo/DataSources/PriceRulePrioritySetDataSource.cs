/*
 * Loads price rule priority rows for one stype ID by calling Web_QueryPriceRulePriority on the
 * session connection. The constructor reads the ID from the page params, and DoQuery sends it.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSources
{
    [Serializable]
    public class PriceRulePrioritySetDataSource : DbPagerDataSource<PriceRulePrioritySetDto>
    {
        public PriceRulePrioritySetDataSource(IHashObject pageParams, string connectionString)
            : base()
        {
            // A missing stypeid key defaults to the string "00000".
            queryParams.Stypeid = pageParams.GetValue<string>("stypeid","00000");
        }

        protected override System.Data.DataTable DoQuery()
        {
            using (DbHelper helper = CreateDbHelper(DbConnection.ConnectionUtils.GetSessionConnectionString, true))
            {
                // Checks for null again when the query runs and sends the same "00000" default, so
                // the procedure never receives a null Stypeid.
                helper.AddParameter("@Stypeid", queryParams.Stypeid == null ? "00000" : queryParams.Stypeid);
                DataTable table = helper.ExecuteProcedure("Web_QueryPriceRulePriority").DefaultView.ToTable();
                return table;
            }
        }

    }
}
