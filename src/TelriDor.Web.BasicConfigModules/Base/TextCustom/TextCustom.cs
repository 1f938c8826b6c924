/*
 * Serves the tree-style custom text page. Initialize puts permission flags, a list of the selected
 * node's direct children and a tree built from Bas_OftenTextCustom into Context. Web methods
 * handle tree refresh, delete, reference checks, sibling code lookup and path lookup. Rows form a
 * tree through typeid and parid, with "00000" as the root, and the delete methods keep sonnum as a
 * child count. Each method opens and disposes its own database context.
 */
using System;
using System.Linq;
using System.Data;

using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom
{
    /// <summary>
    /// 文本自定义
    /// </summary>
    public class TextCustom : ParamsPagerController<TextCustomPageParam>
    {
        /// <summary>
        /// 服务dependency
        /// </summary>
        public IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Permission flags are copied into Context so the page can enable or hide each action.
            Context["isAdd"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_EXPORT;
            Context["isImport"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_IMPORT;
            Context["isClassify"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_CLASSIFY;
            Context["title"] = "文本自定义";          
            // The list starts from pageParams; an empty Parid shows the root's direct children.
            Context["dataSource"] = new TextCustomDataProvider(pageParams);         
            // Tree nodes take their text from content, their id from typeid and their parent from
            // parid, under a node called root; GetTreeData rebuilds the same source.
            Context["tre1"] = new Galbenia.Web.Script.DbTreeDataSource(BaseUtils.GetTreeViewData("", "Bas_OftenTextCustom", 0), "content", "typeid", "parid", "root");
            // "00000" is the root parid the page starts from, matching the data providers'
            // default.
            Context["parid"] = "00000";
        }
        /// <summary>
        /// 左侧树状数据源
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetTreeData()
        {
            // The source is rebuilt on each call, so the client can refresh the tree after edits
            // without reloading the page.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(BaseUtils.GetTreeViewData("", "Bas_OftenTextCustom", 0), "content", "typeid", "parid", "root"));
        }

        /// <summary>
        /// 添加或修改时验证
        /// </summary>
        /// <param name="obj">页面传递的参数</param>
        /// <returns>返回错误提示信息</returns>
        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }
        /// <summary>
        /// 删除文本自定义
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>返回删除结果</returns>
        [WebMethod]
        public int Delete(int id)
        {
            // Without delete permission nothing runs and 0 is returned.
            if (!LimitSetting.LIMIT_TEXT_CUSTOM_BASE_DELETE)
            {
                return 0;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@id", id);
                // The first statement lowers the parent's sonnum by one through a join on the
                // target's parid. The second deletes the target and every row whose typeid starts
                // with the target's typeid, which is its whole subtree. The update must come first
                // because the delete removes the row it joins on. For example, a target with
                // typeid 00001001 and parid 00001 lowers the sonnum of 00001 and removes 00001001
                // and every row whose typeid begins with it.
                var sql = @"update t set sonnum-=1 from Bas_OftenTextCustom t inner join Bas_OftenTextCustom tt on t.TypeID=tt.parid where tt.ID=@id;
delete t from Bas_OftenTextCustom t inner join Bas_OftenTextCustom tt on t.typeid like tt.typeid+'%' where tt.id=@id";
                return db.Execute(sql, param);
            }
        }

        /// <summary>
        /// 检查是否被引用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public string CheckDefine(int id)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@id", id);
                // Both output parameters are filled by Gp_GetDefineUserd and read back after it
                // runs.
                param.Add("@returnN", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                param.Add("@billname", "", System.Data.DbType.String, ParameterDirection.Output);

                db.Execute("Gp_GetDefineUserd", param, null, null, System.Data.CommandType.StoredProcedure);
                // A positive count means the record is referenced, and the bill name from the
                // procedure is returned; otherwise an empty string is returned.
                if (
                    param.Get<int>("@returnN") > 0
                    )
                {
                    return param.Get<string>("@billname");
                }
                return "";
            }
        }

        /// <summary>
        /// 获取同级最大编码
        /// </summary>
        /// <param name="parid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string parid)
        {
            // Picks the highest UserCode among the rows that share this parid.
            var sql = @"select top 1 UserCode from Bas_OftenTextCustom where parid=@parid order by UserCode desc";
            string code = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                code = db.ExecuteScalar<string>(sql, new { parid = parid }, null, null, CommandType.Text);

            }
            // ExecuteScalar yields null when no sibling exists, and that becomes an empty string.
            if (code != null)
            {
                return code;
            }
            return "";
        }

        /// <summary>
        /// 获取路径
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns>返回路径</returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // The path is resolved for the current operator, taken from the session's EID.
                param.Add("@operaterid", SessionManager.EID);
                param.Add("@typeid", typeid);
                param.Add("@flag", 17);
                // Returns the path column of the first row, or null when the procedure returns no
                // rows.
                return db.Select("Web_GetParentPath", param, null, null, CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
            }
        }
        /// <summary>
        /// 文本自定义数据源类
        /// </summary>
        [Serializable]
        public class TextCustomDataProvider : MemoryDataProviderBase<TextCustomPageParam>
        {
            /// <summary>
            /// 文本自定义数据源构
            /// </summary>
            /// <param name="queryParams">查询时提供的查询条件</param>
            public TextCustomDataProvider(TextCustomPageParam queryParams)
                : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
            {

            }

            /// <summary>
            /// 设置过滤条件
            /// </summary>
            /// <param name="argument">查询过滤条件</param>
            public override void SetQueryParams(TextCustomPageParam argument)
            {
                // The filter fields and Parid are copied.
                this.queryParams.Parid = argument.Parid;
                this.queryParams.UserCode = argument.UserCode;
                this.queryParams.Content = argument.Content;
            }

            /// <summary>
            /// 获取数据源
            /// </summary>
            /// <returns>返回数据库DATATABLE</returns>
            protected override DataTable Query()
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    // A null or empty Parid falls back to the root 00000, so the first load lists
                    // the top level.
                    param.Add("@parid", string.IsNullOrEmpty(queryParams.Parid) ? "00000" : queryParams.Parid);
                    // Lists only the direct children of parid, ordered by UserCode; UserCode and
                    // Content are copied in but are not used as filters here.
                    return db.QueryDataTable(@"SELECT * FROM Bas_OftenTextCustom where parid=@parid ORDER BY UserCode", param);
                }
            }
        }
    }
}
