/*
 * Brand list page controller that, once login and the view-permission check pass, fills the page
 * context with permission flags, a pager data source and the Bas_Brand category tree. It exposes
 * Ajax methods for category path lookup, tree reload, next-code hints, category checks and
 * deletes. Deletes expand a selected category to its sub-leaf typeids via BaseUtils.GetSubLeafs
 * and pass them to the inherited Delete with isDeleteCategory set to true; that method calls the
 * brand app service and clears the script cache. Save, Start, Stop and the other shared actions
 * come from PtypeBrandPage.
 */
using Galbenia.Dependency;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using System.Timers;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Application.Services.PtypeBrand;
using TelriDor.Web.Config;
using BaseInfoCacheSetting = TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Basic.Commons;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.OpManage;
using TelriDor.Web.BasicConfigModules.Base.Common;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    /// <summary>
    /// Access requires a logged-in session and a pass from PtypeBrandPageLimitValidator for
    /// SeePage, which returns LIMIT_PTYPEBRAND_BASE_VIEW.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PtypeBrandPageLimitValidator), PtypeBrandPagePowerItem.SeePage)]
    public class PtypeBrandList : PtypeBrandPage<PageRefrences.PtypeBrandListPageParams>
    {
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;
        #region 初始化

        /// <summary>
        //// 异步加载数据前，初始化数据
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Each permission flag is published in Context under its own key; the add, modify,
            // classify, stop, delete, print and export flags are the same LimitSetting values the
            // validator returns for those power items.
            Context["isAdd"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_EXPORT;
            Context["isImport"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_IMPORT;
            // The list data source receives this page's params, which carry Deleted and ParID.
            Context["PtypeBrandList"] = new DataSources.PtypeBrandListPagerDataSource(pageParams);
            // Tree nodes take their text from fullname, their key from typeid and their parent
            // link from parid, rooted at Definition.TreeRoot.
            Context["Categories"] = new DbTreeDataSource(BaseUtils.GetTreeViewData(string.Empty, "Bas_Brand"), "fullname", "typeid", "parid", Definition.TreeRoot);
            Context["title"] = "品牌";
        }

        /// <summary>
        /// 初始化CacheKey
        /// </summary>
        /// <returns>缓存配置项的Key</returns>
        public override string InitConfigId(ConfigIdCreatorEntity entity)//指定属性
        {
            // The base key is computed but then replaced, so every caller gets "PtypeBrandList_0"
            // whatever the entity holds.
            string configId = base.InitConfigId(entity);
            configId = "PtypeBrandList";
            return string.Format("{0}_0", configId);//type,0是商品品牌或者是系列品牌
        }

        #endregion

        #region Ajax方法
        /// <summary>
        /// 通过分类Typeid取到分类的path
        /// </summary>
        /// <param name="typeid">分类的typeid</param>
        /// <returns>分类的path</returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            // Stays null when the procedure returns nothing or no rows, because each step of the
            // ?. chain short-circuits.
            string path = null;
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // Sends the operator EID, the typeid and the fixed flag 12 to Web_GetParentPath,
                // then reads the path column of the first row.
                parameters.Add("@operaterid",SessionManager.EID);
                parameters.Add("@typeid", typeid);
                parameters.Add("@flag", 12);
                path = context.Select("Web_GetParentPath", parameters, null, null, System.Data.CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
            }
            return path;
        }

        [WebMethod]
        public object GetTreeData()
        {
            // Rebuilds the same Bas_Brand tree as Initialize, but with the literal "root" as its
            // root value, and converts it to node script data for the client.
            var dataSource = new DbTreeDataSource(BaseUtils.GetTreeViewData(string.Empty, "Bas_Brand"), "fullname", "typeid", "parid", "root");
            return TreeView.GetNodeScriptData(dataSource);
        }
        /// <summary>
        /// 取出指定编码下最大的UserCode
        /// </summary>
        /// <param name="partypeId">指定编码</param>
        /// <returns>最大的UserCode</returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Ordering is by string, so codes "009" and "010" give "010", while "9" and "10" give
            // "9".
            const string sqlStr = "select top 1 UserCode from Bas_Brand where ParId=@partypeId order by UserCode desc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);
            string result = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                result = context.ExecuteScalar<string>(sqlStr, parameters);
            }
            // A parent with no brands yields an empty string rather than null.
            return result ?? "";
        }

        /// <summary>
        /// 进行混合属性分类检查操作
        /// </summary>
        /// <param name="obj">混合属性实体</param>
        [WebMethod]
        public void BaseInfoCategoryCheck(IHashObject obj)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                // Missing parid or type keys default to empty strings before
                // Gp_BaseInfoCategoryCheck runs; the method returns nothing, so only an exception
                // signals failure.
                parameters.Add("@parid", obj.GetValue<string>("parid", ""));
                parameters.Add("@type", obj.GetValue<string>("type", ""));
                context.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", parameters);
            }
        }


        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="typeId">子级Typeid</param>
        /// <returns>BatchHandleOutput实体</returns>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Expands typeId to every sub-leaf row of Bas_Brand and keeps their typeid values.
            // Total reports how many ids were sent, while Failed, Id and Message come from the
            // service result.
            var ids = BaseUtils.GetSubLeafs(typeId, "Bas_Brand").Select(item => item.GetValue<string>("typeid")).ToList();
            var result = Delete(ids, true);
            // Delete already clears the cache once; this clears it again after the batch.
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput()
            {
                Total = ids.Count,
                Failed = result.Failed,
                Id = result.Id,
                Message = result.Message
            };
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="data">HashObjectList对象</param>
        /// <returns>List<BatchHandleOutput></returns>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            List<BatchHandleOutput> outs = new List<BatchHandleOutput>();
            foreach (IHashObject item in data)
            {
                // Each selected item is expanded and deleted on its own, giving one output per
                // item tagged with its fullname; a missing typeid key becomes an empty string
                // before expansion.
                var ids = BaseUtils
                    .GetSubLeafs(item.GetValue("typeid", string.Empty), "Bas_Brand")
                    .Select(c => c.GetValue<string>("typeid")).ToList();
                // Each Delete call clears the whole script cache, so N selected items clear it N
                // times.
                var result = Delete(ids, true);
                outs.Add(new BatchHandleOutput()
                {
                    Total = ids.Count,
                    Failed = result.Failed,
                    Id = result.Id,
                    FullName = item.GetValue<string>("fullname", ""),
                    Message = result.Message
                });
            }

            return outs;
        }

        #endregion
    }
}
