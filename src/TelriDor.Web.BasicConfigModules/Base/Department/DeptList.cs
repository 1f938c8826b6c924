/*
 * Drives the department list page. Initialize fills page context with the user's department
 * permissions, a pager data source, the title and a department tree. The web methods let the
 * client refresh that tree, read a category's path, find the highest code under a parent and
 * delete categories. Deletions expand each chosen category into its leaf categories through
 * BaseUtils.GetSubLeafs and pass those type ids to Delete, reporting totals and failures as
 * BatchHandleOutput. The check methods return an exception's message as text instead of raising
 * it.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Base.Department;
using TelriDor.Web.BasicConfigModules.Base.Department.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Department.PagerRefrences;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    [AuthorityProvider(typeof(DepartmentLimitValidator), DepartmentPagePowerItem.SeePage)]
    [NeedLogin]
    public partial class DeptList : DepartmentPage<DepartmentListPageParams>
    {
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //权限
            Context["isAdd"] = LimitSetting.LIMIT_DEPARTMENT_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_DEPARTMENT_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_DEPARTMENT_BASE_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_DEPARTMENT_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_DEPARTMENT_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_DEPARTMENT_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_DEPARTMENT_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_DEPARTMENT_BASE_EXPORT;

            //数据源	
            Context["list"] = new DepartmentListPagerDataSource(this.pageParams);

            //标题
            Context["title"] = "部门";

            //初始化部门树
            Context["tre1"] = new DbTreeDataSource(BaseUtils.GetTreeViewData("", "Bas_Department", 0), "fullname", "typeid", "parid", "root");

            Context["IsShowTree"] = BaseUtils.GetTreeIsShow("Bas_department");

            Context["parid"] = "00000";
        }

        /// <summary>
        /// The base result is discarded, so the config id is always "DeptList_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = base.InitConfigId(entity);
            id = "DeptList";
            return string.Format("{0}_{1}", id, 0);
        }


        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pm = new SqlDbParameters();
                pm.Add("@operaterid", SessionManager.EID);
                pm.Add("@typeid", typeid);
                pm.Add("@flag", 7);
                // The operator id, typeid and flag 7 go to Web_GetParentPath as given. The path
                // column of the first row is returned, or null when nothing comes back.
                var dt = dbContext.Select("Web_GetParentPath", pm, null, null, System.Data.CommandType.StoredProcedure);
                return dt?.FirstOrDefault()?.GetValue<string>("path");
            }
        }


        [WebMethod]
        public object GetTreeData()
        {
            // Rebuilds the tree source exactly as Initialize does, so a refresh reflects the
            // current Bas_Department rows.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(BaseUtils.GetTreeViewData("", "Bas_Department", 0), "fullname", "typeid", "parid", "root"));
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Returns the highest UserCode under the parent by descending sort, or an empty string
            // when the parent has no children.
            string sql = "select top 1 UserCode from Bas_Department where ParId=@partypeId order by UserCode desc";
            var pm = new SqlDbParameters();
            pm.Add("@partypeId", partypeId);
            string usercode = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = dbContext.ExecuteScalar<string>(sql, pm);
            }
            if (usercode != null)
            {
                return usercode;
            }
            return "";
        }


        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            //子类编码列表
            var subTypeIds = BaseUtils.GetSubLeafs(typeId, "Bas_Department").Select(item => item.GetValue<string>("typeid")).ToList();
            // Delete receives every leaf type id under typeId, with true as its second argument.
            // Total counts the collected ids (three leaves give Total 3), while Failed, Message
            // and Id come from Delete's result.
            var result = Delete(subTypeIds, true);
            // All cached entries are cleared after the delete.
            Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput()
            {
                Total = subTypeIds.Count,
                Failed = result.Failed,
                Message = result.Message,
                Id = result.Id,
            };
        }

        [WebMethod]
        public IHashObjectList GetUserParamSettings()
        {
            return null;
        }

        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var result = new List<BatchHandleOutput>();
            // Each selected row is expanded and deleted on its own, so one result comes back per
            // row, tagged with that row's fullname. A row without typeid is looked up with an
            // empty string.
            foreach (IHashObject obj in data)
            {
                //子类编码列表
                var subTypeIds = BaseUtils.GetSubLeafs(obj.GetValue<string>("typeid", string.Empty), "Bas_Department").Select(item => item.GetValue<string>("typeid")).ToList();
                var deleteResult = Delete(subTypeIds, true);
                result.Add(new BatchHandleOutput()
                {
                    Total = subTypeIds.Count,
                    Failed = deleteResult.Failed,
                    Message = deleteResult.Message,
                    Id = deleteResult.Id,
                    FullName = obj.GetValue<string>("fullname", ""),
                });
            }
            return result;

        }

        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Any exception from Gp_BaseInfoCategoryCheck is turned into its message; an empty
                // string means the check passed.
                try
                {
                    var pm = new SqlDbParameters();
                    pm.Add("@parid", obj.GetValue<string>("parid", ""));
                    pm.Add("@type", obj.GetValue<string>("type", ""));

                    dbContext.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", pm);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Uses the same procedure and parameters as the line view's check, but failures
                // come back as message text instead of an exception.
                try
                {
                    var pm = new SqlDbParameters();
                    pm.Add("@parid", parid);
                    pm.Add("@baseType", typeName);
                    pm.Add("@Type", type);
                    pm.Add("@OperatorID", SessionManager.EID);

                    dbContext.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", pm);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }
    }
}
