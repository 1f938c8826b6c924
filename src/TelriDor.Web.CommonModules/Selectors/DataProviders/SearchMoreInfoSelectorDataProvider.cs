/*
 * Runs Web_QuerySearchMoreInfo through a DbHelper and returns the whole result for the more-info
 * selector. The constructor keeps the given parameter object. SetQueryParams later overwrites only
 * the operator, ParId, Filter and NType, so Flag, BTypeLx, ChrBTypeLx and isoutsourcing keep their
 * values from construction.
 */
using Galbenia.Web;
using System;
using System.Data;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using TelriDor.Web.Core;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 更多信息 选择器数据提供器
    /// </summary>
    [Serializable]
    public class SearchMoreInfoSelectorDataProvider : TypedDbPagerDataSource<SearchMoreInfoSelectorPageParam>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pageParams">查询参数</param>
        public SearchMoreInfoSelectorDataProvider(SearchMoreInfoSelectorPageParam pageParams)
            : base(ConnectionUtils.GetSessionConnectionString)

        {
            queryParams = pageParams;
        }

        protected override DataTable DoQuery()
        {
            // The DbHelper is disposed when the block ends, after ExecuteProcedure has returned
            // its table.
            using (DbHelper dbHelper = this.CreateDbHelper(ConnectionString, true))
            {
                dbHelper.AddParameter("@OperatorId", queryParams.OperatorId);
                dbHelper.AddParameter("@bType", queryParams.Flag.AsEmptyIfNull());
                 dbHelper.AddParameter("@TypeId", queryParams.ParId.AsEmptyIfNull());
                // Trimmed here as well, because a Filter set through the constructor has not
                // passed through SetQueryParams.
                dbHelper.AddParameter("@Filter", queryParams.Filter.AsEmptyIfNull().Trim());
                // Falls back to ChrBTypeLx only when BTypeLx is null.
                dbHelper.AddParameter("@BTypeLx", queryParams.BTypeLx ?? queryParams.ChrBTypeLx); //业务类型
                dbHelper.AddParameter("@NType", queryParams.NType);//单据类型
                dbHelper.AddParameter("@isoutsourcing", queryParams.isoutsourcing);
                return dbHelper.ExecuteProcedure("Web_QuerySearchMoreInfo");

            }
        }
        public override void SetQueryParams(SearchMoreInfoSelectorPageParam queryParams)
        {
            // The operator is taken from the session, not from the argument.
            this.queryParams.OperatorId= SessionManager.EID;
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull().Trim();
            this.queryParams.NType = queryParams.NType;
        }
    }
}
