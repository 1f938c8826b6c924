/*
 * Branch list page with a category tree. Initialize fills Context with permission flags, the
 * Bas_SType tree (fullname as text, typeid as key, parid as parent) and a StypeListPagerDataSource
 * whose filters are later set through SetQueryParams. Web methods return a node's parent path,
 * rebuild the same tree on demand and list rows through Web_BaseInfo_QueryStype. They also delete
 * whole subtrees through the inherited Delete: one subtree for BatchDelete, or one per item for
 * DeleteAll.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Stype.DataSources;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;

namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// 分支机构列表UI
    /// </summary>
    [NeedLogin()]
    public class StypeList : StypePage<StypeListPageAction, Ptype.PageRefrences.EmptyPageParams>
    {
        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            //使用权限表，判断是否有权限停用
            Context["PermitedToStop"] = true;
            //使用权限表，判断是否有权限删除
            Context["PermitedToDelete"] = true;
            //是否是批量删除
            Context["PermitedToBatchDelete"] = true;
            //判断是否是自定义字段
            Context["IsCustom"] = true;

            // Built the same way as in GetTreeData, so a change to the table or columns has to be
            // made in both places.
            Context["Categories"] = new DbTreeDataSource(
                BaseUtils.GetTreeViewData("", "Bas_SType", 0),
                "fullname",
                "typeid",
                "parid",
                "root");

            Context["Stypes"] = new StypeListPagerDataSource();
            Context["IsShowTree"] = BaseUtils.GetTreeIsShow("Bas_SType");
        }

        /// <summary>
        /// 获取所有父节点
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@operaterid", SessionManager.EID);
                paras.Add("@typeid", typeid);
                paras.Add("@flag", 9);
                var dataRows = dbContext.Select("Web_GetParentPath", paras, null, null, System.Data.CommandType.StoredProcedure);
                // Only the path column of the first row is returned. No rows, or a null result,
                // give null rather than an exception.
                return dataRows?.FirstOrDefault()?.GetValue<string>("path");
            }
        }

        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        [WebMethod]
        public object GetTreeData()
        {
            return TreeView.GetNodeScriptData(new DbTreeDataSource(
                BaseUtils.GetTreeViewData("", "Bas_SType", 0),
                "fullname",
                "typeid",
                "parid",
                "root"));
        }

        [WebMethod]
        public DataTable QueryStopInfo()
        {
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@ParId", "00000");
                paras.Add("@EID", SessionManager.EID);
                // Calls the same procedure as the list data source, from parent "00000" with
                // ifDeleted 1 and IsAll 1. The data source itself always sends IsAll 0.
                paras.Add("@ifDeleted", 1);
                paras.Add("@IsAll", 1);
                return dbContext.QueryDataTable("Web_BaseInfo_QueryStype", paras, null, null, System.Data.CommandType.StoredProcedure);
            }

        }

        /// <summary>
        /// 批量删除分支系统
        /// </summary>
        /// <param name="typeId">分支机构typeId</param>
        /// <returns></returns>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // GetSubLeafs expands typeId into rows whose typeid values are all deleted in one
            // Delete call. Total counts those ids, while Failed, Message and Id come from the
            // delete result.
            var deletedIds = BaseUtils.GetSubLeafs(typeId, "Bas_SType")
                .Select(item => item.GetValue<string>("typeid")).ToList();
            var result = Delete(deletedIds, true);
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput()
            {
                Total = deletedIds.Count,
                Failed = result.Failed,
                Message = result.Message,
                Id = result.Id
            };
        }

        /// <summary>
        /// 批量删除多个方案
        /// </summary>
        /// <param name="data">待删除的数据</param>
        /// <returns></returns>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            List<BatchHandleOutput> batchHandleResult = new List<BatchHandleOutput>();
            foreach (var item in data)
            {
                // Each item is expanded and deleted on its own, and its result is tagged with the
                // item's fullname. A failure reported for one item therefore doesn't stop the
                // next, unless Delete throws. An item without typeid sends an empty string to
                // GetSubLeafs.
                var deletedIds = BaseUtils.GetSubLeafs(item.GetValue("typeid", string.Empty), "Bas_SType")
                 .Select(item1 => item1.GetValue<string>("typeid")).ToList();
                var result = Delete(deletedIds, true);
                batchHandleResult.Add(new BatchHandleOutput()
                {
                    Total = deletedIds.Count,
                    Failed = result.Failed,
                    Message = result.Message,
                    Id = result.Id,
                    FullName = item.GetValue("fullname","")
                });
            }
            // One entry per input item, in input order.
            return batchHandleResult;
        }
    }
}
