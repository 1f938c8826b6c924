/*
 * Backs the workshop list page and its category tree. Initialize puts permission flags, a
 * WorkshopDataProvider for the grid, the tree rooted at the requested parent id and a
 * tree-visibility flag into the template context. TreeView returns the whole tree for the client.
 * Stop, Start and Delete pass requests to DoStartStop. DeleteAll expands each selected category to
 * its leaf type ids before deleting them through the service and clearing the cache.
 * BaseInfoCategoryCheck turns a stored-procedure error into a message string.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.WType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace TelriDor.Web.Manufacture.Base.WType
{
    /// <summary>
    /// Page控制端.
    /// </summary>
    public class WTypeList : WorkshopPage<WorkshopPageParams>
    {
        public IWorkshopAppService Service { get; }

        public WTypeList()
        {
            Service = Resolve<IWorkshopAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            base.Context["isAdd"] = LimitSetting.LIMIT_WORKSHOP_BASE_ADD;
            base.Context["isModify"] = LimitSetting.LIMIT_WORKSHOP_BASE_MODIFY;
            base.Context["isClassify"] = LimitSetting.LIMIT_WORKSHOP_BASE_ADDLOWERLIMIT;
            base.Context["isStop"] = LimitSetting.LIMIT_WORKSHOP_BASE_STOP;
            base.Context["isDelete"] = LimitSetting.LIMIT_WORKSHOP_BASE_DELETE;
            base.Context["isPrint"] = LimitSetting.LIMIT_WORKSHOP_BASE_PRINT;
            base.Context["isImport"] = LimitSetting.LIMIT_WORKSHOP_BASE_IMPORT;
            base.Context["isExport"] = LimitSetting.LIMIT_WORKSHOP_BASE_EXPORT;
            WorkshopDataProvider dp = new WorkshopDataProvider(base.pageParams);
            base.Context["dataSourceA"] = dp;
            // The tree shown on first load is rooted at the page's ParID, not at the root.
            base.Context["tre1"] = base.GetTree(base.pageParams.ParID);
            base.Context["IsShowTree"] =  BaseUtils.GetTreeIsShow(";");
        }

        [Galbenia.Web.Ajax.WebMethod]
        public object TreeView()
        {
            // Always builds from typeid "00000", which QueryStopInfo treats as the root, whatever
            // ParID the page was opened with.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(GetTree("00000"));
        }

        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse Stop(WorkshopEditRequest request)
        {
            // Stop, Start and Delete send the same request to DoStartStop, so what happens depends
            // only on the request's content.
            return Service.DoStartStop(request);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse Start(WorkshopEditRequest request)
        {
            return Service.DoStartStop(request);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse Delete(WorkshopEditRequest request)
        {
            return Service.DoStartStop(request);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            // Each input item yields one result. Its Total counts the leaf type ids under the
            // item's typeid, an absent typeid is searched as an empty string, and FullName
            // defaults to an empty string.
            List<BatchHandleOutput> list = new List<BatchHandleOutput>();
            foreach (IHashObject item in data)
            {
                List<string> deletedTypeIds = BasicConfigModules.Base.Common.BaseUtils
                    .GetSubLeafs(item.GetValue<string>("typeid", string.Empty), "Bas_WorkShop")
                    .Select(x => x.GetValue<string>("typeid")).ToList();
                DeleteWtypeOutput output = Delete(deletedTypeIds, true);
                list.Add(new BatchHandleOutput
                {
                    Total = deletedTypeIds.Count,
                    Failed = output.Failed,
                    Message = output.Message,
                    Id = output.Id,
                    FullName = item.GetValue<string>("fullname", "")
                });
            }
            return list;
        }
        /// <summary>
        /// 获取要添加资料的编码[废弃]
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Returns the top UserCode under the parent in descending order, or an empty string
            // when the parent has no children.
            string query = "select top 1 UserCode from Bas_WorkShop where ParId=@partypeId order by UserCode desc";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@partypeId", partypeId);
            string str = "";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                str = db.ExecuteScalar<string>(query, param);
            }
            return str != null ? str : "";
        }
        /// <summary>
        /// 删除分类接口（新）
        /// </summary>
        /// <param name="deletedTypeIds"></param>
        /// <param name="isDeleteCategory">当批量删除时，需要删除自身父节点，否则只删除自身</param>
        /// <returns></returns>
        public DeleteWtypeOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // Records the session EID and the local server time as who deleted and when; the
            // service does the actual deletion.
            string userId = SessionManager.EID.ToString();
            DeleteWtypeInput input = new DeleteWtypeInput
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = userId,
                DeleteTime = DateTime.Now
            };
            DeleteWtypeOutput output = Service.DeleteWtype(input);
            // Clears every cached script entry after each call, not just the entries for the
            // deleted types.
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return output;
        }
        /// <summary>
        /// 查询是否存在停用资料，弹窗用
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable QueryStopInfo()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Returns all workshops except root '00000', including stopped ones, ordered by
                // UserCode.
                string query = @"SELECT WID,TypeID,ParID,Level,SonNum,SonCount,FullName,Name,UserCode,Remarks,Deleted,PyCode,SID,EID,ImportType FROM dbo.Bas_Workshop WHERE typeid <> '00000'   ORDER BY UserCode";
                return db.QueryDataTable(query);
            }
        }
        //检查新增车间分类权限
        [Galbenia.Web.Ajax.WebMethod]
        public void CheckLimitAddCopyCategory(string parid)
        {
            // Checks the operator's right to add or copy a workshop category ("W", Type 1); the
            // caller only sees a problem as an exception.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@parid", parid);
                param.Add("@baseType", "W");
                param.Add("@Type", 1);
                param.Add("@OperatorID", SessionManager.EID);
                db.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", param);
            }
        }

        /// <summary>
        /// parid and type default to empty strings when absent. An empty return means the procedure
        /// ran without error; otherwise the exception message is returned as text for the client to
        /// display, instead of surfacing as an Ajax failure.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@parid", obj.GetValue<string>("parid", ""));
                param.Add("@type", obj.GetValue<string>("type", ""));
                try
                {
                    db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", param);
                    return "";
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }
    }
}
