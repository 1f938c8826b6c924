/*
 * Supplies rows for the common comment/explanation list by calling the Web_GetCommentOrExplain
 * stored procedure with the current filters over the session connection string.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using System.Data.Common;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Common;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;
using TelriDor.Web.OpManage;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment
{
    /// <summary>
    /// 常用说明/摘要列表的数据源
    /// </summary>
    [Serializable]
    public class ExpAndCommentDataSource : MemoryDataProviderBase<ExpAndCommentListPageParams>
    {
        public ExpAndCommentDataSource(ExpAndCommentListPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        protected override DataTable Query()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                // A null code or content filter is sent as an empty string, while NType is passed
                // exactly as the page set it.
                para.Add("@UserCode", this.queryParams.UserCode ?? string.Empty);
                para.Add("@Content", this.queryParams.Content ?? string.Empty);
                para.Add("@NType", this.queryParams.NType);
            // Returns the procedure's result set as a DataTable, and the context is disposed when
            // the using block ends.
            return db.QueryDataTable("Web_GetCommentOrExplain", para, null, null,
                System.Data.CommandType.StoredProcedure);
            };
        }

        public override void SetQueryParams(ExpAndCommentListPageParams argument)
        {
            // Clears all entries of Settings.CacheProvider, not only this list's entries, and then
            // copies only the three filter fields from argument.
            Settings.CacheProvider.ClearAll();
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.Content = argument.Content;
            this.queryParams.NType = argument.NType;
        }
    }
}
