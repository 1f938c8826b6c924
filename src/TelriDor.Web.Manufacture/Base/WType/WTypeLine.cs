/*
 * Backs the workshop line-table/query page. Initialize gives the template a WorkshopDataProvider
 * built from the page parameters, a title, a caption for the stopped-records toggle, permission
 * flags and the navigation path. Ajax methods start and stop records, batch-update status, delete
 * categories, look up the highest user code, list records and run a permission check stored
 * procedure. For batch deletion, each selected category is first expanded to its sub leafs, then
 * passed to Delete, which calls the service and clears the script cache.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.Base.WType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
namespace TelriDor.Web.Manufacture.Base.WType
{
    public class WTypeLine : WorkshopPage<WorkshopPageParams>
    {
        public IWorkshopAppService Service { get; }

        public override void Initialize()
        {
            base.Initialize();
            WorkshopDataProvider dp = new WorkshopDataProvider(base.pageParams);
            base.Context["WType"] = dp;
            // isline chooses between the line-table title and the information-query title.
            base.Context["title"] = base.pageParams.isline ? "车间线性表" : "车间信息查询";
            // When Deleted is 0 the toggle offers to show stopped records; for any other value it
            // offers to hide them.
            base.Context["ShowStopTitle"] = base.pageParams.Deleted == 0 ? "显示停用资料" : "不显示停用资料";
            base.Context["isModify"] = LimitSetting.LIMIT_WORKSHOP_BASE_MODIFY;
            base.Context["isDelete"] = LimitSetting.LIMIT_WORKSHOP_BASE_DELETE;
            base.Context["isPrint"] = LimitSetting.LIMIT_WORKSHOP_BASE_PRINT;
            base.Context["isExport"] = LimitSetting.LIMIT_WORKSHOP_BASE_EXPORT;
            base.Context["isImport"] = LimitSetting.LIMIT_WORKSHOP_BASE_IMPORT;
            base.Context["isStop"] = LimitSetting.LIMIT_WORKSHOP_BASE_STOP;
            base.Context["isAdd"] = LimitSetting.LIMIT_WORKSHOP_BASE_ADD;
            //导航路径
            base.Context["ShowPath"] = base.pageParams.ShowPath;
        }
        public WTypeLine()
        {
            Service = Resolve<IWorkshopAppService>();
        }
        [Galbenia.Web.Ajax.WebMethod]
        public int BatchStartStopW(string ids, int status)
        {
            int num;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@ids", ids);
                param.Add("@status", status);
                // Sets Deleted to status on every workshop whose wid matches an item that f_split
                // returns from the comma-separated ids. The method returns whatever count Execute
                // reports.
                string query = "update w set Deleted=@status from Bas_WorkShop w inner join f_split(@ids,',')f on w.wid=f.a ";
                num = db.Execute(query, param);
            }
            return num;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse Delete(WorkshopEditRequest request)
        {
            // Delete, Stop and Start all pass the request to DoStartStop unchanged, so any
            // difference between them comes only from the request content.
            return Service.DoStartStop(request);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse Stop(WorkshopEditRequest request)
        {
            return Service.DoStartStop(request);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse Start(WorkshopEditRequest request)
        {
            return Service.DoStartStop(request);
        }
        /// <summary>
        /// 根据后台线性表批量删除资料（旧方法，备用）
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<HashObject> DeleteAllWtype(HashObjectList data)
        {
            return Service.DeleteAllWtype(data);
        }
        /// <summary>
        /// 批量删除车间资料
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            // Produces one BatchHandleOutput per selected item. Total is the number of leaf type
            // ids found under that item's typeid in Bas_WorkShop, and a missing typeid is looked
            // up as an empty string. Failed, Message and Id come from the service's delete result.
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
            // Picks the first UserCode in descending order among the children of the given parent.
            // When there are no children the scalar is null and an empty string is returned.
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
            // The deleting user is the session's EID, and the delete time is the server's local
            // clock.
            string userId = SessionManager.EID.ToString();
            DeleteWtypeInput input = new DeleteWtypeInput
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = userId,
                DeleteTime = DateTime.Now
            };
            DeleteWtypeOutput output = Service.DeleteWtype(input);
            // The whole script cache is cleared after every delete, whatever the output reports,
            // so later reads are not served stale data.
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
                // Lists every workshop except the root typeid '00000', whether stopped or not,
                // sorted by UserCode.
                string query = @"SELECT WID,TypeID,ParID,Level,SonNum,SonCount,FullName,Name,UserCode,Remarks,Deleted,PyCode,SID,EID,ImportType FROM dbo.Bas_Workshop WHERE typeid <> '00000'   ORDER BY UserCode";
                return db.QueryDataTable(query);
            }
        }
        //检查新增车间分类权限
        [Galbenia.Web.Ajax.WebMethod]
        public void CheckLimitAddCopyCategory(string parid)
        {
            // Runs the permission procedure with base type "W", Type 1 and the current operator.
            // It returns nothing, so the client learns of a refusal only if the procedure call
            // throws.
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

    }
}
