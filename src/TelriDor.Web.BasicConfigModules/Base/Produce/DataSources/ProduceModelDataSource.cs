/*
 * Pager data source for production models. It keeps its filters in a ProduceModelPageParams object
 * supplied at construction. SetQueryParams overwrites those filters from lowercase hash keys.
 * DoQuery sends the filters, together with the current operator id, as parameters to the
 * Web_QueryProduceModel procedure.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Produce.PageRefrences;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Produce.DataSources
{
    public class ProduceModelDataSource : DbPagerDataSource<ProduceModelPageParams>
    {
        public ProduceModelDataSource(ProduceModelPageParams queryParams)
        {
            this.queryParams = queryParams;
        }

        protected override DataTable DoQuery()
        {
            using (var helper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // The operator id comes from UserInfoSetting.UserTypeID, not from the page
                // parameters.
                helper.AddParameter("@OperatorId", UserInfoSetting.UserTypeID);
                // Each text filter passes through AsEmptyIfNull before it becomes a parameter.
                helper.AddParameter("@ProduceModelName", queryParams.ProduceModelName.AsEmptyIfNull());
                helper.AddParameter("@UserCode", queryParams.UserCode.AsEmptyIfNull());
                helper.AddParameter("@FullName", queryParams.FullName.AsEmptyIfNull());
                helper.AddParameter("@Comment", queryParams.Comment.AsEmptyIfNull());
                return helper.ExecuteProcedure("Web_QueryProduceModel");
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // A null or empty hash leaves the current filters unchanged.
            if (queryParams == null || queryParams.Count == 0)
            {
                return;
            }
            // Any filled hash resets all four filters, and missing keys become empty. For example,
            // {"usercode":"A1"} sets UserCode to A1 and clears the other three.
            this.queryParams.ProduceModelName = queryParams.GetValue<string>("producemodelname", string.Empty);
            this.queryParams.UserCode = queryParams.GetValue<string>("usercode", string.Empty);
            this.queryParams.FullName = queryParams.GetValue<string>("fullname", string.Empty);
            this.queryParams.Comment = queryParams.GetValue<string>("comment", string.Empty);

        }
    }
}
