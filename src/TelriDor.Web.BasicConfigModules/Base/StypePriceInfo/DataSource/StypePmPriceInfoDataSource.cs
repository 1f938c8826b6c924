/*
 * Paged data source for stock-type price information. The page parameters are stored at
 * construction and can be replaced later through SetQueryParams. DoQuery binds eleven of them to
 * the Web_QueryStypePmInfo stored procedure on the session's connection string.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.DbConnection;
using System.Data;


namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.DataSource
{
    [System.Serializable]
    public class StypePmPriceInfoDataSource : DbPagerDataSource<StypePmPriceInfoPageParams>
    {
        public StypePmPriceInfoDataSource(StypePmPriceInfoPageParams pageParams)
        {
            this.queryParams = pageParams;
        }

        protected override DataTable DoQuery()
        {
            using (var db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // @eid is taken from OperatorId, and @UpdateSQL from the property UpdataSql. The
                // other parameters match their property names.
                db.AddParameter("@eid", queryParams.OperatorId);
                db.AddParameter("@sid", queryParams.Sid);
                db.AddParameter("@pid", queryParams.Pid);
                db.AddParameter("@PCategoryId", queryParams.PCategoryId);
                db.AddParameter("@Unit", queryParams.Unit);
                db.AddParameter("@UserCode", queryParams.UserCode);
                db.AddParameter("@FullName", queryParams.FullName);
                db.AddParameter("@IfUpdate", queryParams.IfUpdate);
                db.AddParameter("@UpdateSQL", queryParams.UpdataSql);
                db.AddParameter("@UpdateZeroSql", queryParams.UpdateZeroSql);
                db.AddParameter("@displayzero", queryParams.DisplayZero);
                return db.ExecuteProcedure("Web_QueryStypePmInfo");
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // A non-null but empty hash returns early, keeping the current queryParams. A null
            // hash passes through to the base call.
            if(queryParams != null && queryParams.Count<=0)
            {
                return;
            }
            base.SetQueryParams(queryParams);
            // The incoming hash is converted to the typed parameters, replacing those set in the
            // constructor. The next DoQuery uses the new values.
            this.queryParams = base.ConvertToType<StypePmPriceInfoPageParams>(queryParams);
        }
    }


}
