/*
 * In-memory data provider for the warning report, filled by one call to the Web_ComeandgoWarning
 * stored procedure with the operator id as its only filter.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    [System.Serializable]
    public class ComeandgounitWarninggspxDataProvider : MemoryDataProviderBase<IntercourseSettingPageParam>
    {
        public ComeandgounitWarninggspxDataProvider(IntercourseSettingPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam,false)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// The incoming argument is ignored, so Query always uses whatever OperatorId queryParams
        /// already holds.
        /// </summary>
        public override void SetQueryParams(IntercourseSettingPageParam argument)
        {
            ;
        }

        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", queryParams.OperatorId);

            // The context is disposed when this block ends. The returned DataTable is already
            // filled, so it stays usable after that.
            using (var dbOpr = base.DbContextFactory.Create())
            {
                DataTable dt = dbOpr.QueryDataTable("Web_ComeandgoWarning", param, null, null, CommandType.StoredProcedure);
                return dt;
            }
        }
    }
}
