/*
 * Loads the whole selector list from one stored procedure, sending the filter, parent id,
 * assist-check items, deleted flag and session EID. The first and count arguments are not sent, so
 * no paging happens in the database. The item count is the number of rows returned, or 0 when the
 * table is null.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using Dapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JalviTec.ORM;

    [Serializable]
    public class AcTypeSelectorDataProvider : SelectorSpDataProviderBase<AcTypeSelectorPageParams>
    {
        public AcTypeSelectorDataProvider( AcTypeSelectorPageParams queryParams ) : base( queryParams )
        {
        }

        protected override DataTable Query(int first, int count)
        {
            var p = new SqlDbParameters();
            p.Add("@SID", queryParams.Sid);
            p.Add("@ParID", queryParams.ParId);
            p.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            p.Add("@EID", SessionManager.EID);
            p.Add("@AssistCheckItems", queryParams.AssistCheckItems.AsEmptyIfNull());
            p.Add("@AssistCheckItemCount", queryParams.AssistCheckItemCount);
            p.Add("@Delete", queryParams.Deleted);
            using (var db = DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_AcTypeSelectorQuery", p);
                SetItemCount(dt?.Rows.Count ?? 0);
                return dt;
            }
        }
        /// <summary>
        /// Only ParId and Filter are refreshed. Sid, AssistCheckItems, AssistCheckItemCount and
        /// Deleted keep their constructor values.
        /// </summary>
        public override void SetQueryParams( AcTypeSelectorPageParams queryParams )
		{
			this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
			this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
		}
	}
}
