/*
 * Paged data source for the branch list, backed by the stored procedure Web_BaseInfo_QueryStype.
 * SetQueryParams sets the parent code and deleted filter that DoQuery later sends. Until it is
 * given values, the defaults "00000" and 0 apply. Every call to SetQueryParams also clears the
 * whole script cache.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.DataSources
{
    /// <summary>
    /// 分支机构列表数据源
    /// </summary>
    [Serializable]
    public class StypeListPagerDataSource : DbPagerDataSource
    {
        /// <summary>
        /// 删除标签
        /// <list type="bullet">
        /// <item>0 正常分支机构标签</item>
        /// <item>1是已删除机构标签</item>
        /// <item>2已经停用的分支机构标签</item>
        /// <item>3下级是停用的分支机构标签</item>
        /// </list>
        /// </summary>
        protected int Deleted { get; set; }

        /// <summary>
        /// 父级节点编码
        /// </summary>
        protected string ParentTypeId { get; set; } = "00000";

        /// <summary>
        /// 构造
        /// </summary>
        public StypeListPagerDataSource()
        {
        }
        /// <inheritdoc />
        protected override DataTable DoQuery()
        {
            // The helper is disposed by the using block once the procedure result is returned.
            // @IsAll is fixed at 0 here, while QueryStopInfo on the list page calls the same
            // procedure with 1.
            using (var dbHelper = base.CreateDbHelper(ConnectionUtils.GetSessionConnectionString,true))
            {
                dbHelper.AddParameter("@ParId", ParentTypeId);
                dbHelper.AddParameter("@IfDeleted", Deleted);
                dbHelper.AddParameter("@EID", SessionManager.EID);
                dbHelper.AddParameter("@IsAll", 0);
                return dbHelper.ExecuteProcedure("Web_BaseInfo_QueryStype");
            }
        }

        /// <inheritdoc/>
        public override void SetQueryParams(IHashObject queryParams)
        {
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            // The cache is cleared before this check. A null or empty parameter set therefore
            // still clears it, and keeps the previous parent code and deleted flag.
            if (queryParams == null || queryParams.Count == 0)
                return;
            this.ParentTypeId = queryParams.GetValue("parid", "00000");
            // A missing "deleted" key gives 1, not the property's own default of 0. The 0 applies
            // only when SetQueryParams never received values.
            this.Deleted = queryParams.GetValue("deleted", 1);
        }
    }
}
