/*
 * Serves the area category list page. On initialization it puts the operator's area permission
 * flags, a pager data source and a category tree into the page Context. Its web methods read a
 * category's parent path, the highest child code and the tree, run a category check procedure, and
 * delete whole category subtrees. Deletes expand a chosen category into its leaf categories
 * through BaseUtils.GetSubLeafs, pass them to the inherited Delete with isDeleteCategory set, and
 * clear the whole settings cache afterwards. Only logged-in operators who hold the SeePage item
 * reach the page.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Base.Area.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Area
{
    [NeedLogin]
    [AuthorityProvider(typeof(AreaLimitValidator), AreaPagePowerItem.SeePage)]
    public class AreaList : AreaPage<AreaListPageParams>
    {


        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        private void InitContext()
        {
            // Each flag is copied into Context once here, so the page script sees the setting as
            // it was at initialization.
            Context["isAdd"] = LimitSetting.LIMIT_AREA_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_AREA_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_AREA_BASE_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_AREA_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_AREA_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_AREA_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_AREA_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_AREA_BASE_EXPORT;

            Context["dataSourceA"] = new AreaListPagerDataSource(pageParams);
            // Tree nodes come from Bas_AreaType, shown by fullname, keyed by typeid and linked to
            // parents by parid under a root node; GetTreeData builds the same source when the
            // script refreshes the tree.
            Context["tre1"] = new DbTreeDataSource(BaseUtils.GetTreeViewData("", "Bas_AreaType", 0), "fullname", "typeid", "parid", "root");
            Context["IsShowTree"] = BaseUtils.GetTreeIsShow(";");
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var configId = base.InitConfigId(entity);
            // The base id is computed but replaced, so every instance gets the id "AreaList_0".
            configId = "AreaList";
            return string.Format("{0}_0", configId);
        }

        /// <summary>
        /// 获取当前大类的父级大类
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var para = new SqlDbParameters();
                para.Add("@operaterid", SessionManager.EID);
                para.Add("@typeid", typeid);
                para.Add("@flag", 8);
                // The null-conditional calls yield null instead of throwing when the procedure
                // returns no rows.
                return db.Select("Web_GetParentPath", para)?.FirstOrDefault()?.GetValue<string>("path");
            }
        }

        /// <summary>
        /// 获取父级编码下最大编码
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            var sql = @"select top 1 UserCode from Bas_AreaType where ParId=@partypeId order by UserCode desc";
            var para = new SqlDbParameters();
            para.Add("@partypeId", partypeId);
            string usercode = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = db.ExecuteScalar<string>(sql, para);
            }

            // A null scalar, as when the parent has no child rows, is returned as an empty string.
            return usercode == null ? "" : usercode;
        }


        /// <summary>
        /// 得到大类树形结构的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetTreeData()
        {
            return TreeView.GetNodeScriptData(new DbTreeDataSource(
                BaseUtils.GetTreeViewData("", "Bas_AreaType", 0), "fullname", "typeid", "parid", "root"
            ));
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="typeId"></param>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Hides AreaPage.BatchDelete with the same body; Total counts every leaf id sent,
            // while Failed and Message come from the single Delete call covering them all.
            var typeIds = BaseUtils.GetSubLeafs(typeId, "Bas_AreaType")
                .Select(item => item.GetValue<string>("typeid")).ToList();
            var output = Delete(typeIds, true);
            Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput()
            {
                Total = typeIds.Count,
                Failed = output.Failed,
                Message = output.Message,
                Id = output.Id
            };
        }

        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            // The context is opened outside the try, so a failure to create it propagates instead
            // of becoming a message.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var para = new SqlDbParameters();
                    para.Add("@parid", obj.GetValue<string>("parid", ""));
                    para.Add("@type", obj.GetValue<string>("type", ""));
                    db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", para);
                    return "";
                }
                catch (Exception e)
                {
                    // Any exception from the procedure becomes its message, so callers read a
                    // non-empty string as a failed check and an empty one as success.
                    return e.Message;
                }
            }
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="data"></param>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var output = new List<BatchHandleOutput>();
            foreach (var item in data)
            {
                // An item without typeid passes an empty string to GetSubLeafs.
                var typeIds = BaseUtils.GetSubLeafs(item.GetValue<string>("typeid", string.Empty), "Bas_AreaType")
                .Select(subItem => subItem.GetValue<string>("typeid")).ToList();
                // Each selected category is deleted in its own call, so one result per item is
                // returned, labelled with that item's fullname.
                var result = Delete(typeIds, true);
                output.Add(new BatchHandleOutput()
                {
                    Total = typeIds.Count,
                    Failed = result.Failed,
                    Message = result.Message,
                    Id = result.Id,
                    FullName = item.GetValue<string>("fullname", "")
                });
            }
            // Delete already clears the cache on each call; this clear runs once more after the
            // loop.
            Settings.CacheProvider.ClearAll();
            return output;
        }
    }
}
